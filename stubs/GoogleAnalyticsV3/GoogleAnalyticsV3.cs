// Stand-in for the Google Analytics V3 plugin: each call writes one log line instead of sending it.
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
    public static GoogleAnalyticsV3 instance;

    void Awake()
    {
        instance = this;
    }

    public void StartSession()
    {
        Debug.Log("GoogleAnalyticsV3 StartSession");
    }

    public void StopSession()
    {
        Debug.Log("GoogleAnalyticsV3 StopSession");
    }

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Debug.Log("GoogleAnalyticsV3 LogEvent " + eventCategory + ", " + eventAction + ", " + eventLabel + ", " + value);
    }

    internal static void ResetForHost()
    {
        instance = null;
    }
}
