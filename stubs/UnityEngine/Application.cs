// Stand-in for the Unity engine (not Unity itself): the application, screen, input, PlayerPrefs,
// Resources, WWW and the phone's Java classes, answered by this machine through EngineHost.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;

namespace UnityEngine
{
    public static class Application
    {
        public static bool isEditor
        {
            // Always false here, unlike Unity, where it is true inside the editor.
            get { return false; }
        }

        public static string persistentDataPath
        {
            get { return EngineHost.m_DataPath; }
        }

        public static void OpenURL(string url)
        {
            EngineHost.Write("OpenURL: " + url);
        }

        public static void Quit()
        {
            EngineHost.m_QuitPending = true;
        }

        public static void LoadLevel(string name)
        {
            EngineHost.m_LevelToLoad = name;
        }
    }

    public static class Screen
    {
        public static int width { get; internal set; }
        public static int height { get; internal set; }
    }

    public enum KeyCode
    {
        Escape
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        public static int touchCount
        {
            get { return EngineHost.m_Touches.Length; }
        }

        public static Touch GetTouch(int index)
        {
            return EngineHost.m_Touches[index];
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return EngineHost.m_KeyUp == key;
        }
    }

    /// <summary>
    /// Kept in one plain JSON file in the data folder, read when the host starts, written by Save.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values = new Dictionary<string, object>();

        static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        internal static void Load()
        {
            s_Values = new Dictionary<string, object>();
            if (File.Exists(FilePath))
            {
                foreach (var pair in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)))
                {
                    s_Values[pair.Key] = pair.Value.ValueKind == JsonValueKind.Number ? pair.Value.GetInt32() : (object)pair.Value.GetString();
                }
            }
        }

        public static void Save()
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(s_Values));
        }

        public static bool HasKey(string key)
        {
            return s_Values.ContainsKey(key);
        }

        public static int GetInt(string key)
        {
            return s_Values.TryGetValue(key, out object value) && value is int i ? i : 0;
        }

        public static void SetInt(string key, int value)
        {
            s_Values[key] = value;
        }

        public static string GetString(string key)
        {
            return s_Values.TryGetValue(key, out object value) && value is string s ? s : "";
        }

        public static void SetString(string key, string value)
        {
            s_Values[key] = value;
        }
    }

    public static class Resources
    {
        /// <summary>
        /// Reads Resources/&lt;path&gt;.png beside the program; null when there is none.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            // This stub loads only PNG files from a Resources folder beside the program; Unity
            // loads assets of any type built into the player.
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".png");
            if (!File.Exists(file))
            {
                return null;
            }
            var tex = new Texture2D(1, 1);
            tex.LoadImage(File.ReadAllBytes(file));
            tex.name = Path.GetFileNameWithoutExtension(file);
            if (typeof(T) == typeof(Sprite))
            {
                Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                sprite.name = tex.name;
                return sprite as T;
            }
            return tex as T;
        }

        public static void UnloadUnusedAssets()
        {
        }
    }

    /// <summary>
    /// Fetches at once: http and https, file:// URLs, and paths beside the program.
    /// </summary>
    public class WWW : IDisposable
    {
        static readonly HttpClient s_Client = new HttpClient();

        public byte[] bytes { get; private set; }
        public string error { get; private set; }

        public bool isDone
        {
            // Always true, because the constructor blocks until the fetch ends, unlike Unity's
            // WWW, which loads in the background.
            get { return true; }
        }

        public string text
        {
            get { return bytes == null ? "" : System.Text.Encoding.UTF8.GetString(bytes); }
        }

        public WWW(string url)
        {
            try
            {
                if (url.StartsWith("http://") || url.StartsWith("https://"))
                {
                    bytes = s_Client.GetByteArrayAsync(url).GetAwaiter().GetResult();
                }
                else
                {
                    string path = url.StartsWith("file://") ? new Uri(url).LocalPath : Path.Combine(AppContext.BaseDirectory, url);
                    bytes = File.ReadAllBytes(path);
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        public void LoadImageIntoTexture(Texture2D tex)
        {
            tex.LoadImage(bytes);
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Stand-in for the phone's Java objects: each call writes its class, method and arguments to
    /// the log.
    /// </summary>
    public class AndroidJavaObject
    {
        readonly string m_ClassName;

        /// <summary>
        /// No Java object is created and the arguments are ignored, unlike Unity, which builds the
        /// object through JNI.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args)
        {
            m_ClassName = className;
        }

        public void Call(string methodName, params object[] args)
        {
            Write(methodName, args);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            Write(methodName, args);
            return Result<T>(methodName);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            Write(methodName, args);
            return Result<T>(methodName);
        }

        public T GetStatic<T>(string fieldName)
        {
            Write(fieldName, null);
            return Result<T>(fieldName);
        }

        public override string ToString()
        {
            return m_ClassName;
        }

        void Write(string member, object[] args)
        {
            EngineHost.Write("AndroidJava: " + m_ClassName + "." + member + (args == null ? "" : "(" + string.Join(", ", args.Select(a => a?.ToString())) + ")"));
        }

        static T Result<T>(string name)
        {
            // A string result is the member's own name and any other type a new object named after
            // it, rather than the value Java would return.
            return (T)(typeof(T) == typeof(string) ? name : (object)new AndroidJavaObject(name));
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
