/*
 * Runs the track selection screen through the garage scene helpers. Open lets the garage's first
 * load write the prefs, then rewrites cups, coins and the selected level before loading the tracks
 * screen. Tests act through 3D arrow taps and numbered button presses, then check the shown texts,
 * star materials, prefs and the last scene load request.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using G = GarageScene;

// Track selection (chooseLvl). Tracks: 0 free; 1 needs 3 stars or 2000 coins; 2 needs 6 stars or 4000.
public class TrackSelectionTests
{
    static PrefController Open(string cups, int money = 100, int level = 2)
    {
        World.Fresh();
        G.Register();
        SelezioneScript.selLivello = 0;
        Host.LoadScene(G.Name);                                 // the first run writes the prefs
        var p = World.Get<PrefController>("zGameControl");
        p.SetString("Coppe", cups);
        p.SetInt("my_money", money);
        // Set after the first load, so the tracks screen opens on this level.
        SelezioneScript.selLivello = level;
        Host.LoadScene(G.Tracks);
        Host.Step(2);
        return World.Get<PrefController>("zGameControl");
    }
    static Camera Cam { get { return World.Get<Camera>("Main Camera"); } }
    /// <summary>
    /// Reads the material name of a star, "gold" or "grey".
    /// </summary>
    static string Star(int i) { return World.Get<MeshRenderer>("Star_" + i).material.name; }

    [Fact]
    public void BrowseToATrackUnlockedByStarsAndPlayIt()
    {
        // The cups "300" make three stars, enough to open track 1.
        Open("300");
        G.Shows("1/3", "300", "3");
        Assert.Equal("gold", Star(3));
        G.Tap3D(Cam, "B_DX");
        Host.Step();
        G.Shows("2/3", "301", "201", "101");
        Assert.Equal("grey", Star(1));
        G.Press(4);                                               // play
        Host.Step(200);
        Assert.Equal("Track1", Host.LoadRequests.Last());
        Assert.Contains("GA: GA_PlayStart 1 car_0000 3", Host.Log);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void LockedTracksWrapAroundAndAreBoughtWithEnoughCoins()
    {
        // One star and 3000 coins: track 2 needs five more stars, or 1000 more coins than the
        // player has.
        var pref = Open("100", money: 3000);
        G.Tap3D(Cam, "B_SX");                                   // from the first to the last
        Host.Step();
        G.Shows("3/3", "4000", "You need 5 more stars to unlock this track, or buy it with coins!");
        G.Press(2);
        G.Shows("Not enough coins! You need 1000 more coins. Get more in the store!");
        G.Press(35);
        var shop = World.Get<UM_BillingExample>("Unibill");
        Assert.True(shop.enabled);
        World.Tap(G.Button(shop.IAPSkin.customStyles[4]));
        G.Tap3D(Cam, "B_DX");
        G.Tap3D(Cam, "B_DX");
        Host.Step();
        G.Shows("2/3", "2000");
        G.Press(2);                                               // buy track 1
        G.Shows("1000", "301");
        G.Press(4);
        Host.Step(200);
        // Tracks 0 and 1 are now marked open.
        Assert.Equal("110", pref.GetString("Piste_Sbloccate"));
        Assert.Equal(1000, pref.GetInt("my_money"));
        Assert.Equal(2000, pref.GetInt("monete_spese"));           // toward the spending achievements
        Assert.Equal("Track1", Host.LoadRequests.Last());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void BackCoinShopMultiplayerAndEveryCupMakesARocstar()
    {
        Open("000");
        G.Press(8);                                               // the coins: in-app shop
        Assert.True(World.Get<UM_BillingExample>("Unibill").enabled);
        World.Tap(G.Button(World.Get<UM_BillingExample>("Unibill").IAPSkin.customStyles[4]));
        G.Press(5);                                               // back
        Host.Step(200);
        Assert.Equal(G.Name, Host.LoadRequests.Last());

        // Cups with every digit non-zero set the rocstar flag when the screen opens.
        var pref = Open("123", level: 3);
        Assert.True(pref.GetBool("rocstar"));
        G.Tap3D(Cam, "B_DX");
        Host.Step();
        G.Press(14);                                              // play, multiplayer
        Host.Step(200);
        // Multiplayer play goes to the loader scene and records the chosen track in the prefs.
        Assert.Equal("_Loader", Host.LoadRequests.Last());
        Assert.Equal(1, pref.GetInt("track_selected"));
    }
}
