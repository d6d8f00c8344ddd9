/*
 * Sends game events to Google Analytics through one static handle. Start fills that handle from
 * GoogleAnalyticsV3.instance and opens a session, and OnApplicationQuit closes it. The static Log
 * methods read the handle, so they need this component's Start to have run before they are called.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using DG.Tweening;

public class TALTADORAnalytics : MonoBehaviour {
    /// <summary>
    /// Shared by the static Log methods and every instance; it stays null until a Start has run.
    /// </summary>
    public static GoogleAnalyticsV3 googleAnalytics;

    #region Static
    public static void LogUnlockImageWithVideo(string imageName)
    {
        // Each Log method passes the same text as both the second and third argument, plus its own
        // fixed number: 0 here and 1 to 6 in the methods below.
        googleAnalytics.LogEvent("UnlockImageWithVideo", imageName, imageName, 0);
    }
    public static void LogUnlockPaletteWithVideo(string paletteName)
    {
        googleAnalytics.LogEvent("UnlockPaletteWithVideo", paletteName, paletteName, 1);
    }
    public static void LogPurchaseAllGroups()
    {
        googleAnalytics.LogEvent("PurchasedAllGroups", "All groups", "All groups", 2);
    }
    public static void LogPurchaseAllPalettes()
    {
        googleAnalytics.LogEvent("PurchaseAllPalettes", "All Palettes", "All Palettes", 3);
    }
    public static void LogStartColoringImage(string imageName)
    {
        googleAnalytics.LogEvent("StartColoring", imageName, imageName, 4);
    }
    public static void LogPurchaseOneGroup(string groupName)
    {
        googleAnalytics.LogEvent("PurchaseOneGroup", groupName, groupName, 5);
    }
    public static void LogShareImage(string imageName)
    {
        googleAnalytics.LogEvent("ShareImage", imageName, imageName, 6);
    }
    #endregion

    // Use this for initialization
    void Start()
    {
        googleAnalytics = GoogleAnalyticsV3.instance;
        // Opened right after the handle is set; StopSession in OnApplicationQuit closes the same
        // session.
        googleAnalytics.StartSession();
    }
    void OnApplicationQuit()
    {
        googleAnalytics.StopSession();
    }
    // Update is called once per frame
    void Update()
    {
    }
}
