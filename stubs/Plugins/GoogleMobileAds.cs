// Stand-in for the Google Mobile Ad plugin (Stan's Assets: GoogleMobileAd, GoogleMobileAdBanner,
// GADBannerSize): no ads are shown. Banners are kept as state (created loaded and on screen, shown,
// hidden, destroyed). LoadInterstitialAd() fires "on_interstitial_ad_loaded" on the next frame, as
// the network answers later (or "on_interstitial_ad_failed_loading" when the host set
// GoogleMobileAd.TestNoFill);
// ShowInterstitialAd() on a loaded ad opens it and fires "on_interstitial_ad_opened" on the next
// frame, as the device answers later; the ad stays open until the host closes it with
// GoogleMobileAd.CloseInterstitial() ("on_interstitial_ad_closed"), as a user closing it would.
// State resets with the world.
using System.Collections.Generic;
using UnityEngine;

public enum GADBannerSize { BANNER, SMART_BANNER, MEDIUM_RECTANGLE, FULL_BANNER, LEADERBOARD }

public class GoogleMobileAdBanner
{
    public readonly int id;
    public readonly TextAnchor anchor;
    public readonly GADBannerSize size;
    public bool IsLoaded { get; internal set; }
    public bool IsOnScreen { get; internal set; }

    internal GoogleMobileAdBanner(int id, TextAnchor anchor, GADBannerSize size) { this.id = id; this.anchor = anchor; this.size = size; }
    public void Show() { if (IsLoaded) IsOnScreen = true; Debug.Log("AdMob: banner " + id + " show"); }
    public void Hide() { IsOnScreen = false; Debug.Log("AdMob: banner " + id + " hide"); }
}

public static class GoogleMobileAd
{
    public const string INTERSTITIAL_AD_LOADED = "on_interstitial_ad_loaded";
    public const string INTERSTITIAL_AD_OPENED = "on_interstitial_ad_opened";
    public const string INTERSTITIAL_AD_CLOSED = "on_interstitial_ad_closed";
    public const string INTERSTITIAL_AD_FAILED_LOADING = "on_interstitial_ad_failed_loading";

    static GoogleMobileAdState S { get { return PluginState.Get<GoogleMobileAdState>(); } }

    public static bool IsInited { get { return S.inited; } }
    public static void Init() { S.inited = true; Debug.Log("AdMob: init"); }
    public static void AddKeyword(string keyword) { S.keywords.Add(keyword); }

    public static void addEventListener(string eventName, EventHandlerFunction handler) { S.events.addEventListener(eventName, handler); }
    public static void addEventListener(string eventName, DataEventHandlerFunction handler) { S.events.addEventListener(eventName, handler); }
    public static void removeEventListener(string eventName, EventHandlerFunction handler) { S.events.removeEventListener(eventName, handler); }
    public static void removeEventListener(string eventName, DataEventHandlerFunction handler) { S.events.removeEventListener(eventName, handler); }

    public static GoogleMobileAdBanner CreateAdBanner(TextAnchor anchor, GADBannerSize size)
    {
        var b = new GoogleMobileAdBanner(++S.lastBannerId, anchor, size) { IsLoaded = true, IsOnScreen = true };
        S.banners.Add(b);
        Debug.Log("AdMob: banner " + b.id + " created " + size + " " + anchor);
        return b;
    }

    public static void DestroyBanner(int id)
    {
        var b = S.banners.Find(x => x.id == id);
        if (b == null) return;
        b.IsOnScreen = b.IsLoaded = false;
        S.banners.Remove(b);
        Debug.Log("AdMob: banner " + id + " destroyed");
    }

    /// <summary>Host view: the banners that exist now (created and not destroyed).</summary>
    public static List<GoogleMobileAdBanner> Banners { get { return S.banners; } }
    public static bool IsInterstitialReady { get { return S.interstitialReady; } }
    public static bool IsInterstitialOpen { get { return S.interstitialOpen; } }

    /// <summary>Host hook (not in the plugin): interstitial loads fail, as with no network or no ad to fill.</summary>
    public static bool TestNoFill { get { return S.noFill; } set { S.noFill = value; } }

    public static void LoadInterstitialAd() { S.StartCoroutine(S.Load()); }

    /// <summary>Shows the loaded interstitial; without one nothing happens, as with the plugin.</summary>
    public static void ShowInterstitialAd()
    {
        if (!S.interstitialReady || S.interstitialOpen) { Debug.Log("AdMob: no interstitial to show"); return; }
        S.interstitialReady = false;
        S.StartCoroutine(S.Open());
    }

    /// <summary>Host hook (not in the plugin): the user closes the open interstitial.</summary>
    public static void CloseInterstitial()
    {
        if (!S.interstitialOpen) return;
        S.interstitialOpen = false;
        Debug.Log("AdMob: interstitial closed");
        S.events.dispatch(INTERSTITIAL_AD_CLOSED);
    }
}

internal class GoogleMobileAdState : MonoBehaviour
{
    public bool inited, interstitialReady, interstitialOpen, noFill;
    public int lastBannerId;
    public readonly List<string> keywords = new List<string>();
    public readonly List<GoogleMobileAdBanner> banners = new List<GoogleMobileAdBanner>();
    public readonly EventDispatcherBase events = new EventDispatcherBase();

    public System.Collections.IEnumerator Load()
    {
        yield return null;
        if (noFill) { Debug.Log("AdMob: interstitial failed loading"); events.dispatch(GoogleMobileAd.INTERSTITIAL_AD_FAILED_LOADING); yield break; }
        Debug.Log("AdMob: interstitial loaded");
        interstitialReady = true;
        events.dispatch(GoogleMobileAd.INTERSTITIAL_AD_LOADED);
    }

    public System.Collections.IEnumerator Open()
    {
        yield return null;
        interstitialOpen = true;
        Debug.Log("AdMob: interstitial opened");
        events.dispatch(GoogleMobileAd.INTERSTITIAL_AD_OPENED);
    }
}
