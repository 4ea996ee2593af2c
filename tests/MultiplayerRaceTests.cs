using System.Linq;
using UnityEngine;
using Xunit;

// A level-3 race, reached from the lobby, on one peer (host or joined); the other players' cars,
// RPCs and messages are delivered as their peers would send them.
public class MultiplayerRaceTests : System.IDisposable
{
    public void Dispose() { SelezioneScript.selLivello = 0; }   // as leaving multiplayer does; other tests read it

    static TextMesh Row(int i, string what) { return GameObject.Find("GUI Camera/SecondGUI/FinishBK/WindowLeft/" + i + "/" + what).GetComponent<TextMesh>(); }

    /// <summary>The lobby with the race's cars and track (wheel 2 and gun 1 chosen).</summary>
    static NetworkManager Lobby(string room = "NetworkRoom")
    {
        World.Fresh();
        NetworkScene.Resources();
        RaceScene.Level3(1);
        ((GameObject)Resources.Load("Tracks/Track_0000")).GetComponent<Track_Load>().bkgTex = NetworkScene.Tex("0");
        NetworkScene.Lobby(room);
        Host.Scene("prefs", () => World.GameControl());
        Host.LoadScene("prefs");
        var pref = World.Get<PrefController>("zGameControl");
        pref.Blanker();
        pref.SetInt("my_money", 500);
        pref.SetString("user_name", "mario");
        pref.SetString("car_0000_Wheels", "122");
        pref.SetString("car_0000_Bullets", "12");
        SelezioneScript.selLivello = 3;
        Host.LoadScene(room);
        Host.Step(2);
        return World.Get<NetworkManager>("GameManager");
    }

    static void Tap(string label) { World.Tap(GUI.Controls.Skip(GUI.Controls.FindIndex(c => c.text == label)).First(c => c.kind == "Button")); }

    /// <summary>Quick play in the lobby: joined, my place given by the host, my car spawned.</summary>
    static NetworkManager Joined(string room)
    {
        var nm = Lobby(room);
        MasterServer.AddHost(new HostData { gameType = "FaccineP", gameName = "luigi", comment = "luigi-l@x%race%0%1%bot%bot%bot%bot" });
        Host.Step(40);
        Tap("Play");                                          // quick play
        Host.Step();
        Assert.True(Network.isClient);
        nm.networkView.Deliver("SendNumJoined", 1, 1);        // the host's answer: my place
        return nm;
    }

    static gameController Loaded()
    {
        Assert.True(Host.StepUntil(() => Application.loadedLevelName == "0000_race", 400));
        Host.Step();
        return World.Get<gameController>("zGameControl");
    }

    /// <summary>A room created in the lobby, two players joined and the race started.</summary>
    static gameController Race()
    {
        Lobby();
        Tap("Create");
        Host.Step();
        Network.AddPeer(); Network.AddPeer();
        Host.Step();
        World.Tap(GUI.Controls.Single(c => c.kind == "Button" && c.rect.x == Screen.width * 0.9f));   // start
        return Loaded();
    }

    /// <summary>Another player's car as its peer's Network.Instantiate and buffered RPCs bring it.</summary>
    static GameObject Other(int car, string name)
    {
        var go = (GameObject)Network.InstantiateAs(Network.connections[car - 1], Resources.Load("RacingCars/car_" + World.Id(car)), new Vector3(3 * car, 0, -8), Quaternion.identity, 0);
        go.networkView.Deliver("SetUsername", name);
        go.networkView.Deliver("NetGetWheels", 1);
        go.networkView.Deliver("NetGetBullets", 0);
        return go;
    }

    [Fact]
    public void NetworkRaceSpawnsSyncsFiresExplodesAndTheFirstFinisherEndsItForTheOthers()
    {
        var gc = Race();
        var nm = World.Get<NetworkManager>("GameManager");
        Assert.Equal(3, gc.lvlScelto);
        var mine = gc.currDriveScript;
        Assert.Equal("car_0000", mine.name);
        Assert.True(mine.mine);
        Assert.Equal(new object[] { 2 }, Network.SentArgs[Network.Sent.LastIndexOf("NetGetWheels AllBuffered")]);
        Assert.Equal(new object[] { 1 }, Network.SentArgs[Network.Sent.LastIndexOf("NetGetBullets AllBuffered")]);

        var luigi = Other(1, "luigi");
        var peach = Other(2, "peach");
        Assert.Equal("luigi", luigi.GetComponent<AIkagnDrive>().nomeCar);
        Assert.Contains(luigi.GetComponent<AIkagnDrive>(), gc.positions);
        Assert.Same(mine.transform, Camera.main.GetComponent<cameraScript>().carPosition);    // the camera stays on my car

        Host.Step(30);                                        // the others are still loading
        Assert.False(nm.play);
        nm.networkView.Deliver("PlayerGameLoaded");
        nm.networkView.Deliver("PlayerGameLoaded");
        Host.Step(4);
        Assert.Contains("ReadyToPlay AllBuffered", Network.Sent);
        Assert.True(nm.play);
        Assert.True(Host.StepUntil(() => gc.start, 300));

        mine.rigidbody.constraints = RigidbodyConstraints.FreezeAll;   // luigi's car right ahead of mine
        mine.transform.position = new Vector3(10, 0, 12); luigi.transform.position = new Vector3(10, 0, 20);
        var hp = luigi.GetComponent<health>();
        RaceScene.Fire(true);                                 // fire: sent to every peer, shot here, until luigi's car is out of health
        Assert.True(Host.StepUntil(() => hp.currentHp <= 0, 90));
        RaceScene.Fire(false);
        Assert.Contains("NetFire All", Network.Sent);
        Assert.DoesNotContain("NetExplode AllBuffered", Network.Sent);   // luigi's car is his: his peer explodes it
        luigi.networkView.Deliver("NetExplode");
        Assert.False(luigi.transform.Find("CarModel").gameObject.activeSelf);
        Assert.Equal(1, gc.uccisioni);
        peach.networkView.Deliver("NetFire");                 // peach fires on her peer
        Assert.Single(peach.transform.Find("Weapons").audio.Played);

        luigi.networkView.Deliver("NetSetPosition", "luigi", "0:40:0", "1", 40f, true);   // luigi finishes first
        Assert.True(nm.startFinishTimer);
        Host.Step(590);
        Assert.False(mine.finished);
        Host.Step(10);                                        // 20 seconds later the race ends for the others
        Assert.Contains("EndRace AllBuffered", Network.Sent);
        Assert.True(mine.finished);
        Assert.Equal("luigi", Row(1, "name").text);
        Assert.Equal("mario", Row(2, "name").text);
        Assert.Equal("--:--:---0", Row(2, "time").text);
        Assert.Equal(Color.yellow, Row(2, "name").color);
        Assert.Equal("+50", GameObject.Find("GUI Camera/SecondGUI/FinishBK/MoneyGain/GainText").GetComponent<TextMesh>().text);
        Host.Step(60);
        Assert.NotNull(GameObject.Find("GUI Camera/SecondGUI/FinishBK/WindowRight/Back"));   // no countdown left: back
        Assert.Null(GameObject.Find("GUI Camera/SecondGUI/FinishBK/WindowRight/Countdown"));
        Assert.Equal(450, gc.prefScript.GetInt("my_money"));  // 500, less the room, plus the second prize of three
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AJoinedPlayerWaitsForTheHostWinsAndSeesTheCountdownBeforeGoingBack()
    {
        var nm = Joined("NetworkRoom");
        nm.networkView.Deliver("UpdateArrayVincita", 1);      // the prizes, then the race
        nm.networkView.Deliver("LoadLevel", "0000_race", 0);
        var gc = Loaded();
        var mine = gc.currDriveScript;
        Assert.Equal(new Vector3(3, 0, -8), mine.transform.position);   // the second place on the grid
        Assert.Contains("PlayerGameLoaded Server", Network.Sent);
        Other(1, "luigi");
        Host.Step(150);
        Assert.False(gc.start);                               // no start before the host says so
        nm.networkView.Deliver("ReadyToPlay");
        Assert.True(Host.StepUntil(() => gc.start, 300));

        foreach (var w in new[] { 4, 1, 2, 3, 4 }) { mine.transform.position = RaceScene.Way[w - 1]; Host.Step(2); }
        Assert.True(mine.finished);                           // one lap: first, and the others' countdown starts
        Assert.True(nm.startFinishTimer);
        Assert.Equal("mario", Row(1, "name").text);
        Assert.Equal("+250", GameObject.Find("GUI Camera/SecondGUI/FinishBK/MoneyGain/GainText").GetComponent<TextMesh>().text);
        var right = "GUI Camera/SecondGUI/FinishBK/WindowRight/";
        Assert.Equal("20", GameObject.Find(right + "Countdown").guiText.text);
        Assert.Null(GameObject.Find(right + "Back"));
        Host.Step(600);
        Assert.Contains("EndRace AllBuffered", Network.Sent);
        Assert.Equal(1, Network.Sent.Count(x => x == "NetSetPosition AllBuffered"));   // not ended twice
        Assert.Equal(700, gc.prefScript.GetInt("my_money"));  // 500, less joining, plus the first prize of two
        Assert.Equal(1, gc.prefScript.GetInt("vittorie_multiplayer"));
        Assert.True(gc.prefScript.GetBool("gangsta_party"));
        Assert.Empty(Host.Errors);
        RaceScene.Click("Back");                              // back to the lobby (a scene not built here)
        Host.Step(3);
        Assert.Equal("_Loader", Host.LoadRequests.Last());
        Assert.False(Network.isClient);
    }

    [Fact]
    public void MyCarStandsInTheLobbyTheGarageLoadsWithItsGun()
    {
        Joined("_Loader");
        Host.Step();
        Assert.NotNull(Object.FindObjectOfType<CarControl>().GetComponentInChildren<bulletInfo>());
        Assert.Empty(Host.Errors);
    }
}
