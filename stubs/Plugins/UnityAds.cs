// Stand-in for the Unity Ads plugin (UnityAds, UnityAdsExternal): no video is played. The service
// counts as initialised with campaigns ready, so setting the campaigns-available delegate calls it at
// once; show() plays a "video" at once: show, video started, video completed (not skipped), hide.
// Delegates reset with the world; those of destroyed scripts are not called.
using UnityEngine;

public static class UnityAds
{
    public delegate void UnityAdsCampaignsAvailable();
    public delegate void UnityAdsCampaignsFetchFailed();
    public delegate void UnityAdsShow();
    public delegate void UnityAdsHide();
    public delegate void UnityAdsVideoCompleted(string rewardItemKey, bool skipped);
    public delegate void UnityAdsVideoStarted();

    static UnityAdsState S { get { return PluginState.Get<UnityAdsState>(); } }

    public static void setCampaignsAvailableDelegate(UnityAdsCampaignsAvailable action)
    {
        S.campaignsAvailable = action;
        foreach (var h in PluginState.Live(action)) h();
    }
    public static void setCampaignsFetchFailedDelegate(UnityAdsCampaignsFetchFailed action) { S.campaignsFetchFailed = action; }
    public static void setShowDelegate(UnityAdsShow action) { S.show = action; }
    public static void setHideDelegate(UnityAdsHide action) { S.hide = action; }
    public static void setVideoCompletedDelegate(UnityAdsVideoCompleted action) { S.videoCompleted = action; }
    public static void setVideoStartedDelegate(UnityAdsVideoStarted action) { S.videoStarted = action; }

    public static bool canShow() { return true; }

    /// <summary>Plays a whole video at once; returns true (shown).</summary>
    public static bool show(string zoneId = null, string rewardItemKey = "")
    {
        var s = S;
        s.videosShown++;
        Debug.Log("UnityAds: show " + zoneId + " " + rewardItemKey);
        foreach (var h in PluginState.Live(s.show)) h();
        foreach (var h in PluginState.Live(s.videoStarted)) h();
        foreach (var h in PluginState.Live(s.videoCompleted)) h(rewardItemKey, false);
        foreach (var h in PluginState.Live(s.hide)) h();
        return true;
    }

    /// <summary>Host view: how many videos were shown since the world was reset.</summary>
    public static int VideosShown { get { return S.videosShown; } }
}

public static class UnityAdsExternal
{
    public static void Log(string message) { Debug.Log("UnityAds: " + message); }
}

internal class UnityAdsState : MonoBehaviour
{
    public int videosShown;
    public UnityAds.UnityAdsCampaignsAvailable campaignsAvailable;
    public UnityAds.UnityAdsCampaignsFetchFailed campaignsFetchFailed;
    public UnityAds.UnityAdsShow show;
    public UnityAds.UnityAdsHide hide;
    public UnityAds.UnityAdsVideoCompleted videoCompleted;
    public UnityAds.UnityAdsVideoStarted videoStarted;
}
