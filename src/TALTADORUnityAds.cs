/*
 * Plays a rewarded video ad when the purchase system raises its watch-video event, remembering the
 * image name, and reports back only when the ad finishes.
 */
using UnityEngine;
using UnityEngine.Advertisements;


public class TALTADORUnityAds : MonoBehaviour
{
    string m_ImageName;


    void Start()
    {
        // Unsubscribing first keeps this handler from being added twice.
        TALTADORInAppPurchase.Instance.OnWatchVideoEvent -= Instance_OnWatchVideoEvent;
        TALTADORInAppPurchase.Instance.OnWatchVideoEvent += Instance_OnWatchVideoEvent;
    }

    private void Instance_OnWatchVideoEvent(string obj)
    {
        m_ImageName = obj;

        // When the placement is not ready, nothing is shown and no callback follows.
        if (Advertisement.IsReady("rewardedVideo"))
        {
            var options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show("rewardedVideo", options);
        }
    }

    private void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            // Only a finished ad calls OnVideoWatchComplete with the stored name; skipped or
            // failed ads grant nothing.
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                TALTADORInAppPurchase.Instance.OnVideoWatchComplete(m_ImageName);
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
        }
    }

   

    void Update()
    {

    }
}
