// Stand-in for the Unity Ads plugin (UnityAds, UnityAdsExternal): no video is played. As with the
// service, answers come on later frames: the frame after the campaigns-available delegate is set, it
// is called (or the fetch-failed one, when the host set UnityAds.TestNoCampaigns). show() plays a
// "video" over the next frames: show and video started on the next frame, video completed (skipped
// when the host set UnityAds.TestSkip) and hide on the one after. Delegates reset with the world; those of destroyed scripts are
// not called.
using System.Collections;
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
        S.StartCoroutine(S.Fetch());
    }
    public static void setCampaignsFetchFailedDelegate(UnityAdsCampaignsFetchFailed action) { S.campaignsFetchFailed = action; }
    public static void setShowDelegate(UnityAdsShow action) { S.show = action; }
    public static void setHideDelegate(UnityAdsHide action) { S.hide = action; }
    public static void setVideoCompletedDelegate(UnityAdsVideoCompleted action) { S.videoCompleted = action; }
    public static void setVideoStartedDelegate(UnityAdsVideoStarted action) { S.videoStarted = action; }

    public static bool canShow() { return S.ready; }

    /// <summary>Starts a whole video over the next two frames; false (nothing shown) before campaigns are ready.</summary>
    public static bool show(string zoneId = null, string rewardItemKey = "")
    {
        var s = S;
        Debug.Log("UnityAds: show " + zoneId + " " + rewardItemKey);
        if (!s.ready) return false;
        s.videosShown++;
        s.StartCoroutine(s.Play(rewardItemKey));
        return true;
    }

    /// <summary>Host hook: the campaign fetch fails (set before the game sets its delegates).</summary>
    public static bool TestNoCampaigns { get { return S.noCampaigns; } set { S.noCampaigns = value; } }
    /// <summary>Host hook: the user skips the videos shown from now on.</summary>
    public static bool TestSkip { get { return S.skip; } set { S.skip = value; } }
    /// <summary>Host view: how many videos were shown since the world was reset.</summary>
    public static int VideosShown { get { return S.videosShown; } }
}

public static class UnityAdsExternal
{
    public static void Log(string message) { Debug.Log("UnityAds: " + message); }
}

internal class UnityAdsState : MonoBehaviour
{
    public bool ready, noCampaigns, skip;
    public int videosShown;
    public UnityAds.UnityAdsCampaignsAvailable campaignsAvailable;
    public UnityAds.UnityAdsCampaignsFetchFailed campaignsFetchFailed;
    public UnityAds.UnityAdsShow show;
    public UnityAds.UnityAdsHide hide;
    public UnityAds.UnityAdsVideoCompleted videoCompleted;
    public UnityAds.UnityAdsVideoStarted videoStarted;

    public IEnumerator Fetch()
    {
        yield return null;
        ready = !noCampaigns;
        if (ready) foreach (var h in PluginState.Live(campaignsAvailable)) h();
        else foreach (var h in PluginState.Live(campaignsFetchFailed)) h();
    }

    public IEnumerator Play(string rewardItemKey)
    {
        yield return null;
        foreach (var h in PluginState.Live(show)) h();
        foreach (var h in PluginState.Live(videoStarted)) h();
        yield return null;
        foreach (var h in PluginState.Live(videoCompleted)) h(rewardItemKey, skip);
        foreach (var h in PluginState.Live(hide)) h();
    }
}
