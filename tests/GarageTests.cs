using System;
using System.Linq;
using UnityEngine;
using Xunit;
using G = GarageScene;

// Jobs 13, 14, 8 (garage half), 15, 16 and 32: the garage scene.
public class GarageTests
{
    static void Close() { World.Tap(G.Button(G.Skin.customStyles[34])); Host.Step(); }
    static string Box() { var b = GUI.Controls.LastOrDefault(c => c.kind == "Box" && c.style == G.Skin.customStyles[33]); return b == null ? null : b.text; }

    [Fact]
    public void SinglePlayerRaisesTheCameraAndTurnsTheGarageGuiOn()
    {
        G.Open();
        var lift = G.Lift;
        G.Tap3D(lift.asceCam, "bottone_1");
        Assert.Equal(2, SelezioneScript.selLivello);
        Assert.True(Host.StepUntil(() => G.Gui.acceso, 300));
        Host.Step();
        Assert.True(lift.mainCam.enabled && G.Center.enabled && G.Gui.enabled && !lift.enabled);
        Assert.True(G.Drawn("100") && G.Drawn("1/12"));
        Assert.Contains("GA: GA_Career", Host.Log);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ElevatorButtonsOpenTheStoreThePagesAndTheSettings()
    {
        G.Open();
        var cam = G.Lift.asceCam;
        var shop = World.Get<UM_BillingExample>("Unibill");
        G.Tap3D(cam, "bottone_2");
        Host.Step();
        Assert.True(shop.enabled);
        World.Tap(G.Button(shop.IAPSkin.customStyles[4]));
        Assert.False(shop.enabled);
        G.Tap3D(cam, "Jukebox");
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
        Assert.StartsWith("No internet", Box());     // no version from the server
        Close();
        Assert.Null(Box());
        pref.serverVersion = "1.2";
        G.Tap3D(lift.asceCam, "bottone_3");
        Assert.StartsWith("A new version", Box());
        Close();
        pref.serverVersion = "1.1";
        G.Tap3D(lift.asceCam, "bottone_3");
        Assert.True(lift.multiselect);
        Assert.Equal(1, SelezioneScript.selLivello);
        Assert.True(Host.StepUntil(() => G.Gui.acceso, 300));

        G.Open(loggedIn: false);
        lift = G.Lift;
        Assert.True(lift.GetComponent<LoginScript>().enabled);
        World.Tap("Skip");
        Assert.False(lift.GetComponent<LoginScript>().enabled);
        Host.Step(40);
        G.Tap3D(lift.asceCam, "bottone_3");
        Assert.Equal("You need to log in to play multiplayer.", Box());
        World.Tap("Login");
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
        Assert.Equal("2", World.Get<TextMesh>("NumeroNotiche").text);
        Assert.True(World.Get<MeshRenderer>("notifiche").enabled);
        Assert.Equal("New" + Environment.NewLine + "site", World.Get<TextMesh>("NotificheText").text);

        G.Tap3D(G.Lift.asceCam, "pulsante_email");
        Host.Step();
        Assert.False(World.Get<MeshRenderer>("notifiche").enabled);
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
        foreach (var answer in new[] { MNDialogResult.RATED, MNDialogResult.DECLINED, MNDialogResult.REMIND })
        {
            var pref = G.Open(prefs: p =>
            {
                p.SetString("ratedusreminder", DateTime.Now.AddDays(-3).ToString());
                MobileNativeRateUs.TestAnswer = answer;
            });
            Assert.Contains(Host.Log, l => l.StartsWith("RateUs:"));
            Assert.Equal(answer != MNDialogResult.REMIND, pref.GetBool("ratedus"));
            Assert.Contains("GA: GA_Social RateUs " + new[] { "success", "remind", "declined" }[(int)answer], Host.Log);
            if (answer == MNDialogResult.REMIND)
                Assert.True(DateTime.Now - Convert.ToDateTime(pref.GetString("ratedusreminder")) < TimeSpan.FromMinutes(1));
        }
        G.Open();                                         // reminder one day old: no dialog
        Assert.DoesNotContain(Host.Log, l => l.StartsWith("RateUs:"));
        G.Open(prefs: p => { p.SetString("ratedusreminder", DateTime.Now.AddDays(-3).ToString()); p.SetBool("ratedus", true); });
        Assert.DoesNotContain(Host.Log, l => l.StartsWith("RateUs:"));
    }
}
