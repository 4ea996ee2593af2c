/*
 * Exercises the loading screen, the AdMob wrapper, the in-app shop and the rewarded video in
 * scenes built by AdsBillingScenes. Time advances through Host.Step. Banners, interstitials,
 * videos and purchase answers are read from, and steered through, the static members of
 * GoogleMobileAd, UnityAds and UM_InAppPurchaseManager. Each test resets the world first and then
 * sets the flags it needs, such as TestNoFill, TestSkip, Offline or PurchaseAnswer. Money is
 * checked both in the prefs and in the text drawn on screen.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Prefs = PreviewLabs.PlayerPrefs;

// The loading screen, the in-app shop, rewarded video, banner and
// interstitial ads, replay sharing; through the game's classes on the plugin stand-ins.
public class AdsBillingTests
{
    /// <summary>
    /// Expected texts go through the game's own translation, so the tests do not depend on the
    /// current language.
    /// </summary>
    static string T(string key) { return World.Get<LanguageController>("zGameControl").Translate(key); }

    /// <summary>
    /// Registers a scene holding the loading objects under the given name, loads it and runs one
    /// frame. The LoadScreen is captured from inside the builder.
    /// </summary>
    static LoadScreen RaceScene(string name)
    {
        LoadScreen screen = null;
        Host.Scene(name, () => { screen = AdsBillingScenes.LoadObjects(); });
        Host.LoadScene(name);
        Host.Step();
        return screen;
    }

    [Fact]
    public void EachLoadingScreenShowsATipTwiceAndABannerFor5sThenDestroysItAndFromTheThirdRaceAnInterstitialStopsTimeUntilClosed()
    {
        string dir = World.Fresh();
        // With the counter at 1, this race counts as the second, so no interstitial is loaded yet.
        SelezioneScript.adsTimer = 1;
        var screen = RaceScene("Track0");                    // the second race
        Assert.False(World.Get<GoogleAdsExample>("Load").interloaded);
        screen.enabled = true;                               // the race ends: its caller shows the loading screen
        screen.StartCoroutine(screen.LoadLevel("Track0"));
        Host.Step(150);                                      // 5 s: the level waits behind the screen and its banner
        // The screen is still alive after 150 frames.
        Assert.True(screen != null && screen.enabled);
        Assert.Single(GoogleMobileAd.Banners);
        // In Unity a destroyed component compares equal to null, so this waits for the screen's
        // own destruction.
        Assert.True(Host.StepUntil(() => screen == null));
        Assert.Empty(GoogleMobileAd.Banners);                // destroyed before the level came in

        screen = World.Get<LoadScreen>("Load");              // the third race loads an interstitial
        Host.Step();
        Assert.True(World.Get<GoogleAdsExample>("Load").interloaded);
        // Written just before the load; the later read of PlayerPrefs.txt, in the directory
        // World.Fresh returned, shows that the loading screen writes the prefs to disk.
        World.Get<PrefController>("zGameControl").SetInt("my_money", 777, false);
        screen.enabled = true;
        screen.StartCoroutine(screen.LoadLevel("chooseTrack"));
        Host.Step();

        // The screen picks one of the fifteen tips t0 to t14 and draws it in two labels.
        var tips = Enumerable.Range(0, 15).Select(i => T("t" + i)).ToList();
        var labels = GUI.Controls.Where(c => c.kind == "Label").ToList();
        Assert.Equal(2, labels.Count);
        Assert.Contains(labels[0].text, tips);
        Assert.Equal(labels[0].text, labels[1].text);
        Assert.Contains(GUI.Controls, c => c.kind == "Texture" && screen.loadTexture.Contains(c.image));
        Assert.True(GoogleMobileAd.IsInterstitialOpen);
        // Showing the interstitial resets the race counter.
        Assert.Equal(0, SelezioneScript.adsTimer);
        Assert.Contains("my_money\t777", File.ReadAllText(Path.Combine(dir, "PlayerPrefs.txt")));

        Host.Step(300);                                      // while the ad is open time stands still
        Assert.Equal(0f, Time.timeScale);
        // No level is loaded while the interstitial is open.
        Assert.Equal("Track0", Application.loadedLevelName);
        Assert.Single(GoogleMobileAd.Banners);               // the one of this screen only
        GoogleMobileAd.CloseInterstitial();
        Assert.Equal(1f, Time.timeScale);
        Assert.True(Host.StepUntil(() => Application.loadedLevelName == "chooseTrack"));
        // Only the two requested levels were loaded, with no extra load while the ad was open.
        Assert.Equal(new[] { "Track0", "chooseTrack" }, Host.LoadRequests);
        Assert.Empty(GoogleMobileAd.Banners);
    }

    [Fact]
    public void WithNoAdsTheLoadingScreenShowsNoBannerAndNoInterstitial()
    {
        World.Fresh();
        Prefs.SetBool("noads", true);
        // The counter is past the point where an interstitial would come, so only the noads pref
        // keeps it away.
        SelezioneScript.adsTimer = 5;
        var screen = RaceScene("Track0");
        screen.enabled = true;
        screen.StartCoroutine(screen.LoadLevel("chooseTrack"));
        Host.StepUntil(() => Application.loadedLevelName == "chooseTrack");
        Assert.Empty(GoogleMobileAd.Banners);
        Assert.False(GoogleMobileAd.IsInterstitialOpen);
        Assert.DoesNotContain(Host.Log, l => l.Contains("interstitial"));
    }

    [Fact]
    public void OneBannerIsShownHiddenAndDestroyedAndAnOpenInterstitialStopsTime()
    {
        World.Fresh();
        RaceScene("settings");
        var ads = World.Get<GoogleAdsExample>("Load");

        // A second load adds no second banner.
        ads.LoadBanner(true); ads.LoadBanner(false);
        var banner = Assert.Single(GoogleMobileAd.Banners);
        Assert.Equal(TextAnchor.UpperCenter, banner.anchor);
        Assert.Equal(GADBannerSize.LEADERBOARD, banner.size);   // 768 pixels high
        ads.ShowBanner(false);
        Assert.False(banner.IsOnScreen);
        ads.ShowBanner(true);
        Assert.True(banner.IsOnScreen);
        ads.DestroyBanner();
        Assert.Empty(GoogleMobileAd.Banners);

        ads.LoadInterstitial();
        Host.Step();
        Assert.True(ads.interloaded);
        ads.ShowInterstitial();
        Host.Step();                                         // the device answers on a later frame
        Assert.Equal(0f, Time.timeScale);
        GoogleMobileAd.CloseInterstitial();
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void NoAdsSkipsBannersAndAFailedInterstitialGivesTimeBack()
    {
        World.Fresh();
        RaceScene("settings");
        var ads = World.Get<GoogleAdsExample>("Load");
        ads.LoadBanner();
        World.Get<PrefController>("zGameControl").SetBool("noads", true);
        // The noads pref is set after the banner exists.
        ads.ShowBanner(false);                               // with "noads" the banner is left alone
        Assert.True(GoogleMobileAd.Banners[0].IsOnScreen);
        ads.DestroyBanner();
        // With noads set, loading creates no banner.
        ads.LoadBanner();
        Assert.Empty(GoogleMobileAd.Banners);

        // Time is stopped first to show that a failed load sets the scale back to 1.
        Time.timeScale = 0;
        GoogleMobileAd.TestNoFill = true;
        ads.LoadInterstitial();
        Host.Step();
        Assert.False(ads.interloaded);
        Assert.Equal(1f, Time.timeScale);
        ads.ShowInterstitial();                              // nothing loaded: nothing opens
        Assert.False(GoogleMobileAd.IsInterstitialOpen);
    }

    /// <summary>
    /// A fresh player with the given money on the track selection scene, after one frame, returning
    /// the selection component.
    /// </summary>
    static chooseLvl TrackSelection(int money)
    {
        World.Fresh();
        AdsBillingScenes.Player(money);
        AdsBillingScenes.ChooseTrack();
        Host.LoadScene("chooseTrack");
        Host.Step();
        return World.Get<chooseLvl>("Main Camera");
    }

    static UM_BillingExample OpenShop(chooseLvl lvl)
    {
        // One frame after the tap, the shop draws.
        World.Tap(AdsBillingScenes.Button(lvl.customStyle.customStyles[8]));   // the coins button
        Host.Step();
        return World.Get<UM_BillingExample>("Unibill");
    }

    [Fact]
    public void TheShopListsTheProductsBuyingAnswersUnpaidAndCloseHandsBack()
    {
        var lvl = TrackSelection(500);
        var shop = OpenShop(lvl);
        Assert.True(shop.enabled);
        // The track selection is switched off while the shop is open, and back on after it closes.
        Assert.False(lvl.acceso);
        var texts = World.Texts();
        foreach (var t in new[] { "Pocket of coins", "1000", "$0.99", "Vault of coins", "20000", "$9.99", "No ads" })
            Assert.Contains(t, texts);

        World.Tap("$0.99");
        // Without a PurchaseAnswer the store answers unpaid, so money and its shown text stay at
        // 500.
        Assert.False(shop.result.isSuccess);
        Assert.Equal(500, Prefs.GetInt("my_money"));
        Assert.Equal("500", lvl.moneyStr);

        Assert.Contains(T("iap_0"), World.Texts());
        World.Tap(AdsBillingScenes.Button(shop.IAPSkin.customStyles[6]));   // info of the first product
        Host.Step();
        Assert.Contains(T("iap_1"), World.Texts());

        World.Tap(AdsBillingScenes.Button(shop.IAPSkin.customStyles[4]));   // close
        Host.Step();
        Assert.False(shop.enabled);
        Assert.True(lvl.acceso);
        Assert.Contains("500", World.Texts());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void APaidAnswerFromTheTestsGrantsCoinsOnTheCallingScreenAndTheThreeFlags()
    {
        var lvl = TrackSelection(500);
        // Every purchase is now answered as paid.
        UM_InAppPurchaseManager.PurchaseAnswer = p => true;
        var shop = OpenShop(lvl);
        // Each product's price button is drawn in style 2, seven in all.
        System.Func<System.Collections.Generic.List<GUIControl>> prices = () => GUI.Controls.Where(c => c.kind == "Button" && c.style == shop.IAPSkin.customStyles[2]).ToList();
        Assert.Equal(7, prices().Count);
        foreach (int i in new[] { 1, 4, 5, 6 })              // 3000 coins, multiplayer, double winnings, no ads
        {
            // A touch moved by 100 minus the button's x scrolls the list until that button sits
            // near x = 100; for example, a button at 900 gets a swipe of -800.
            Input.QueueTouches(new Touch(0, new Vector2(500, 300), TouchPhase.Moved, new Vector2(100 - prices()[i].rect.x, 0)));
            Host.Step();                                     // swiped into view
            World.Tap(prices()[i]);
            // Six frames of one second each, long enough for the spinner to clear.
            Host.Step(6, 1f);                                // the spinner over the shop goes off after 5 s
        }
        // 500 plus the 3000 coins bought gives 3500.
        Assert.Equal(3500, Prefs.GetInt("my_money"));
        Assert.True(Prefs.GetBool("multiplayer") && Prefs.GetBool("doublewinnings") && Prefs.GetBool("noads"));
        // Counts the four completed purchases.
        Assert.Equal(4, shop.times);

        World.Tap(AdsBillingScenes.Button(shop.IAPSkin.customStyles[4]));
        Host.Step();
        Assert.Contains("3500", World.Texts());
        Assert.Equal(4, Host.Log.Count(l => l == "GA: GA_IAP_Purchase SUCCESS"));
    }

    [Fact]
    public void WithoutAConnectionTheShopAsksForInternet()
    {
        World.Fresh();
        // The store is set to report no connection.
        UM_InAppPurchaseManager.Offline = true;
        AdsBillingScenes.Player(500);
        AdsBillingScenes.ChooseTrack();
        Host.LoadScene("chooseTrack");
        Host.Step();
        var shop = OpenShop(World.Get<chooseLvl>("Main Camera"));
        Assert.Contains(T("iap_need_internet"), World.Texts());
        Assert.DoesNotContain("$0.99", World.Texts());
        shop.BuyProduct("coins_1000");                       // even if asked, the store takes nothing
        Assert.False(shop.result.isSuccess);
        Assert.Equal(500, Prefs.GetInt("my_money"));
    }

    [Fact]
    public void ARewardedVideoOnceCampaignsAreReadyAdds200CoinsSavedAndShown()
    {
        World.Fresh();
        AdsBillingScenes.Player(1000);
        AdsBillingScenes.ChooseTrack();
        Host.LoadScene("chooseTrack");
        var video = World.Get<UnityAdsTest>("UnityAds");
        var spinner = World.Get<SchermataRotella>("Load");
        video.VideoOpener();                                 // campaigns not fetched yet: nothing
        Host.Step();
        Assert.Equal(0, UnityAds.VideosShown);
        Assert.False(spinner.enabled);

        // A second call finds the campaigns fetched, so the spinner shows until the video opens.
        video.VideoOpener();
        Assert.True(spinner.enabled);
        Host.Step();                                         // the video opens
        Assert.False(spinner.enabled);
        Host.Step();                                         // and is watched to the end
        // 1000 plus the 200 reward gives 1200, saved, kept on the selection component and drawn.
        Assert.Equal(1200, Prefs.GetInt("my_money"));
        Assert.Equal("1200", World.Get<chooseLvl>("Main Camera").moneyStr);
        Assert.Contains("1200", World.Texts());

        UnityAds.TestSkip = true;                            // a skipped video gives nothing
        video.VideoOpener();
        Host.Step(2);
        // The skipped video still counts as shown.
        Assert.Equal(2, UnityAds.VideosShown);
        Assert.False(spinner.enabled);
        Assert.Equal(1200, Prefs.GetInt("my_money"));
    }

    [Fact]
    public void WhenTheCampaignFetchFailsNoVideoIsOffered()
    {
        World.Fresh();
        UnityAds.TestNoCampaigns = true;
        AdsBillingScenes.Player(1000);
        AdsBillingScenes.ChooseTrack();
        Host.LoadScene("chooseTrack");
        // Frames for the campaign fetch to fail before the video is asked for.
        Host.Step(3);
        World.Get<UnityAdsTest>("UnityAds").VideoOpener();
        Host.Step(3);
        Assert.Equal(0, UnityAds.VideosShown);
        Assert.Equal(1000, Prefs.GetInt("my_money"));
        Assert.Contains("ADS: CAMPAIGNS FETCH FAILED!", Host.Log);
    }
}
