/*
 * Drives the settings scene through GUI taps. Load builds the scene from a callback that creates
 * the objects the settingsMenu, LoginSettings, Achievements and achievementsGUI scripts look up.
 * Controls are found in GUI.Controls by button style name (Styled) or by text (Shown). Press and
 * Tap step one frame after each tap, so the next check sees the redrawn screen. Every test starts
 * with World.Fresh. Host.Reset checks which PreviewLabs prefs outlive a restart.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;
using Prefs = PreviewLabs.PlayerPrefs;

// The settings screen (settingsMenu), the achievements list (Achievements) and the
// achievement banner (achievementsGUI), in the "settings" scene.
public class SettingsTests
{
    /// <summary>The settings scene with the objects its scripts look up; songs go to Resources/Music.</summary>
    static settingsMenu Load(string email = "me@example.com", int level = 0, params string[] songs)
    {
        // The static selected level is set before the scene loads. Level 3 makes the screen open
        // on the credits as the career ending.
        SelezioneScript.selLivello = level;
        // When no songs are given, three clips are registered in the order a, b, c, which the
        // jukebox test counts on.
        foreach (var s in songs.Length > 0 ? songs : new[] { "a_song", "b_song", "c_song" })
            Host.Resource("Music/" + s, new AudioClip { name = s });
        // Music and sound both start on. An empty email hides the Username row.
        Prefs.SetBool("music", true); Prefs.SetBool("sound", true); Prefs.SetString("player_email", email);
        Host.Scene("settings", () =>
        {
            // World.GameControl provides zGameControl, where LanguageController and PrefController
            // are looked up later.
            World.GameControl();
            var load = GameObject.Find("Load");
            load.AddComponent<GoogleAdsExample>();
            var ls = load.AddComponent<LoadScreen>();
            ls.loadTexture = new Texture[] { new Texture2D(1, 1) }; ls.customStyle = new GUIStyle();
            // The MainCamera tag lets Camera.main find this camera.
            World.Obj("Main Camera", typeof(Camera)).tag = "MainCamera";
            World.Obj("UnityAds", typeof(UnityAdsTest));
            World.Obj("Unibill", typeof(UM_BillingExample)).GetComponent<UM_BillingExample>().IAPSkin = new GUISkin();
            // The banner object: its AudioSource's Played list counts banner sounds, and its two
            // children are the sliding label and its text.
            var box = World.Obj("AchievementBox", typeof(AudioSource), typeof(achievementsGUI));
            World.Child(box, "AchievementLabel", typeof(GUITexture));
            World.Child(box, "AchievementText", typeof(GUIText));

            var skin = new GUISkin();
            // One object carries the menu, the login form and the achievements list. Its
            // AudioSource is the one the jukebox test reads as the player.
            var go = World.Obj("Settings", typeof(AudioSource), typeof(settingsMenu), typeof(LoginSettings), typeof(Achievements));
            var menu = go.GetComponent<settingsMenu>();
            menu.pulsanti = skin; menu.click = new AudioClip();
            menu.sfondo = menu.logoK = menu.logoP = menu.bianco = menu.sfondoVittoria = menu.langSelect = new Texture2D(1, 1);
            var login = go.GetComponent<LoginSettings>();
            // LoginSettings starts disabled, and tapping Username enables it.
            login.pulsanti = skin; login.marchio = login.triangolo = new Texture2D(1, 1); login.enabled = false;
            var list = go.GetComponent<Achievements>();
            list.customSkin = skin; list.paperBg = list.achivementsIcons = new Texture2D(1, 1);
        });
        // An empty garage scene gives the exit a level to load.
        Host.Scene("garege_ascensore", () => { });
        Host.LoadScene("settings");
        // One frame so the menu draws once before any control is looked up.
        Host.Step();
        return World.Get<settingsMenu>("Settings");
    }

    /// <summary>
    /// Returns the first button whose style has this name, or null when none is drawn.
    /// </summary>
    static GUIControl Styled(string style) { return GUI.Controls.FirstOrDefault(c => c.kind == "Button" && c.style != null && c.style.name == style); }
    /// <summary>Taps a control (by style or text) and runs one more frame, so the next drawing shows the outcome.</summary>
    static void Press(string style) { World.Tap(Styled(style)); Host.Step(); }
    static void Tap(string text) { World.Tap(text); Host.Step(); }
    static GUIControl Shown(string text) { return GUI.Controls.FirstOrDefault(c => c.text == text); }
    static LanguageController Lang { get { return World.Get<LanguageController>("zGameControl"); } }
    static AudioSource Banner { get { return World.Get<AudioSource>("AchievementBox"); } }

    [Fact]
    public void SettingsTogglesLanguageListAndShopThenExitSavesAndLoadsTheGarage()
    {
        World.Fresh();
        var menu = Load();
        Assert.NotNull(Shown("Audio"));
        Press("custom19");                          // music on -> off
        Press("custom18");                          // sound on -> off
        // After both taps the buttons are drawn with custom22 and custom29, showing both switches
        // changed state.
        Assert.NotNull(Styled("custom22")); Assert.NotNull(Styled("custom29"));

        Press("custom1");                           // next language: Italian
        Assert.Equal("it", Lang.lang);
        // custom20 is the flag style drawn while Italian is selected, the same pairing the flags
        // array uses.
        Assert.NotNull(Styled("custom20"));
        Assert.NotNull(Shown("Lingua"));

        Press("custom48");                          // achievements list
        Assert.NotNull(Shown("Obiettivi"));
        Press("custom34");                          // and back
        Assert.NotNull(Shown("Lingua"));

        Tap("BUY MUSIC");
        // BUY MUSIC opens exactly one URL.
        Assert.StartsWith("https://itunes.apple.com/", Assert.Single(Application.OpenedURLs));

        // selLivello is set to 2 so the exit can be seen resetting it to 0.
        SelezioneScript.selLivello = 2;
        Press("custom5");                           // exit
        Assert.False(menu.enabled);
        Assert.Equal(0, SelezioneScript.selLivello);
        Assert.True(Host.StepUntil(() => Application.loadedLevelName == "garege_ascensore", 200));   // after the loading screen's 5 s
        Assert.Empty(Host.Errors);

        Host.Reset();                               // what was saved outlives a restart
        Assert.False(Prefs.GetBool("music"));
        Assert.False(Prefs.GetBool("sound"));
        Assert.Equal("it", Prefs.GetString("language"));
    }

    [Fact]
    public void LanguageButtonsWrapRoundTheSixAndRetranslate()
    {
        World.Fresh();
        Load();
        Press("custom0");                           // previous from English: the last one
        Assert.Equal("pt", Lang.lang);
        Assert.NotNull(Styled("custom57"));
        Press("custom1");
        Assert.Equal("en", Lang.lang);
        // codes and flags pair up by index: flags[i] is drawn while codes[i] is selected. Pressing
        // flags[i - 1] moves to codes[i % 6], so at i = 6 it wraps from pt to en.
        var codes = new[] { "en", "it", "zh", "jp", "es", "pt" };
        var flags = new[] { "custom21", "custom20", "custom54", "custom55", "custom56", "custom57" };
        for (int i = 1; i <= 6; i++)
        {
            Press(flags[i - 1]);                    // the flag itself moves on too
            Assert.Equal(codes[i % 6], Lang.lang);
            Assert.Equal(codes[i % 6], Prefs.GetString("language"));
            Assert.NotNull(Styled(flags[i % 6]));
            // Labels looked up through Translate must be on screen, so the redraw after the tap is
            // already in the new language.
            Assert.NotNull(Shown(Lang.Translate("language")));
            Assert.NotNull(Shown(Lang.Translate("username")));
        }
    }

    [Fact]
    public void NicknameShowsOnlyWithAnAccountAndRestoreOnlyOnIPhone()
    {
        World.Fresh();
        // An empty email hides Username, and the default platform hides Restore purchases.
        Load(email: "");
        Assert.Null(Shown("Username"));
        Assert.Null(Shown("Restore purchases"));

        World.Fresh();
        // The platform is set before Load, so the menu sees an iPhone from its first frame.
        Application.platform = RuntimePlatform.IPhonePlayer;
        Load();
        Tap("Restore purchases");
        Assert.Contains(Host.Log, l => l.Contains("restore purchases"));
        Tap("Username");
        Assert.True(World.Get<LoginSettings>("Settings").enabled);
        Assert.NotNull(Shown("Confirm"));           // the nickname form, the settings controls gone
        Assert.Null(Shown("Audio"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void CreditsScrollPauseOnATapAndAwardSherlockClonesOnceAtTheEnd()
    {
        World.Fresh();
        Load();
        // custom24 opens the credits. The first credits line's y is sampled across 10 frames of
        // 0.5 s, which is 5 s of game time.
        Press("custom24");
        GUIControl First() { return Shown("GAME PROJECT BY "); }
        float y0 = First().rect.y;
        Host.Step(10, 0.5f);
        float y1 = First().rect.y;
        Assert.True(y1 < y0);
        Press("custom30");                          // a tap on the screen pauses
        Host.Step(10, 0.5f);
        float paused = First().rect.y;
        Host.Step(10, 0.5f);
        Assert.Equal(paused, First().rect.y);
        Press("custom30");                          // and goes on
        // After the credits resume, up to 400 one-second frames for them to end and set
        // sherlock_clones.
        Assert.True(Host.StepUntil(() => Prefs.GetBool("sherlock_clones"), 400, 1f));
        Host.Step(20);
        // Twenty frames after the award the banner has played once, so it does not repeat while
        // the credits stay at their end.
        Assert.Single(Banner.Played);
        Assert.Equal("Sherlock Clones", World.Get<GUIText>("AchievementText").text);
        Press("custom5");                           // back to the settings
        Assert.NotNull(Shown("Audio"));

        World.Fresh();                              // opened at the end of the career: credits first, exit to the garage
        // Opening at level 3 shows the career_complete line, and exit leads to the garage.
        Load(level: 3);
        Assert.NotNull(Shown(Lang.Translate("career_complete")));
        Press("custom5");
        Assert.True(Host.StepUntil(() => Application.loadedLevelName == "garege_ascensore", 200));
    }

    [Fact]
    public void JukeboxWrapsRoundTheSongsAndTheLastOneAwardsGroupieOnce()
    {
        World.Fresh();
        Load();
        var audio = World.Get<AudioSource>("Settings");
        Assert.NotNull(Shown("a_song"));
        // custom26 moves to the next song and custom27 to the previous one. The Settings
        // AudioSource plays the chosen clip.
        Press("custom26");
        Assert.NotNull(Shown("b_song"));
        Assert.Equal("b_song", audio.clip.name);
        Assert.False(Prefs.GetBool("groupie"));
        // The second next reaches c_song, the last of three, and sets groupie. The third next
        // wraps back to a_song.
        Press("custom26");
        Assert.True(Prefs.GetBool("groupie"));
        Press("custom26");
        Assert.NotNull(Shown("a_song"));
        Press("custom27");
        Assert.NotNull(Shown("c_song"));
        // Going back from a_song wraps to c_song, the last song reached a second time, yet the
        // banner has played only once.
        Assert.Single(Banner.Played);

        Assert.True(audio.isPlaying);               // prev and next play: the button stops
        Press("custom25");                          // stop
        Assert.False(audio.isPlaying);
        // While stopped, the button is drawn with custom53, the play style.
        Assert.NotNull(Styled("custom53"));
        Press("custom53");                          // play
        Assert.True(audio.isPlaying);
        Assert.NotNull(Styled("custom25"));
    }

    [Fact]
    public void AchievementsListShowsEveryAchievementTranslatedScrollsByTouchAndClosesToSettings()
    {
        World.Fresh();
        var menu = Load();
        Press("custom1");                           // Italian
        Press("custom48");
        var list = World.Get<Achievements>("Settings");
        Assert.True(list.enabled); Assert.False(menu.enabled);
        // Every key from prefAchievements must appear in the list, translated into Italian.
        foreach (string key in World.Get<PrefController>("zGameControl").prefAchievements().Keys)
            Assert.NotNull(Shown(Lang.Translate(key)));
        float y = Shown("Obiettivi").rect.y;
        // A touch moving by (0, 120) scrolls the list, so the title's y drops by 120, checked to
        // one decimal place.
        Input.QueueTouches(new Touch(0, new Vector2(500, 300), TouchPhase.Moved, new Vector2(0, 120)));
        Host.Step();
        Assert.Equal(y - 120, Shown("Obiettivi").rect.y, 1);
        Press("custom34");
        Assert.False(list.enabled); Assert.True(menu.enabled);
        Assert.NotNull(Shown("Lingua"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void LockedAchievementsAreDimmedWithoutDescriptionAndOpeningRereadsThePrefs()
    {
        World.Fresh();
        Load();
        // On a fresh start nothing is unlocked, so each of the all entries shows ??? in place of
        // its description.
        int all = World.Get<PrefController>("zGameControl").prefAchievements().Count;
        Press("custom48");
        Assert.Equal(all, GUI.Controls.Count(c => c.text == "???"));
        // Locked names are dimmed below half alpha.
        Assert.True(Shown("Groupie").color.a < 0.5f);
        Press("custom34");

        // Unlocking groupie shows only after the list is opened again: one fewer ???, and its name
        // and description drawn at full alpha.
        World.Get<achievementsGUI>("AchievementBox").NewAchievement("groupie");
        Press("custom48");
        Assert.Equal(all - 1, GUI.Controls.Count(c => c.text == "???"));
        Assert.Equal(1f, Shown("Groupie").color.a);
        Assert.Equal(1f, Shown(Lang.Translate("groupie_desc")).color.a);
        Assert.True(GUI.Controls.Where(c => c.text == "???").All(c => c.color.a < 0.5f));
    }

    [Fact]
    public void NewAchievementSavesTheFlagAndSlidesTheTranslatedBannerInHoldsItAndSlidesItOut()
    {
        World.Fresh();
        Load();
        Press("custom1");                           // Italian
        var box = World.Get<achievementsGUI>("AchievementBox");
        var label = World.Get<GUITexture>("AchievementLabel");
        var text = World.Get<GUIText>("AchievementText");
        // hidden records the label's starting y. The banner must end back at or below it.
        float hidden = label.pixelInset.y;
        Assert.False(label.enabled || text.enabled);

        box.NewAchievement("sherlock_clones");
        Assert.True(label.enabled && text.enabled);
        Assert.Equal(Lang.Translate("sherlock_clones"), text.text);
        Assert.NotEqual("Sherlock Clones", text.text);
        Assert.Single(Banner.Played);

        // Up to 120 frames (4 s) for the label to reach y 0 or above.
        Assert.True(Host.StepUntil(() => label.pixelInset.y >= 0, 120));   // in, at 50 px/s
        Assert.True(text.pixelOffset.y > 0);
        Host.Step(45);                                                      // held for 2 s
        Assert.True(box.popUp && label.pixelInset.y >= 0);
        // popUp stays set while the banner is held, and popDown is then set for the slide out.
        Assert.True(Host.StepUntil(() => box.popDown, 30));
        Assert.True(Host.StepUntil(() => !label.enabled, 120));            // and out
        Assert.False(text.enabled);
        Assert.True(label.pixelInset.y <= hidden);

        Host.Reset();
        // The flag written by NewAchievement is still there after the restart.
        Assert.True(Prefs.GetBool("sherlock_clones"));

        Host.Scene("_Loader", () =>                  // the multiplayer loader: prefs on GameManager
        {
            // The game control object is named GameManager here, which is where achievementsGUI
            // finds the prefs in this scene.
            World.GameControl("GameManager");
            var loaderBox = World.Obj("AchievementBox", typeof(AudioSource), typeof(achievementsGUI));
            World.Child(loaderBox, "AchievementLabel", typeof(GUITexture));
            World.Child(loaderBox, "AchievementText", typeof(GUIText));
        });
        Host.LoadScene("_Loader");
        Host.Step();
        World.Get<achievementsGUI>("AchievementBox").NewAchievement("diy");
        Assert.True(World.Get<GUIText>("AchievementText").enabled);
        // diy is saved in this scene just as in the settings scene.
        Assert.True(Prefs.GetBool("diy"));
        Assert.Empty(Host.Errors);
    }
}
