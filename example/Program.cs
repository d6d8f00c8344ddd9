/*
 * Runs the game without a screen, taking one command per line from standard input and printing
 * each command's output. Main points EngineHost's echo at the console and starts the player on a
 * data folder. It then passes every input line to Player.Do until the host reports a quit request
 * or input ends. Player.Start must run before any Do call, because it registers the scenes, starts
 * the host on "splash" and lets one second pass. Do turns a line into an engine action (a click,
 * drag, tap, pinch, back key, wait or a dump of the canvas) and then advances the frames.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// The start: plays the engine player's part, one command a line on standard input.
public static class Program
{
    public static void Main(string[] args)
    {
        EngineHost.Echo = Console.Out;
        // With no argument, saved data goes to a ColouringGame folder under the system temp path.
        Player.Start(args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "ColouringGame"));
        string line;
        // QuitRequested is checked before each read, so a quit raised by the last command stops
        // the loop without consuming another line.
        while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
        {
            Console.Write(Player.Do(line));
        }
        // End of input also ends with the quit command, so the game passes through its quit path
        // either way; whatever it prints is dropped.
        Player.Do("quit");
    }
}

// Builds the scenes, runs frames and delivers the player's commands; tests call it in-process.
public static class Player
{
    public static void Start(string dataFolder)
    {
        // Invariant culture makes the numbers printed by show (camera size, positions, colours)
        // use a dot as decimal separator on every machine.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Scenes.Register();
        EngineHost.Start(dataFolder, "splash");
        EngineHost.RunSeconds(1);
    }

    // Runs one command, then one second of frames; returns what the command printed.
    public static string Do(string line)
    {
        // Removing empty entries keeps the word count unchanged by repeated or trailing spaces.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Only an object active in the hierarchy can be a target, and the first match by name
        // wins; an inactive object with the same name is passed over.
        GameObject target = words.Length > 1 ? EngineHost.Objects.FirstOrDefault(go => go.name == words[1] && go.activeInHierarchy) : null;
        string printed = "";
        // The key is the command plus its word count, so "tap 100 200" becomes "tap3" and a wrong
        // argument count falls to default as an unknown command; an empty line gives "" and does
        // the same.
        switch (words.Length == 0 ? "" : words[0] + words.Length)
        {
            // The guarded cases run only with a target; without one, control falls to the plain
            // click2/drag3 labels below, which return before any frames run.
            case "click2" when target != null:
                // Selection is set before the click because the preview buttons' listener reads
                // currentSelectedGameObject to learn which copy was clicked.
                EventSystem.current.currentSelectedGameObject = target;
                // A Toggle is switched on rather than clicked; any other target must carry a
                // Button.
                if (target.GetComponent<Toggle>() != null)
                    target.GetComponent<Toggle>().isOn = true;
                else
                    target.GetComponent<Button>().onClick.Invoke();
                break;
            case "drag3" when target != null:
                // One PointerEventData serves begin, drag and end. The content moves by the third
                // word in x between begin and drag, so "drag CollectionsPanel -800" shifts the
                // pages one 800-pixel screen.
                var data = new PointerEventData();
                target.GetComponent<IBeginDragHandler>().OnBeginDrag(data);
                target.GetComponent<ScrollRect>().content.localPosition += new Vector3(Number(words[2]), 0, 0);
                target.GetComponent<IDragHandler>().OnDrag(data);
                target.GetComponent<IEndDragHandler>().OnEndDrag(data);
                break;
            case "click2":
            case "drag3":
                return "no active object named " + words[1] + "\n";
            case "tap3":
                // Began and Ended at the same spot one frame apart make a short touch that does
                // not move, which LeanTouch reports as a tap.
                var at = new Vector2(Number(words[1]), Number(words[2]));
                Touches(TouchPhase.Began, at);
                EngineHost.RunFrames(1);
                Touches(TouchPhase.Ended, at);
                break;
            case "pinch2":
                // Two fingers start 100 pixels apart about the screen centre and end at 2·spread
                // apart. "pinch 2" puts them at ±100, so their mean distance from the centre goes
                // from 50 to 100 and PinchScale becomes 2.
                float x = Screen.width / 2f, y = Screen.height / 2f, spread = 50 * Number(words[1]);
                Touches(TouchPhase.Began, new Vector2(x - 50, y), new Vector2(x + 50, y));
                EngineHost.RunFrames(1);
                Touches(TouchPhase.Moved, new Vector2(x - spread, y), new Vector2(x + spread, y));
                EngineHost.RunFrames(1);
                Touches(TouchPhase.Ended, new Vector2(x - spread, y), new Vector2(x + spread, y));
                break;
            case "back1":
                // Releasing Escape is what Input.GetKeyUp(KeyCode.Escape) reports, the phone's
                // back key.
                EngineHost.ReleaseKey(KeyCode.Escape);
                break;
            case "wait2":
                EngineHost.RunSeconds(Number(words[1]));
                break;
            case "show1":
                var text = new StringBuilder("camera size " + Camera.main.orthographicSize + " at " + Camera.main.transform.position + "\n");
                foreach (Transform child in EngineHost.Objects.First(go => go.name == "Canvas").transform)
                {
                    Describe(child, 0, text);
                }
                printed = text.ToString();
                break;
            case "quit1":
                Application.Quit();
                break;
            default:
                return "unknown command: " + line + "\n";
        }
        // Every accepted command is followed by one second of frames, so the next command sees its
        // effects; unknown or failed commands return before this.
        EngineHost.RunSeconds(1);
        return printed;
    }

    static float Number(string word)
    {
        // Throws FormatException on a non-number; "0.5" parses the same on every machine.
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    static void Touches(TouchPhase phase, params Vector2[] positions)
    {
        // fingerId is the finger's place in the call, so the same finger keeps its id across
        // Began, Moved and Ended.
        EngineHost.SetTouches(positions.Select((position, i) => new Touch { fingerId = i, position = position, phase = phase }).ToArray());
    }

    /// <summary>
    /// Writes one line per active object, indented two spaces per depth, then recurses. activeSelf
    /// false skips the object and its whole subtree.
    /// </summary>
    static void Describe(Transform transform, int depth, StringBuilder text)
    {
        var go = transform.gameObject;
        if (!go.activeSelf)
            return;
        var label = go.GetComponent<Text>();
        var image = go.GetComponent<Image>();
        var toggle = go.GetComponent<Toggle>();
        var button = go.GetComponent<Button>();
        var scroll = go.GetComponent<ScrollRect>();
        text.Append(' ', depth * 2).Append(go.name);
        if (label != null)
            text.Append(" \"" + label.text + "\"");
        if (image != null)
            text.Append(image.sprite == null ? " " + image.color : " sprite " + (string.IsNullOrEmpty(image.sprite.name) ? image.sprite.texture.width + "x" + image.sprite.texture.height : image.sprite.name));
        if (toggle != null)
            text.Append(toggle.isOn ? " on" : " off");
        if (button != null && !button.interactable)
            text.Append(" not interactable");
        if (scroll != null)
            text.Append(" scroll " + scroll.horizontalNormalizedPosition.ToString("0.##") + ", " + scroll.verticalNormalizedPosition.ToString("0.##"));
        text.Append('\n');
        foreach (Transform child in transform)
        {
            Describe(child, depth + 1, text);
        }
    }
}
