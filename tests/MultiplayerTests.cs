/*
 * Drives the multiplayer lobby through NetworkScene.Enter, which builds a fresh world, seeds the
 * prefs and loads NetworkRoom. Each test then steps frames, taps controls recorded from the last
 * frame, and asserts on prefs, texts, network state and the calls logged in Network.Sent. The
 * lobby costs NetworkScene sets (a bar 30, play or join 50, create 100) make every coin total a
 * plain subtraction. Rooms added with Room2 only appear after the host list refreshes, so taps on
 * them come after 40 frames. Two tests build their own small scenes: the plain networkServer lobby
 * and carNetwork position sync.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The multiplayer lobby, the level-3 race, the minimal lobby, car position sync.
public class MultiplayerTests
{
    /// <summary>
    /// The comment a registered room advertises; the quick-play test shows the joiner sending it
    /// back with one bot field replaced by 1.
    /// </summary>
    const string Room = "luigi-l@x%Lago%0%0%bot%bot%bot%bot";

    /// <summary>
    /// Reads through the PrefController on the lobby's GameManager, while Enter writes the starting
    /// values through zGameControl's; the assertions rely on both seeing the same stored values.
    /// </summary>
    static PrefController Pref { get { return World.Get<PrefController>("GameManager"); } }

    /// <summary>The bars drawn last frame, as the prefs string writes them.</summary>
    static string Bars() { return string.Concat(GUI.Controls.Where(c => c.image != null && c.image.name.StartsWith("bar")).Select(c => c.image.name.Substring(3))); }

    /// <summary>The button drawn right after the label with this text (the lobby's Play and Create).</summary>
    static GUIControl After(string label)
    {
        // If no label has this text, FindIndex gives -1 and Skip(-1) skips nothing, so the first
        // button on screen would be returned instead.
        int i = GUI.Controls.FindIndex(c => c.text == label);
        // Controls are kept in draw order, so the first button after the label is the one drawn
        // beside it.
        return GUI.Controls.Skip(i).First(c => c.kind == "Button");
    }

    /// <summary>
    /// Registers a room under FaccineP, the game type the lobby lists; players sets
    /// connectedPlayers, which decides fullness and the prizes shown.
    /// </summary>
    static void Room2(int players = 2, string comment = Room)
    {
        MasterServer.AddHost(new HostData { gameType = "FaccineP", gameName = "luigi", comment = comment, connectedPlayers = players });
    }

    [Fact]
    public void LobbyBuysBarsListsRoomsWithPrizesJoinsAndGivesTheMoneyBack()
    {
        // With no bars given, Blanker's default bars stay: three full slots out of ten.
        NetworkScene.Enter(money: 500);
        // Steps until an error is logged or 40 frames pass; no account server answers, and that
        // must not produce an error.
        AccountScenes.Until(() => Host.Errors.Count > 0, 40);   // the account status asked on entering: no server answers
        Assert.Empty(Host.Errors);
        // Each digit is the Tacche texture drawn for a slot, read back from the names bar0 to
        // bar2, so 2220000000 is three slots on bar2 and seven on bar0.
        Assert.Equal("2220000000", Bars());
        Assert.Contains("500", World.Texts());

        // The 30 button fills the next slot: 2220000000 becomes 2222000000, and 500 coins become
        // 470.
        World.Tap("30");                                    // buy a bar
        Host.Step();
        Assert.Equal("2222000000", Bars());
        Assert.Equal("2222000000", Pref.GetString("multiplayer_bars"));
        Assert.Equal(470, Pref.GetInt("my_money"));

        // Five players make this room full: its prizes are still listed, but it gets no join
        // button.
        Room2(players: 5, comment: "full%Lago%0%0%1%1%1%1");
        Room2(players: 2);                                  // another player's room, two inside
        Host.Step(40);                                      // the host list refreshes every second
        var labels = GUI.Controls.Where(c => c.kind == "Label").Select(c => c.text).ToList();
        int k = labels.IndexOf("luigi-l@x");
        // The three labels before a room's name are its prizes, and the track follows the name;
        // luigi's room with two players shows 250, 50, 0.
        Assert.Equal(new[] { "250", "50", "0", "luigi-l@x", "Lago" }, labels.GetRange(k - 3, 5));
        Assert.Equal(new[] { "250", "0", "0", "full" }, labels.GetRange(labels.IndexOf("full") - 3, 4));
        // Join buttons carry the join cost, 50, and sit left of x 700; exactly one means only
        // luigi's room can be joined.
        Assert.Single(GUI.Controls, c => c.kind == "Button" && c.text == "50" && c.rect.x < 700);   // no join for the full room

        // Quick play takes costToPlay from the coins: 470 − 50 = 420.
        World.Tap(After("Play"));                           // quick play: the first room with a free place
        Host.Step();
        Assert.True(Network.isClient);
        Assert.Equal(420, Pref.GetInt("my_money"));
        int sent = Network.Sent.IndexOf("SendCommentToServer Server");
        // The joiner sends the room comment back to the host with its own place filled: the second
        // bot becomes 1.
        Assert.Equal("luigi-l@x%Lago%0%0%bot%1%bot%bot", Network.SentArgs[sent][0]);

        // Back is now the only button; leaving before the race refunds the 50, giving 470, and
        // _Loader is loaded afterwards.
        World.Tap(GUI.Controls.Single(c => c.kind == "Button"));    // back, before the race
        Assert.Equal(470, Pref.GetInt("my_money"));
        Host.Step(200);
        Assert.Equal("_Loader", Application.loadedLevelName);
    }

    [Fact]
    public void MinimalLobbyStartsAServerListsHostsAndSpawnsThePlayer()
    {
        // A scene holding only networkServer, its player prefab and a spawn point at (1, 2, 3).
        World.Fresh();
        var prefab = Host.Prefab("player");
        Host.Scene("lobby", () =>
        {
            var ns = World.Obj("Lobby", typeof(networkServer)).GetComponent<networkServer>();
            ns.playerPrefab = prefab;
            ns.spawnObject = World.Obj("Spawn").transform;
            ns.spawnObject.position = new Vector3(1, 2, 3);
        });
        Host.LoadScene("lobby");
        Host.Step();
        // Only BeldeDor_Crazy_Racing hosts are listed, so Room C gets no button.
        MasterServer.AddHost(new HostData { gameType = "BeldeDor_Crazy_Racing", gameName = "Room A" });
        MasterServer.AddHost(new HostData { gameType = "BeldeDor_Crazy_Racing", gameName = "Room B" });
        MasterServer.AddHost(new HostData { gameType = "other game", gameName = "Room C" });
        World.Tap("Refresh HostList");
        Host.Step();
        Assert.Equal(new[] { "Start Server", "Refresh HostList", "Room A", "Room B" }, World.Texts());

        // Joining hides every lobby control and spawns the prefab at the spawn point.
        World.Tap("Room B");                                // join: connected, the player spawned
        Host.Step();
        Assert.True(Network.isClient);
        Assert.Equal(new Vector3(1, 2, 3), GameObject.Find("player(Clone)").transform.position);
        Assert.Empty(World.Texts());

        // The player spawned by the join stays after the disconnect, so after Start Server there
        // are two clones.
        Network.Disconnect();
        Host.Step();
        World.Tap("Start Server");                          // host: registered, the player spawned
        Host.Step();
        Assert.True(Network.isServer);
        Assert.Equal(2, Object.FindObjectsOfType<Transform>().Count(t => t.name == "player(Clone)"));
        // The new server registers as BeldeDor Test under the same game type and logs the message
        // checked below.
        MasterServer.RequestHostList("BeldeDor_Crazy_Racing");
        Assert.Contains(MasterServer.PollHostList(), h => h.gameName == "BeldeDor Test");
        Assert.Contains("Registrated Server!", Host.Log);
    }

    [Fact]
    public void CarSendsItsPositionAndRotationEachFrameAndTheReceiverCopiesThem()
    {
        World.Fresh();
        Host.Scene("race", () =>
        {
            // Each car's NetworkView observes its own transform, and carNetwork holds that view,
            // so both cars send every frame.
            foreach (var name in new[] { "Mine", "Theirs" })
            {
                var car = World.Obj(name, typeof(NetworkView), typeof(carNetwork));
                car.networkView.observed = car.transform;
                car.GetComponent<carNetwork>().carNetTrasform = car.networkView;
            }
        });
        Host.LoadScene("race");
        var mine = GameObject.Find("Mine").transform;
        mine.position = new Vector3(5, 0, 7);
        mine.rotation = Quaternion.Euler(0, 90, 0);
        Host.Step(2);
        // Two cars over two frames make four updatePos sends, all OthersBuffered; the RPC does not
        // run on the sending peer, so Theirs stays at the origin.
        Assert.Equal(4, Network.Sent.Count(s => s == "updatePos OthersBuffered"));
        Assert.Equal(Vector3.zero, GameObject.Find("Theirs").transform.position);   // not run on the sender

        var theirs = GameObject.Find("Theirs");
        // Count − 2 is the first of the last frame's two sends, and it carries Mine's pose;
        // delivering it moves Theirs to (5, 0, 7) with yaw 90, checked to three decimals.
        theirs.networkView.Deliver("updatePos", Network.SentArgs[Network.Sent.Count - 2]);
        Assert.Equal(new Vector3(5, 0, 7), theirs.transform.position);
        Assert.Equal(90f, theirs.transform.rotation.eulerAngles.y, 3);
    }

    /// <summary>
    /// Picks the one button at a given x; 921.6 equals Screen.width * 0.9f, the start button's x in
    /// MultiplayerRaceTests, when the screen is 1024 wide.
    /// </summary>
    static GUIControl StartOrBack(float x) { return GUI.Controls.Single(c => c.kind == "Button" && c.rect.x == x); }

    [Fact]
    public void CreatedRoomCountsDownAndStartsTheRaceWithAnotherPlayer()
    {
        // Creating takes 100 coins (500 becomes 400), makes this peer the server and spawns the
        // host's car in place 0, labelled with its name and gun.
        var nm = NetworkScene.Enter(money: 500);
        World.Tap(After("Create"));
        Host.Step();
        Assert.True(Network.isServer);
        Assert.Equal(400, Pref.GetInt("my_money"));
        Assert.True(Pref.GetBool("diy"));                   // first room: achievement
        var car = GameObject.Find("car_0000(Clone)");
        Assert.Equal("mario", car.GetComponent<AIkagnDrive>().nomeCar);
        Assert.Equal("mario...", nm.namesMesh[0].text);
        Assert.Equal("gun0", nm.bulletNamesMesh[0].text);
        MasterServer.RequestHostList("FaccineP");
        Assert.Equal("mario-%Lago%0%1%bot%bot%bot%bot", MasterServer.PollHostList().Single().comment);
        // The room's 30-second countdown starts at 00:30, and 31 frames later it shows 00:29.
        Assert.Contains("00:30", World.Texts());
        Assert.Single(GUI.Controls, c => c.kind == "Button");   // back only, until someone joins
        Host.Step(31);
        Assert.Contains("00:29", World.Texts());

        // On each join the host counts numJoined and sends SendNumJoined to the others.
        var a = Network.AddPeer();                          // another player joins
        Host.Step();
        Assert.Equal(1, nm.numJoined);
        Assert.Contains("SendNumJoined Others", Network.Sent);
        nm.networkView.Deliver("SendCommentToServer", "mario-%Lago%0%1%1%bot%bot%bot");
        // Peer a leaves after b joins, and two more peers come; the last SendNumJoined carries {3,
        // 3} for the newest one.
        var b = Network.AddPeer();                          // a second one joins, the first leaves, two more join
        Host.Step();
        Network.CloseConnection(a, true);
        Host.Step();
        Network.AddPeer(); var d = Network.AddPeer();
        Host.Step();
        Assert.Equal(new object[] { 3, 3 }, Network.SentArgs[Network.Sent.LastIndexOf("SendNumJoined Others")]);   // the last one in a free place
        // With b and d gone, one joined player remains, and the host keeps place 0.
        Network.CloseConnection(b, true); Network.CloseConnection(d, true);
        Host.Step();
        Assert.Equal("mario...", nm.namesMesh[0].text);     // the host keeps its place
        Assert.Equal(1, nm.numJoined);
        // Starting with one joined player sets the prizes to 250 and zeros, uses a bar (2220000000
        // becomes 2210000000) and loads the track.
        World.Tap(StartOrBack(921.6f));                     // start
        Assert.Equal(new[] { 250, 0, 0, 0, 0 }, nm.vincita);
        Assert.Equal("2210000000", Pref.GetString("multiplayer_bars"));
        Host.Step(200);
        Assert.Equal(NetworkScene.Track, Application.loadedLevelName);
    }

    /// <summary>
    /// The last Box with text is the open alert; this is null once the alert is closed.
    /// </summary>
    static GUIControl Alert() { return GUI.Controls.LastOrDefault(c => c.kind == "Box" && c.text != ""); }

    [Fact]
    public void BarsAreBoughtWithCoinsAndRoomsNeedCoinsAndBars()
    {
        // 20 coins can't pay for a 30-coin bar: the alert names the 10 missing, and the bars stay
        // as they were.
        NetworkScene.Enter(money: 20, bars: "1100000000");
        Assert.Equal("1100000000", Bars());
        World.Tap("30");
        Host.Step();
        Assert.Equal("Not enough coins! You need 10 more coins. Get more in the store!", Alert().text);
        Assert.Equal("1100000000", Pref.GetString("multiplayer_bars"));
        // While the alert is open, the Play button under it does not react.
        World.Tap(After("Play"));                           // nothing under the alert answers
        Assert.False(Network.isClient);
        // The alert's close button is the last button narrower than 60 pixels.
        World.Tap(GUI.Controls.Last(c => c.kind == "Button" && c.rect.width < 60));   // close
        Room2();
        Host.Step(40);
        // Quick play needs 50 coins; with 20 the alert asks for 30 more, and no connection is
        // made.
        World.Tap(After("Play"));
        Host.Step();
        Assert.False(Network.isClient);
        Assert.Equal("Not enough coins! You need 30 more coins. Get more in the store!", Alert().text);
        // The last control drawn is the alert's shop button; the product list replaces both the
        // lobby controls and the alert until the close button, found by its custom style, is
        // tapped.
        World.Tap(GUI.Controls.Last());                     // the alert's shop button: the products, over the lobby
        Host.Step();
        Assert.Contains("Vault of coins", World.Texts());
        Assert.DoesNotContain("Play", World.Texts());
        Assert.Null(Alert());
        var shop = World.Get<UM_BillingExample>("Unibill");
        World.Tap(GUI.Controls.Single(c => c.kind == "Button" && c.style == shop.IAPSkin.customStyles[4]));   // close: the lobby again
        Host.Step();
        Assert.Contains("Play", World.Texts());

        // 500 coins but no slot at 2: both quick play and create are refused with the energy
        // alert, and nothing is charged.
        NetworkScene.Enter(money: 500, bars: "1100000000");
        Room2();
        Host.Step(40);
        foreach (string label in new[] { "Play", "Create" })
        {
            World.Tap(After(label));                         // no full bar: no room
            Host.Step();
            Assert.Equal("You're out of energy bars! Buy more with coins to keep racing online.", Alert().text);
            World.Tap(GUI.Controls.Last(c => c.kind == "Button" && c.rect.width < 60));   // close
            Host.Step();
            Assert.Null(Alert());
        }
        Assert.False(Network.isClient || Network.isServer);
        Assert.Equal(500, Pref.GetInt("my_money"));
        // The half-filled slot is filled before the empty one: 1100000000 becomes 2200000000, and
        // 500 − 60 = 440.
        World.Tap("30");                                     // the first available bar is filled first
        World.Tap("30");
        Host.Step();
        Assert.Equal("2200000000", Bars());
        Assert.Equal(440, Pref.GetInt("my_money"));
        // A failed connection gives the join charge back, so the coins stay 440; the join that
        // works then costs 50, leaving 390.
        Network.ConnectError = NetworkConnectionError.ConnectionFailed;   // the room can't be reached: the coins come back
        World.Tap(GUI.Controls.Single(c => c.kind == "Button" && c.text == "50" && c.rect.x < 700));
        Host.Step();
        Assert.False(Network.isClient);
        Assert.Equal(440, Pref.GetInt("my_money"));
        Network.ConnectError = NetworkConnectionError.NoError;
        World.Tap(GUI.Controls.Single(c => c.kind == "Button" && c.text == "50" && c.rect.x < 700));   // join the room
        Host.Step();
        Assert.True(Network.isClient);
        Assert.Equal(390, Pref.GetInt("my_money"));

        // With the multiplayer flag set, every slot shows full and the 30 buy button is gone.
        NetworkScene.Enter(money: 500, bars: "1000000000", unlimited: true);
        Assert.Equal("2222222222", Bars());                 // the multiplayer pack: every bar full, none to buy
        Assert.DoesNotContain("30", World.Texts());
    }

    [Fact]
    public void PrizesGrowWithThePlayersInTheRoom()
    {
        // A blocked NAT result lets the probe run its full time: doneTesting is still false after
        // 280 frames and set by 340.
        var nm = NetworkScene.Enter(nat: ConnectionTesterStatus.PublicIPPortBlocked);   // the NAT probe runs 10 s
        // Four rooms, room1 to room4, holding one to four players.
        for (int n = 1; n <= 4; n++) Room2(players: n, comment: "room" + n + "%Lago%0%0%bot%bot%bot%bot");
        Host.Step(280);
        Assert.False(nm.doneTesting);
        Host.Step(60);
        var labels = GUI.Controls.Where(c => c.kind == "Label").Select(c => c.text).ToList();
        var prizes = Enumerable.Range(1, 4).Select(n => string.Join(" ", labels.GetRange(labels.IndexOf("room" + n) - 3, 3)));
        // The three prize labels before each name: 250 0 0 for one player, 250 50 0 for two, 200
        // 100 50 for three, 250 100 50 for four.
        Assert.Equal(new[] { "250 0 0", "250 50 0", "200 100 50", "250 100 50" }, prizes);
    }
}
