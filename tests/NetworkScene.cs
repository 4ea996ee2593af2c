// Test helpers for the network scenes: the lobby (NetworkRoom, _Loader) with the GameManager object
// and the resources it loads, blank art throughout.
using System;
using UnityEngine;

static class NetworkScene
{
    /// <summary>
    /// The scene name the lobby's track prefab carries; the created-room test expects it as the
    /// loaded level once the race starts.
    /// </summary>
    public const string Track = "Track_Lago";

    /// <summary>
    /// A 1x1 texture that is known only by its name: the bar digits and the track background are
    /// checked by name.
    /// </summary>
    public static Texture2D Tex(string name) { var t = new Texture2D(1, 1); t.name = name; return t; }

    /// <summary>The car, wheel, bullet and track the lobby and the race load, and the icons.</summary>
    public static void Resources()
    {
        // The track prefab the lobby loads; its Track_Load names the race scene Track_Lago.
        Host.Resource("Tracks/Track_0000", Host.Prefab("Track_0000", g =>
        {
            var t = g.AddComponent<Track_Load>();
            t.trackName = Track; t.bkgTex = Tex("0");
        }));
        // The track texture 0 and the character icons 0 and 1.
        Host.Resource("TracksTextures/0", Tex("0"));
        for (int i = 0; i < 2; i++) Host.Resource("Personaggini/" + i, Tex(i.ToString()));
        for (int i = 0; i < 2; i++)
            Host.Resource("Wheels/" + World.Id(i), Host.Prefab(World.Id(i), g => g.AddComponent<Wheel_Stats>().vel = i));
        // bulletInfo.nome is the gun label shown under a place (gun0 in the created-room test);
        // the Shooot child carries the bullet script.
        for (int i = 0; i < 2; i++)
            Host.Resource("Bullets/" + World.Id(i), Host.Prefab(World.Id(i), g =>
            {
                var info = g.AddComponent<bulletInfo>();
                info.nome = "gun" + i; info.heatTime = 3; info.bulletSpeed = 10; info.rateOfFire = 5; info.damage = 1;
                World.Child(g, "Shooot", typeof(bullet));
            }));
        Host.Resource("RacingCars/car_0000", Host.Prefab("car_0000", Car));
    }

    /// <summary>A car: driver, control, gun and health, with the children they look up.</summary>
    public static void Car(GameObject g)
    {
        // Builds one car with every component its scripts use, plus the children they find by
        // name: four wheel colliders with Skid trails, ShootPoint, Pilots, Weapons and CarModel.
        g.AddComponent<Rigidbody>(); g.AddComponent<MeshRenderer>(); g.AddComponent<AudioSource>();
        g.AddComponent<NetworkView>();
        var ai = g.AddComponent<AIkagnDrive>();
        ai.iconTexture = Tex("1");
        ai.renderMaterial = new[] { g };
        ai.pilotTextures = new Texture[] { Tex("p0"), Tex("p1"), Tex("p2"), Tex("p3") };
        var cc = g.AddComponent<CarControl>();
        cc.wheelsModels = new Transform[0];
        // Four wheel colliders but no wheel models: the models array stays empty.
        cc.wheelsColliders = new WheelCollider[4];
        for (int i = 0; i < 4; i++)
        {
            cc.wheelsColliders[i] = World.Child(g, "Wheel" + i, typeof(WheelCollider)).GetComponent<WheelCollider>();
            World.Child(cc.wheelsColliders[i].gameObject, "Skid", typeof(TrailRenderer));
        }
        var sc = g.AddComponent<ShootControl>();
        sc.shootPoint = new[] { World.Child(g, "ShootPoint").transform };
        g.AddComponent<health>();
        World.Child(g, "Pilots");
        World.Child(g, "Weapons", typeof(AudioSource), typeof(BoxCollider));
        World.Child(g, "CarModel", typeof(SwiftShadow), typeof(AudioSource));
    }

    /// <summary>The lobby scene NetworkRoom; or _Loader, which the garage loads for multiplayer: there the
    /// scripts look up GameManager, Unibill and UnityAds, and skip Load and AchievementBox.</summary>
    public static void Lobby(string name = "NetworkRoom")
    {
        Host.Scene(name, () =>
        {
            if (name == "NetworkRoom") Loading();
            // All lobby scripts share the one GameManager object, which tests fetch by that name.
            var gm = World.Obj("GameManager", typeof(PrefController), typeof(LanguageController), typeof(GA_TelbeTor_Events),
                typeof(MultiplayerTaccheScript), typeof(GameManager), typeof(NetworkView), typeof(AudioSource));
            var lang = gm.GetComponent<LanguageController>();
            lang.gameSkin = new GUISkin();
            lang.fonts = new[] { new Font { name = "latin" }, new Font { name = "zh" }, new Font { name = "jp" } };
            var nm = gm.AddComponent<NetworkManager>();
            // The three bar textures: each digit of multiplayer_bars picks one, and Bars() reads
            // the digit back from the name.
            nm.Tacche = new Texture[] { Tex("bar0"), Tex("bar1"), Tex("bar2") };
            nm.myskin = new GUISkin();
            nm.arrayTexture = new Texture[] { Tex("zero"), Tex("coin"), Tex("prizes"), Tex("bot") };
            nm.debug = World.Obj("Debug", typeof(GUIText)).guiText;
            // Five places at x 0, 3, 6, 9 and 12, each with a name mesh and a gun mesh; place 0 is
            // the host's.
            nm.spawnZones = new Transform[5];
            nm.namesMesh = new TextMesh[5]; nm.bulletNamesMesh = new TextMesh[5];
            for (int i = 0; i < 5; i++)
            {
                nm.spawnZones[i] = World.Child(gm, "Spawn" + i).transform;
                nm.spawnZones[i].position = new Vector3(i * 3, 0, 0);
                nm.namesMesh[i] = World.Obj("Name" + i, typeof(TextMesh)).GetComponent<TextMesh>();
                nm.bulletNamesMesh[i] = World.Obj("Gun" + i, typeof(TextMesh)).GetComponent<TextMesh>();
            }
            // The costs every coin assertion subtracts: 50 to play or join, 100 to create, 30 for
            // each bar.
            nm.costToPlay = 50; nm.costToJoin = 50; nm.costToCreate = 100; nm.costTacca = 30;
            // A 30-second room countdown, shown as 00:30, and a host list that refreshes every
            // second.
            nm.countDownSeconds = 30; nm.refreshHostTime = 1;
            // The shop the alert's button opens; its product list starts empty.
            var shop = World.Obj("Unibill", typeof(AudioSource), typeof(UM_BillingExample)).GetComponent<UM_BillingExample>();
            shop.IAPSkin = new GUISkin(); shop.background = Tex("bk");
            shop.caselle = new Texture[] { Tex("c"), Tex("c"), Tex("c"), Tex("c") }; shop.inappProds = new System.Collections.Generic.List<UM_BillingExample.InAppProds>();
            World.Obj("UnityAds", typeof(UnityAdsTest));
        });
    }

    /// <summary>The loading screen and the achievements banner: the lobby's, not _Loader's.</summary>
    static void Loading()
    {
        var ls = World.Obj("Load", typeof(SchermataRotella), typeof(GoogleAdsExample), typeof(LoadScreen)).GetComponent<LoadScreen>();
        ls.loadTexture = new Texture[] { Tex("bg") }; ls.customStyle = new GUIStyle();
        var box = World.Obj("AchievementBox", typeof(achievementsGUI), typeof(AudioSource));
        World.Child(box, "AchievementLabel", typeof(GUITexture));
        World.Child(box, "AchievementText", typeof(GUIText));
    }

    /// <summary>A fresh world with blank prefs, multiplayer chosen, and the lobby loaded.</summary>
    public static NetworkManager Enter(int money = 500, string bars = null, bool unlimited = false, ConnectionTesterStatus nat = ConnectionTesterStatus.PublicIPIsConnectable)
    {
        // Resources and the lobby scene are registered before the prefs scene loads, and the prefs
        // are seeded before NetworkRoom loads, so the lobby reads them when it starts.
        World.Fresh();
        Resources();
        Lobby();
        Host.Scene("prefs", () => World.GameControl());
        Host.LoadScene("prefs");
        var pref = World.Get<PrefController>("zGameControl");
        pref.Blanker();
        pref.SetInt("my_money", money);
        pref.SetString("user_name", "mario");
        // With bars null, Blanker's default of 2220000000 is kept.
        if (bars != null) pref.SetString("multiplayer_bars", bars);
        // unlimited goes into the multiplayer pref, which the bars test shows fills every slot.
        pref.SetBool("multiplayer", unlimited);
        SelezioneScript.selLivello = 3;
        // The result the lobby's NAT probe will report.
        Network.TestResult = nat;
        Host.LoadScene("NetworkRoom");
        // Two frames let the lobby's startup run before anything is asserted.
        Host.Step(2);
        return World.Get<NetworkManager>("GameManager");
    }
}
