/*
 * Builds the game's two scenes in code and registers them with EngineHost under the names the host
 * and Application.LoadLevel use. The splash scene holds only the splash screen and the service
 * components. The painting scene creates the camera, page quads and content loaders, then the
 * whole UI canvas. It wires ENKUIMainMenu, TALTADORLibrary and TALTADORFillHandler to each other
 * and to every button, toggle and panel through their public fields and listeners. Small helpers
 * create each kind of object with its component and parent. Panels switch through Show, which
 * hides a set of objects before activating one, and the menu's UnityEvents are built around
 * lambdas.
 */
using Lean;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

// The game's two scenes, made with the engine's API and wired to the game's scripts.
public static class Scenes
{
    // This app's own entry in server/ads.xml.
    public const string AppName = "ColouringGame";

    public static void Register()
    {
        // Program starts the host on "splash"; the painting scene is reached by loading
        // "scene_1_Backup".
        EngineHost.RegisterScene("splash", Splash);
        EngineHost.RegisterScene("scene_1_Backup", Painting);
    }

    static void Splash()
    {
        Go("SplashScreen").AddComponent<TALTADORSplashScreen>();
        var services = Go("Services");
        services.AddComponent<TALTADORInAppPurchase>();
        services.AddComponent<GoogleAnalyticsV3>();
        services.AddComponent<TALTADORAnalytics>();
    }

    static void Painting()
    {
        var cam = Go("Main Camera");
        // The camera sits at z -10, in front of the page at 0 and LargeImage at -0.1.
        cam.transform.localPosition = new Vector3(0, 0, -10);
        cam.AddComponent<Camera>().orthographicSize = 5;
        var zoom = cam.AddComponent<SimpleOrthographicZoom>();
        // The camera starts at size 5, the zoom's upper bound, so a scene opens fully zoomed out.
        zoom.MinSize = 1;
        zoom.MaxSize = 5;
        cam.AddComponent<LeanTouch>();

        var page = Quad("Page", 0);
        page.AddComponent<MeshCollider>();
        var filler = page.AddComponent<TALTADORFillHandler>();
        filler.LargeImage = Quad("LargeImage", -0.1f).GetComponent<Renderer>();

        var library = Go("Library").AddComponent<TALTADORLibrary>();
        // Library and fill handler point to each other; both links are set before any frame runs.
        filler.m_Library = library;
        library.m_Filler = filler;
        Go("Downloader").AddComponent<TALTADORDownloader>().XmlLink = "server/catalogue.xml";
        var ad = Go("InHouseAd").AddComponent<TALTADORInHouseAd>();
        ad.XmlURL = "server/ads.xml";
        ad.m_AppName = AppName;

        var canvas = Go("Canvas").transform;
        // The menu lives on Canvas, which is also the root show walks.
        var menu = canvas.gameObject.AddComponent<ENKUIMainMenu>();
        menu.m_Library = library;
        menu.m_FillHandler = filler;

        var mainUI = Go("MainUI", canvas);
        var m = mainUI.transform;
        // The three main toggles share one ToggleGroup, with LibraryToggle on at start.
        var group = mainUI.AddComponent<ToggleGroup>();
        menu.m_LibraryToggle = MainToggle("LibraryToggle", m, group, menu, true);
        menu.m_MyWorkToggle = MainToggle("MyWorkToggle", m, group, menu);
        menu.m_InfoToggle = MainToggle("InfoToggle", m, group, menu);

        // The viewport is 800 wide and Pages 4800, six 800-pixel screens, matching the six
        // collection buttons and the snap's ItemWidth.
        var collections = Go("CollectionsPanel", m, true, 800, 1000);
        var pages = Go("Pages", collections.transform, true, 4800, 1000);
        var scroll = collections.AddComponent<ScrollRect>();
        scroll.horizontal = true;
        scroll.content = pages.GetComponent<RectTransform>();
        var snap = collections.AddComponent<HorizontalScrollSnap>();
        snap.ScreensContainer = pages.transform;
        snap.ItemWidth = 800;
        // Grid writes each content object straight into the library's field through out.
        var preview = menu.m_PreviewPanel = Grid("PreviewPanel", "PreviewScrollPanel", m, out library.m_PreviewScrollPanel);
        var myWork = Grid("MyWorkPanel", "MyWorkScrollPanel", m, out library.m_MyWorkScrollPanel);
        var info = Go("InfoPanel", m, false);
        Btn("MoreApps", info.transform, () => menu.OpenLink("https://play.google.com/store/apps/developer?id=Example"));
        // A foreach variable is new on each pass, so each button's lambda keeps its own collection
        // name.
        foreach (var name in new[] { "Standard", "Monsters", "Mermaids", "Robots", "Animals", "Christmas" })
        {
            Btn(name, pages.transform, () => { library.GeneratePreview(name); Show(preview, collections); });
        }
        Btn("RemoveAds", m, () => TALTADORInAppPurchase.Instance.RemoveAds());
        var adImage = Go("AdImage", m, false);
        ad.m_ImageHolder = adImage.AddComponent<Image>();
        adImage.AddComponent<Button>().onClick.AddListener(ad.OnLinkClicked);

        // The template starts hidden on the canvas; its listener passes the selected object, so
        // whoever clicks a copy must set currentSelectedGameObject first.
        var template = library.m_PreviewButtomTemplate = Btn("PreviewButtonTemplate", canvas, () => library.SetWorkingImage(EventSystem.current.currentSelectedGameObject), false).gameObject;
        var panel = Go("Panel", template.transform).transform;
        Go("Image", panel).AddComponent<Image>();
        Go("LockImage", panel, false).AddComponent<Image>();

        var painting = menu.m_PaintingPanel = Go("PaintingPanel", canvas, false);
        var p = painting.transform;
        // Progress is saved and previews rebuilt before the painting panel is hidden.
        menu.m_HomeButton = Btn("Home", p, () => { filler.SaveCurrentProgress(); library.ReGeneratePreview(); Show(mainUI, painting); });
        Btn("Undo", p, filler.Undo);
        Btn("Share", p, filler.SaveToJPG);
        Btn("Reset", p, menu.ResetButtonClicked);
        Btn("ColorsButton", p, menu.ToggleColorsPanel);
        string[] names = { "Red", "Orange", "Yellow", "Green", "Cyan", "Blue", "Purple", "Pink", "Brown" };
        // names and colors are parallel: index j gives both a palette button's name and colour.
        Color[] colors = { Color.red, new Color(1, 0.5f, 0), new Color(1, 1, 0), new Color(0, 1, 0), new Color(0, 1, 1), new Color(0, 0, 1), new Color(0.5f, 0, 0.5f), new Color(1, 0.75f, 0.8f), new Color(0.6f, 0.3f, 0.1f) };
        // The three history buttons start with red, green and blue (colors 0, 3 and 5).
        menu.m_ColorHistory = new[] { ColorButton("History1", p, colors[0], filler, true), ColorButton("History2", p, colors[3], filler, true), ColorButton("History3", p, colors[5], filler, true) };

        var colorsPanel = menu.m_ColorsPanel = Go("ColorsPanel", canvas, false);
        // Only holders 2 and 3 get a lock. For i = 1, j runs 3 to 5 (Green, Cyan, Blue) and Lock2
        // fills slot 0, so the array needs two entries.
        menu.PurchaseColorsButtons = new GameObject[2];
        for (int i = 0; i < 3; i++)
        {
            var holder = Go("ColorPanelHolder" + (i + 1), colorsPanel.transform).transform;
            for (int j = i * 3; j < i * 3 + 3; j++)
            {
                ColorButton(names[j], holder, colors[j], filler, false);
            }
            if (i > 0)
            {
                var lockButton = menu.PurchaseColorsButtons[i - 1] = Go("Lock" + (i + 1), holder);
                // lockButton is declared inside the loop, so each listener passes its own lock.
                lockButton.AddComponent<Button>().onClick.AddListener(() => menu.OnPurchaseColorsClick(lockButton));
            }
        }

        var reset = menu.m_ResetPanel = Go("ResetPanel", canvas, false);
        Btn("ResetYes", reset.transform, menu.ResetImage);
        Btn("ResetNo", reset.transform, menu.CancelReset);

        var buy = menu.m_PurchaseImagePanel = Go("PurchaseImagePanel", canvas, false);
        var b = buy.transform;
        Btn("BuyPack", b, menu.OnPurchaseGroup);
        Btn("BuyAll", b, menu.OnPurchaseAllGroups);
        menu.m_WatchVideoButton = Btn("WatchVideo", b, menu.OnWatchVideoButtonClicked);
        menu.m_UnlockGroupPrice = Go("UnlockGroupPrice", b).AddComponent<Text>();
        menu.m_UnlockAllGroupsPrice = Go("UnlockAllGroupsPrice", b).AddComponent<Text>();
        // The close buttons only hide their panel.
        Btn("ClosePurchase", b, () => buy.SetActive(false));

        var buyColors = menu.m_PurchaseColorsPanel = Go("PurchaseColorsPanel", canvas, false);
        b = buyColors.transform;
        Btn("BuyPalette", b, menu.OnDoPurchaseColors);
        Btn("WatchVideoPalette", b, menu.OnUnlockSinglePaletteByVideoButtonClicked);
        menu.m_PalettePriceText = Go("PalettePrice", b).AddComponent<Text>();
        Btn("CloseColorsPurchase", b, () => buyColors.SetActive(false));

        var exit = menu.m_ExitPanel = Go("ExitPanel", canvas, false);
        Btn("ExitYes", exit.transform, menu.ExitApp);
        Btn("ExitNo", exit.transform, () => exit.SetActive(false));

        var waiting = library.m_WaitingScreen = Go("WaitingScreen", canvas, false);
        // The waiting screen holds five leaves, all created inactive.
        library.m_WaitingFlowLeaves = new GameObject[5];
        for (int i = 0; i < 5; i++)
        {
            library.m_WaitingFlowLeaves[i] = Go("Leaf" + (i + 1), waiting.transform, false);
        }

        var store = Go("Store");
        store.AddComponent<TALTADORAndroidIAP>();
        store.AddComponent<TALTADORUnityAds>();

        // Each main event shows one of the four main panels and hides the other three; My Work
        // builds its list after its panel is shown.
        menu.m_OnToggleLibraryEvent = Event(() => Show(collections, preview, myWork, info));
        menu.m_OnToggleMyWorkEvent = Event(() => { Show(myWork, collections, preview, info); library.GenerateMyWork(); });
        menu.m_OnToggleInfoEvent = Event(() => Show(info, collections, preview, myWork));
        menu.m_OnOpenPurchaseImageEvent = Event(() => buy.SetActive(true));
        // Opening the editor hides the whole MainUI, toggles included.
        menu.m_OnOpenEditorEvent = Event(() => Show(painting, mainUI));
    }

    // A width above 0 makes a UI object with a RectTransform of that size.
    static GameObject Go(string name, Transform parent = null, bool active = true, float width = 0, float height = 0)
    {
        // A width above 0 gives a RectTransform sized width by height; a zero height is kept as
        // given.
        var go = width > 0 ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        if (width > 0)
        {
            go.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
        }
        // worldPositionStays false keeps local values; a null parent leaves the object at the
        // root.
        go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    static GameObject Quad(string name, float z)
    {
        var go = Go(name, null);
        go.transform.localPosition = new Vector3(0, 0, z);
        // Both quads are scaled 6 by 6, with the renderer added after the position is set.
        go.transform.localScale = new Vector3(6, 6, 1);
        go.AddComponent<Renderer>();
        return go;
    }

    static Button Btn(string name, Transform parent, UnityAction onClick, bool active = true)
    {
        var button = Go(name, parent, active).AddComponent<Button>();
        button.onClick.AddListener(onClick);
        return button;
    }

    static Toggle MainToggle(string name, Transform parent, ToggleGroup group, ENKUIMainMenu menu, bool on = false)
    {
        var toggle = Go(name, parent).AddComponent<Toggle>();
        toggle.isOn = on;
        toggle.group = group;
        // The new value is dropped, so OnMainTogglesChanged runs on every change, including a
        // toggle the group switches off.
        toggle.onValueChanged.AddListener(value => menu.OnMainTogglesChanged());
        return toggle;
    }

    // A hidden list: the view with its ScrollRect, and its content in 300 x 300 cells.
    static GameObject Grid(string name, string contentName, Transform parent, out GameObject content)
    {
        var view = Go(name, parent, false, 800, 1000);
        content = Go(contentName, view.transform, true, 800, 1000);
        // With 300-pixel cells in 800-wide content, two cells fit per row.
        content.AddComponent<GridLayoutGroup>().cellSize = new Vector2(300, 300);
        view.AddComponent<ScrollRect>().content = content.GetComponent<RectTransform>();
        return view;
    }

    // A palette button shows its colour on its own Image, a history button on its child Color.
    static GameObject ColorButton(string name, Transform parent, Color color, TALTADORFillHandler filler, bool history)
    {
        var go = Go(name, parent);
        var colorButton = go.AddComponent<TALTADORColorButton>();
        colorButton.m_FillHandler = filler;
        // The ternary picks which object gets the Image: the child Color for history, the button
        // itself otherwise.
        colorButton.m_ColorImage = (history ? Go("Color", go.transform) : go).AddComponent<Image>();
        colorButton.m_ColorImage.color = color;
        // The cast gives the conditional a type, since two method groups alone have none.
        go.AddComponent<Button>().onClick.AddListener(history ? (UnityAction)colorButton.SetColorFromHistory : colorButton.SetColor);
        return go;
    }

    static UnityEvent Event(UnityAction call)
    {
        // Each call makes a new UnityEvent holding just this listener.
        var unityEvent = new UnityEvent();
        unityEvent.AddListener(call);
        return unityEvent;
    }

    static void Show(GameObject shown, params GameObject[] hidden)
    {
        // Hiding runs before showing, so an object that is both shown and hidden ends active.
        foreach (var go in hidden)
        {
            go.SetActive(false);
        }
        shown.SetActive(true);
    }
}
