/*
 * Runs the garage scene end to end through GarageScene. Each test calls Open to rebuild the world
 * with chosen money and prefs, taps elevator buttons with Tap3D or skin buttons with Press, and
 * advances frames with Host.Step. It then checks drawn texts, prefs, Host.Log and Host.Errors.
 * Skin buttons are picked by their index in Skin.customStyles, so the numbers here follow the
 * order of the GUI scripts' styles. Several tests call Open more than once, and each call starts
 * over, so objects such as G.Lift are read again after it. Prices follow Register: car n costs
 * 1000 * n, wheels cost 0, 200 and 500, and bullets cost 0, 300 and 800.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using G = GarageScene;

// The garage scene.
public class GarageTests
{
    /// <summary>
    /// Style 34 is the alert's close button, and one more frame lets the box go.
    /// </summary>
    static void Close() { World.Tap(G.Button(G.Skin.customStyles[34])); Host.Step(); }
    /// <summary>
    /// Returns the text of the last Box drawn with style 33, or null when no such box was drawn.
    /// </summary>
    static string Box() { var b = GUI.Controls.LastOrDefault(c => c.kind == "Box" && c.style == G.Skin.customStyles[33]); return b == null ? null : b.text; }

    [Fact]
    public void SinglePlayerRaisesTheCameraAndTurnsTheGarageGuiOn()
    {
        G.Open();
        var lift = G.Lift;
        // bottone_1 sets selLivello to 2 at once, but the GUI turns on only frames later, hence
        // the wait of up to 300 frames.
        G.Tap3D(lift.asceCam, "bottone_1");
        Assert.Equal(2, SelezioneScript.selLivello);
        Assert.True(Host.StepUntil(() => G.Gui.acceso, 300));
        Host.Step();
        Assert.True(lift.mainCam.enabled && G.Center.enabled && G.Gui.enabled && !lift.enabled);
        // 100 is Open's default money, and 1/12 is the first of the 12 registered cars.
        G.Shows("100", "1/12");
        Assert.Contains("GA: GA_Career", Host.Log);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ElevatorButtonsOpenTheStoreThePagesAndTheSettings()
    {
        G.Open();
        var cam = G.Lift.asceCam;
        var shop = World.Get<UM_BillingExample>("Unibill");
        // bottone_2 enables the shop, and the shop's own style 4 disables it.
        G.Tap3D(cam, "bottone_2");
        Host.Step();
        Assert.True(shop.enabled);
        World.Tap(G.Button(shop.IAPSkin.customStyles[4]));
        Assert.False(shop.enabled);
        G.Tap3D(cam, "Jukebox");
        // After 200 frames the settings load has been requested, with selLivello left at 0.
        Host.Step(200);
        Assert.Equal("settings", Host.LoadRequests.Last());
        Assert.Equal(0, SelezioneScript.selLivello);

        G.Open();
        G.Tap3D(G.Lift.asceCam, "facebookOlo");
        Assert.Contains("Facebook: open page", Host.Log);
        G.Open();
        G.Tap3D(G.Lift.asceCam, "shopOlo");
        Assert.True(World.Get<UniWebView>("WebViewWWW/view").IsShowing);
        G.Open();
        G.Tap3D(G.Lift.asceCam, "MoreGames");
        Assert.True(World.Get<UniWebView>("WebViewMoreGames/view").IsShowing);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void MultiplayerChecksTheVersionAndTheLogin()
    {
        var pref = G.Open();
        var lift = G.Lift;
        G.Tap3D(lift.asceCam, "bottone_3");
        // serverVersion is not set yet, so the first try ends in the no-internet alert.
        Assert.StartsWith("No internet", Box());     // no version from the server
        Close();
        Assert.Null(Box());
        // With 1.2 the update alert shows, and with 1.1 the button goes through, so 1.2 counts as
        // newer and 1.1 as current.
        pref.serverVersion = "1.2";
        G.Tap3D(lift.asceCam, "bottone_3");
        Assert.StartsWith("A new version", Box());
        Close();
        pref.serverVersion = "1.1";
        G.Tap3D(lift.asceCam, "bottone_3");
        Assert.True(lift.multiselect);
        // Multiplayer sets selLivello to 1.
        Assert.Equal(1, SelezioneScript.selLivello);
        Assert.True(Host.StepUntil(() => G.Gui.acceso, 300));

        // A run without a login opens the login at start. Skip closes it, and 40 frames pass
        // before the next tap.
        G.Open(loggedIn: false);
        lift = G.Lift;
        Assert.True(lift.GetComponent<LoginScript>().enabled);
        World.Tap("Skip");
        Assert.False(lift.GetComponent<LoginScript>().enabled);
        Host.Step(40);
        G.Tap3D(lift.asceCam, "bottone_3");
        Assert.Equal("You need to log in to play multiplayer.", Box());
        World.Tap("Login");
        // The alert's Login button enables the login again, with firstSet true.
        Assert.True(lift.GetComponent<LoginScript>().enabled && lift.firstSet);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void NotificationsShowTheirCountTitleAndOpenTheirLink()
    {
        var pref = G.Open();
        // the server's news as PrefController.LocalNotes hands them over
        pref.numLocNot = 2;
        pref.lastNotificationText = new string[2];
        pref.notText = new[] { "Race on Sunday", "Our new site" };
        pref.notType = new[] { "0", "2" };
        pref.notValue = new[] { "0", "http://127.0.0.1/news" };
        pref.LocalNotificationsText("Race", "Race on Sunday", "0", "0");
        pref.LocalNotificationsText("New@site", "Our new site", "2", "http://127.0.0.1/news");
        Host.Step();
        // The badge shows 2 after one LocalNotificationsText call per note, matching numLocNot.
        Assert.Equal("2", World.Get<TextMesh>("NumeroNotiche").text);
        Assert.True(World.Get<MeshRenderer>("notifiche").enabled);
        // The last note's title is the one shown, with its @ turned into a line break: New@site
        // becomes New and site on two lines.
        Assert.Equal("New" + Environment.NewLine + "site", World.Get<TextMesh>("NotificheText").text);

        // Tapping pulsante_email hides the red badge and lists the notes.
        G.Tap3D(G.Lift.asceCam, "pulsante_email");
        Host.Step();
        Assert.False(World.Get<MeshRenderer>("notifiche").enabled);
        // The type 0 note opens nothing, while the type 2 note opens its value.
        World.Tap("Race on Sunday");
        Assert.Empty(Application.OpenedURLs);
        World.Tap("Our new site");
        Assert.Equal(new[] { "http://127.0.0.1/news" }, Application.OpenedURLs);
        Close();
        Assert.False(G.Drawn("Our new site"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void RateUsShowsTwoDaysAfterTheReminderAndKeepsTheAnswer()
    {
        // Each answer gets its own fresh Open.
        foreach (var answer in new[] { MNDialogResult.RATED, MNDialogResult.DECLINED, MNDialogResult.REMIND })
        {
            var pref = G.Open(prefs: p =>
            {
                // A reminder three days old lets the dialog show at start, and TestAnswer fixes
                // what the dialog answers.
                p.SetString("ratedusreminder", DateTime.Now.AddDays(-3).ToString());
                MobileNativeRateUs.TestAnswer = answer;
            });
            Assert.Contains(Host.Log, l => l.StartsWith("RateUs:"));
            // Rated and declined both store ratedus as true; remind leaves it false.
            Assert.Equal(answer != MNDialogResult.REMIND, pref.GetBool("ratedus"));
            // The array is indexed by the answer's integer value, so its order follows the enum's
            // order.
            Assert.Contains("GA: GA_Social RateUs " + new[] { "success", "remind", "declined" }[(int)answer], Host.Log);
            if (answer == MNDialogResult.REMIND)
                Assert.True(DateTime.Now - Convert.ToDateTime(pref.GetString("ratedusreminder")) < TimeSpan.FromMinutes(1));
        }
        G.Open();                                         // reminder one day old: no dialog
        Assert.DoesNotContain(Host.Log, l => l.StartsWith("RateUs:"));
        // With ratedus true, an old reminder shows no dialog.
        G.Open(prefs: p => { p.SetString("ratedusreminder", DateTime.Now.AddDays(-3).ToString()); p.SetBool("ratedus", true); });
        Assert.DoesNotContain(Host.Log, l => l.StartsWith("RateUs:"));
    }

    /// <summary>
    /// Each key-up gets its own frame, so repeated presses are seen one by one.
    /// </summary>
    static void Key(string k, int times = 1) { for (int i = 0; i < times; i++) { Input.QueueKeyUp(k); Host.Step(); } }
    static Vector3 Place(string garage) { return GameObject.Find("GarageController/" + garage + "/CarsPlace").transform.position; }
    static string Tv(int garage) { return World.Get<MeshRenderer>("garage_" + garage + "/braccio_e_tv/telev").material.mainTexture.name; }
    /// <summary>
    /// Rides as single player from the elevator, then steps one more frame so the GUI has drawn.
    /// </summary>
    static void Ride() { G.Tap3D(G.Lift.asceCam, "bottone_1"); Assert.True(Host.StepUntil(() => G.Gui.acceso, 300)); Host.Step(); }

    [Fact]
    public void SalesFromTheServerLowerCarWheelAndBulletPrices()
    {
        var pref = G.Open(money: 5000);
        pref.LocalNotifications("1_0_1,2_30_");             // 30% off cars 1 and 2, as the server sends it
        Ride();
        // One right from car 0 reaches car 1: 1000 less 30% is 700.
        Key("right");
        G.Shows("700", "SALE\n30%\nOFF");
        // Two more rights reach car 3 at 3000, with no sale label.
        Key("right", 2);
        G.Shows("3000"); Assert.False(G.Drawn("SALE\n30%\nOFF"));

        pref = G.Open(money: 5000);
        pref.LocalNotifications("1_3_A_20_");               // 20% off every wheel and bullet
        Ride();
        Key("right");
        // Car 1 is back at its full 1000 under the wheel and bullet sale.
        G.Shows("1000"); Assert.False(G.Drawn("SALE\n20%\nOFF"));
        Key("left");
        G.Press(3);                          // to the wheel shop
        Host.Step(30);
        G.Press(1);
        // Wheel 1's 200 less 20% is 160.
        G.Shows("Wheel1", "160", "SALE\n20%\nOFF");
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void CarsBrowseRoundTheGaragesAndBuyWithEnoughCoins()
    {
        var pref = G.Open(money: 1500, selLivello: 2);
        G.Shows("1/12");
        // Left from the first car wraps round to the last.
        Key("left");                                        // from the first car to the last, in garage 9
        G.Shows("12/12", "11000");
        // Car 11, the twelfth car, stands in garage 9.
        Assert.Equal(Place("garage_9"), GameObject.Find("car_0011").transform.position);
        // A touch that begins at x 600 and moves 200 pixels left is a swipe, and the frame after
        // it shows the next car, wrapping round to 1/12.
        Input.QueueTouches(new Touch(0, new Vector2(600, 300), TouchPhase.Began)); Host.Step();
        Input.QueueTouches(new Touch(0, new Vector2(400, 300), TouchPhase.Moved, new Vector2(-200, 0))); Host.Step();
        Host.Step();                                        // swiped left: the next car
        G.Shows("1/12");
        // Ten rights from car 0 reach car 10, which stands in garage 0 again.
        Key("right", 10);                                   // round the ten garages
        G.Shows("11/12");
        Assert.Equal(Place("garage_0"), GameObject.Find("car_0010").transform.position);
        // Nine lefts from car 10 reach car 1 at 1000.
        Key("left", 9);
        G.Shows("2/12", "1000");
        // 1500 less 1000 leaves 500. A first bought car sets clone_addict only.
        G.Press(2);                          // buy car 1
        G.Shows("500");
        Assert.True(pref.GetBool("clone_addict") && !pref.GetBool("serial_clone_addict"));
        Assert.Contains("GA: GA_Shop Cars 1 1000", Host.Log);
        Host.Step(60);
        // After 60 frames car 1 is still shown, and the style 3 button is drawn for it.
        Assert.True(G.Drawn("2/12") && G.Button(G.Skin.customStyles[3]) != null);

        Key("right"); Host.Step(60);
        // The TV of garage 2 shows car 2's stat texture after 60 frames, and style 16 turns it to
        // the logo.
        Assert.Equal("stat2", Tv(2));                       // the TV turns to the shown car's stats after 3 s
        G.Press(16);
        Assert.Equal("logo2", Tv(2));
        Key("left");
        var r = G.Gui.textureButton[2].pixelInset;          // the easter egg
        // 21 taps on the third GUITexture button set bazinga and lower car 1's pilots to y -150.
        for (int i = 0; i < 21; i++) { GUI.QueueTap(r.center.x, r.center.y); Host.Step(); }
        Assert.True(pref.GetBool("bazinga"));
        Assert.Equal(-150, GameObject.Find("car_0001/Pilots").transform.position.y);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TooFewCoinsShowTheAlertAndTheLastCarMakesASerialCloneAddict()
    {
        var pref = G.Open(selLivello: 2);
        Key("right");
        G.Press(2);
        // Open's default 100 coins against car 1's 1000 leaves 900 missing.
        Assert.Contains("You need 900 more coins", Box());
        // The alert's style 35 opens the shop and turns the garage GUI off.
        G.Press(35);
        Assert.True(World.Get<UM_BillingExample>("Unibill").enabled && !G.Gui.acceso);

        // PG_Sbloccati holds one character per car, as the next test shows after buying car 1.
        // Here every car but car 1 is owned, so buying it with exactly 1000 completes the set.
        pref = G.Open(money: 1000, selLivello: 2, prefs: p => p.SetString("PG_Sbloccati", "101111111111"));
        Key("right");
        G.Press(2);
        Assert.True(pref.GetBool("clone_addict") && pref.GetBool("serial_clone_addict"));
    }

    [Fact]
    public void WheelAndBulletShopsBuyEquipAndPlay()
    {
        var pref = G.Open(money: 1000, selLivello: 2);
        var gui = G.Gui;
        G.Press(3);                                           // to the wheel shop
        Host.Step(30);
        G.Shows("Wheel0", "Speed", "Grip");
        Assert.Equal(4, GUI.Controls.Count(c => c.image == gui.taccaPiena));   // speed 2, acceleration 3, grip 4
        Assert.Equal(1, GUI.Controls.Count(c => c.image == gui.taccaMezza));
        G.Press(1);
        G.Shows("Wheel1", "200");
        G.Press(2);                                           // buy: equipped
        // 1000 less 200 is 800.
        G.Shows("800");
        G.Press(3);                                           // play: to the bullet shop
        Host.Step(30);
        // Going on to the bullets saves the wheel choice for car 0.
        Assert.Equal("120", pref.GetString("car_0000_Wheels"));
        G.Press(1);
        G.Shows("Bullet1", "300");
        G.Press(2);
        G.Press(4);                                           // play
        Host.Step(200);
        Assert.Equal("120", pref.GetString("car_0000_Bullets"));
        // 1000 less 200 and 300 leaves 500.
        Assert.Equal(500, pref.GetInt("my_money"));
        Assert.Equal("chooseTrack", Host.LoadRequests.Last());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ACarAndAWheelSavedAsBoughtAreSavedAsPaidFor()
    {
        var pref = G.Open(money: 1500, selLivello: 2);
        Key("right");
        G.Press(2);                                           // buy car 1 for 1000
        Host.Step(60);
        // PG_Sbloccati is written when the wheel shop opens, with cars 0 and 1 marked.
        G.Press(3);                                           // its wheel shop: the car is saved as bought
        Host.Step(30);
        Assert.Equal("110000000000", pref.GetString("PG_Sbloccati"));
        Assert.Equal(500, pref.GetInt("my_money"));
        G.Press(1);
        G.Press(2);                                           // buy wheel 1 for 200
        // Style 5 leaves the wheel shop and keeps the bought wheel.
        G.Press(5);                                           // back: the wheel is kept
        Host.Step(30);
        Assert.Equal("120", pref.GetString("car_0001_Wheels"));
        Assert.Equal(300, pref.GetInt("my_money"));
        // monete_spese sums both buys: 1000 + 200.
        Assert.Equal(1200, pref.GetInt("monete_spese"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void OwnedEquipmentIsEquippedFreeTooFewCoinsAlertAndMultiplayerGoesToTheLoader()
    {
        // The preset car_0000_Wheels value lets wheel 1 be equipped for nothing, and selLivello 3
        // takes play to the multiplayer loader.
        var pref = G.Open(money: 250, selLivello: 3, prefs: p => p.SetString("car_0000_Wheels", "210"));
        G.Press(3);
        Host.Step(30);
        G.Press(1);
        G.Press(14);                                          // wheel 1 is owned: equip it for nothing
        G.Shows("250");
        G.Press(1);
        G.Press(2);                                           // wheel 2 costs 500
        // Wheel 2's 500 less the 250 coins is 250 missing.
        Assert.Contains("You need 250 more coins", Box());
        G.Press(35);                                          // the alert's close lies under the TV button: via the shop
        var shop = World.Get<UM_BillingExample>("Unibill");
        World.Tap(G.Button(shop.IAPSkin.customStyles[4]));
        G.Press(0);
        G.Press(3);                                           // play: wheels saved, on to the bullets
        Host.Step(30);
        Assert.Equal("120", pref.GetString("car_0000_Wheels"));
        NetworkScene.Resources();                             // the lobby's car and track, then play: to _Loader
        NetworkScene.Lobby("_Loader");
        G.Press(4);
        Host.Step(200);
        // With selLivello 3, play loads _Loader instead of chooseTrack, and selLivello keeps its
        // value.
        Assert.Equal("_Loader", Application.loadedLevelName);
        Assert.Equal(3, SelezioneScript.selLivello);
        G.Shows("250", "Play", "Create");                     // the lobby, drawn by _Loader's GameManager
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TheChosenCarIsKeptAndTheSelectionLevelStored()
    {
        G.Open(selLivello: 2);
        // A root object with AutoSceltaScript is added after Open, so it sees the car that is
        // shown.
        var auto = G.N(null, "AutoScelta").AddComponent<AutoSceltaScript>();
        Key("right", 2);
        auto.SalveCarLoad(true);
        Host.Step();
        // Two rights from car 0 make car 2 the chosen one.
        Assert.Equal(2, auto.carSel);
        Assert.Equal(Host.Levels[1], Host.LoadRequests.Last());
        // The script's object still exists after the level load.
        Assert.True(auto != null && Application.loadedLevelName == Host.Levels[1]);
        G.N(null, "elvis").AddComponent<elvisDestroy>();
        Host.Step();
        Assert.Equal(2, PreviewLabs.PlayerPrefs.GetInt("prova"));
    }
}
