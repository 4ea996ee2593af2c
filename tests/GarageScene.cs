// Test helpers: the garage scene ("garege_ascensore": CameraCenter with the garages, the elevator
// and the garage GUI) and the track selection scene ("chooseTrack"), with the objects their scripts
// look up, blank car, wheel, bullet, rocket and track prefabs, and taps on 3D buttons.
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Builds the garage and track scenes and their prefabs, and drives taps on them. Skin is the one
/// GUISkin given to the login, elevator, garage GUI and track scripts, so Press and Button find
/// buttons by their index in Skin.customStyles. Lift, Gui and Center look their objects up by name,
/// so they need a scene loaded by Open.
/// </summary>
static class GarageScene
{
    /// <summary>
    /// These are the scene names given to Host.Scene and Host.LoadScene. The tests compare load
    /// requests with the same text, such as chooseTrack after the bullet shop's play.
    /// </summary>
    public const string Name = "garege_ascensore", Tracks = "chooseTrack";
    /// <summary>
    /// Button compares styles with ==, so a style from another skin, such as the shop's IAPSkin, is
    /// only found when that style is passed in.
    /// </summary>
    public static readonly GUISkin Skin = new GUISkin();
    public static int Cars;

    /// <summary>A child object with the components; renderers get a blank material.</summary>
    public static GameObject N(object parent, string name, params Type[] cs)
    {
        // The object is made at the scene root and moved under the parent only when the parent
        // resolves to a Transform.
        var g = new GameObject(name);
        // A GameObject gives its transform. Anything else goes through as Transform, so null or
        // another type gives null, and the object stays at the root.
        var p = parent is GameObject ? ((GameObject)parent).transform : parent as Transform;
        // Setting the parent keeps the world position, so the local position is zeroed afterwards
        // to put the child on its parent's origin.
        if (p != null) { g.transform.parent = p; g.transform.localPosition = Vector3.zero; }
        // Each type is added as a component. Renderers get a new blank Material so that reads of
        // their material find one. For other types, as gives null and nothing more is done.
        // Example: N(g, "silos", typeof(MeshRenderer)) gives a child named silos with a blank
        // material.
        foreach (var c in cs) { var r = g.AddComponent(c) as Renderer; if (r != null) r.sharedMaterial = new Material(); }
        return g;
    }
    /// <summary>
    /// Calls f with 0 to n-1 in order and collects the results. Many(3, f) gives f(0), f(1), f(2),
    /// so objects that f creates are named in index order.
    /// </summary>
    static T[] Many<T>(int n, Func<int, T> f) { return Enumerable.Range(0, n).Select(f).ToArray(); }
    static Texture2D Tex() { return new Texture2D(1, 1); }

    /// <summary>Registers the prefabs (cars cost 1000 * index; wheels 0/200/500; bullets 0/300/800;
    /// tracks need 3 * index stars or 2000 * index coins) and both scenes.</summary>
    public static void Register(int cars = 12, int tracks = 3)
    {
        Cars = cars;
        Host.Scene(Name, Garage);
        Host.Scene(Tracks, TrackScene);
        // There are always three wheels and three bullets, whatever the cars and tracks arguments
        // are.
        for (int i = 0; i < 3; i++)
        {
            // The lambda captures n, a new variable on each pass. Capturing i would share one
            // variable, which is 3 by the time a builder runs after the loop.
            int n = i;
            Host.Resource("Wheels/" + World.Id(i), Host.Prefab(World.Id(i), g =>
            {
                // The wheel gets a child wheel_low with its own renderer, and the prefab itself
                // also gets a MeshRenderer.
                N(g, "wheel_low", typeof(MeshRenderer));
                g.AddComponent<MeshRenderer>().sharedMaterial = new Material();
                var s = g.AddComponent<Wheel_Stats>();
                // prezzo comes from the table by index. vel is 2, 4 and 6 for wheels 0, 1 and 2,
                // and acc 3 and ten 4 are the same for all three.
                s.nome = "Wheel" + n; s.prezzo = new[] { 0, 200, 500 }[n]; s.vel = 2 + 2 * n; s.acc = 3; s.ten = 4;
            }));
            Host.Resource("Bullets/" + World.Id(i), Host.Prefab(World.Id(i), g =>
            {
                N(g, "Shooot");
                g.AddComponent<MeshRenderer>();
                var b = g.AddComponent<bulletInfo>();
                // damage grows by one per bullet: 2, 3 and 4.
                b.nome = "Bullet" + n; b.prezzo = new[] { 0, 300, 800 }[n]; b.damage = 2 + n;
            }));
        }
        // There is one rocket prefab only, under the 0000 id.
        Host.Resource("Rockets/0000", Host.Prefab("0000", g => g.AddComponent<MeshRenderer>()));
        for (int i = 0; i < cars; i++)
        {
            int n = i;
            Host.Resource("RacingCars/car_" + World.Id(i), Host.Prefab("car_" + World.Id(i), g =>
            {
                // Every car prefab gets the same component set, so a lookup on any spawned car
                // finds these types.
                g.AddComponent(typeof(Rigidbody)); g.AddComponent(typeof(AerodynamicResistance)); g.AddComponent(typeof(NetworkView));
                g.AddComponent(typeof(AIkagnDrive)); g.AddComponent(typeof(ShootControl)); g.AddComponent(typeof(AudioSource));
                g.AddComponent(typeof(MeshRenderer)); g.AddComponent(typeof(BoxCollider));
                var car = g.AddComponent<CarControl>();
                // Car 0 costs nothing, car 1 costs 1000 and car 11 costs 11000, the prices the
                // garage tests expect on screen.
                car.prezzo = 1000 * n;
                car.lowShadow = Host.Prefab("shadow");
                foreach (var c in new[] { "Weapons", "GroundEffect", "Colliders", "WheelCollider", "CarModel" }) N(g, c);
                var wm = N(g, "WheelModels");
                // Four children, wheel0 to wheel3, go under WheelModels, and their transforms fill
                // wheelsModels in that order.
                car.wheelsModels = Many(4, k => N(wm, "wheel" + k).transform);
                // The pilot sits under Pilots, which a garage test finds at y -150 after the
                // hidden button's taps.
                N(N(g, "Pilots"), "pilot", typeof(Animation));
            }));
            // The textures are named logo and stat plus the index. GarageTests.Tv compares these
            // names, such as stat2 and logo2 for car 2.
            Host.Resource("Logo Team Textures/" + World.Id(i), new Texture2D(1, 1) { name = "logo" + i });
            Host.Resource("StatCar Textures/" + World.Id(i), new Texture2D(1, 1) { name = "stat" + i });
        }
        for (int i = 0; i < tracks; i++)
        {
            int n = i;
            Host.Resource("Tracks/Track_" + World.Id(i), Host.Prefab("Track_" + World.Id(i), g =>
            {
                var t = g.AddComponent<Track_Load>();
                // nCoppe is 3 * index and prezzo is 2000 * index, so track 0 asks for nothing and
                // track 2 asks for 6 and 4000.
                t.trackName = "Track" + n; t.nCoppe = 3 * n; t.prezzo = 2000 * n; t.bkgTex = Tex();
                // Each vincita value is raised by the index, so the tracks differ: track 1 gets
                // 301, 201 and 101.
                t.vincita = new[] { 300 + n, 200 + n, 100 + n };
                t.tmpPilot = Host.Prefab("pilot");
            }));
        }
    }

    /// <summary>zGameControl, Load (loading screen, ads), Unibill (in-app shop), UnityAds, AchievementBox.</summary>
    static void Common()
    {
        World.GameControl().AddComponent<FacebookKA>();
        // Find returns null when no active object is named Load, so Load must already exist once
        // GameControl has run. Otherwise the next line throws.
        var load = GameObject.Find("Load");
        load.AddComponent<LoadScreen>().loadTexture = new Texture[] { Tex() };
        load.AddComponent<GoogleAdsExample>();
        // The shop object is named Unibill, the name the tests use to find UM_BillingExample.
        var shop = N(null, "Unibill", typeof(AudioSource)).AddComponent<UM_BillingExample>();
        shop.IAPSkin = new GUISkin(); shop.caselle = Many<Texture>(5, i => Tex()); shop.background = Tex();
        N(null, "UnityAds", typeof(UnityAdsTest));
        var box = N(null, "AchievementBox", typeof(AudioSource));
        // Both children exist before achievementsGUI is added. Awake of an added component runs
        // inside AddComponent, so a lookup made there finds them.
        N(box, "AchievementLabel", typeof(GUITexture)); N(box, "AchievementText", typeof(GUIText));
        box.AddComponent<achievementsGUI>();
    }

    static void Garage()
    {
        // Common runs first, so Load already has its LoadScreen when GarageGUI.loadScript reads it
        // at the end.
        Common();
        // There are three holders, each with a child view carrying UniWebView. The tests read them
        // by paths such as WebViewWWW/view.
        foreach (var w in new[] { "WebViewFB", "WebViewWWW", "WebViewMoreGames" }) N(N(null, w), "view", typeof(UniWebView));
        var root = N(null, "GarageController");
        var center = N(null, "CameraCenter");
        var main = N(center, "Main Camera", typeof(Camera), typeof(AudioSource));
        var grp = N(main, "Gancio_Grp", typeof(AudioSource));
        // Gancio_Grp and Gancio_Start both sit 10 units above the camera, and Gancio_End sits at
        // its origin.
        grp.transform.localPosition = new Vector3(0, 10, 0);
        N(grp, "Gancio", typeof(Animation));
        N(main, "Gancio_Start").transform.localPosition = new Vector3(0, 10, 0);
        N(main, "Gancio_End");
        var sg = center.AddComponent<SelectGarage>();
        sg.rootGarage = root.transform;
        sg.silos = new Transform[10]; sg.transenna = new Transform[10]; sg.rotazioneAuto = new Transform[10];
        // Ten garages hold the twelve cars, so the cars wrap round: the tests expect car 10 in
        // garage_0 and car 11 in garage_9.
        for (int i = 0; i < 10; i++)
        {
            var g = N(root, "garage_" + i);
            // The garages stand 10 units apart along x, so garage_3 is at x 30.
            g.transform.localPosition = new Vector3(10 * i, 0, 0);
            N(g, "CarsPlace"); N(g, "PlayerPlace");
            var arm = N(g, "braccio_e_tv");
            N(arm, "Statistiche", typeof(TextMesh), typeof(MeshRenderer)); N(arm, "telev", typeof(MeshRenderer));
            sg.silos[i] = N(g, "silos", typeof(MeshRenderer)).transform;
            sg.transenna[i] = N(g, "transenna", typeof(MeshRenderer)).transform;
            sg.rotazioneAuto[i] = g.transform;
        }
        sg.allCar = new Material(); sg.LvlMatCap = Tex(); sg.rumoriGancio = new[] { new AudioClip(), new AudioClip() };
        var boom = N(null, "esplosione", typeof(ParticleSystem));
        sg.esplosion = boom.transform;

        // The elevator: Camera Ascensore looks along +z at its buttons (3 x 3 grid, 3 units apart).
        var asc = N(center, "Camera Ascensore", typeof(Camera), typeof(AudioSource));
        N(asc, "Camera_Prova", typeof(Camera));
        var lift = N(asc, "ascensore");
        // The order sets each button's cell: index i goes to column i % 3 and row i / 3.
        string[] grid = { "bottone_1", "bottone_2", "bottone_3", "shopOlo", "bottone_notifiche", "facebookOlo", "Jukebox", "MoreGames", "bottone_easter" };
        for (int i = 0; i < grid.Length; i++)
        {
            // bottone_easter hangs from the elevator camera itself; the rest hang from ascensore.
            var b = N(grid[i] == "bottone_easter" ? asc : lift, grid[i], typeof(MeshRenderer));
            // With integer division, x is -3, 0 or 3 and y is 2.5, 0 or -2.5. For example, shopOlo
            // (index 3) lands at (-3, 0, 0) and bottone_easter (index 8) at (3, -2.5, 6.75).
            b.transform.localPosition = new Vector3(3 * (i % 3) - 3, 2.5f - 2.5f * (i / 3), grid[i] == "bottone_easter" ? 6.75f : 0);
            // bottone_notifiche gets no collider. Its child pulsante_email carries the collider
            // that the notifications test taps.
            if (grid[i] != "bottone_notifiche") b.AddComponent<BoxCollider>();
        }
        var notify = lift.transform.Find("bottone_notifiche");
        N(notify, "pulsante_email", typeof(BoxCollider));
        var red = N(notify, "notifiche", typeof(MeshRenderer));
        // The count text has its Bg text as a child, and the notifications test reads the count
        // from NumeroNotiche.
        N(N(red, "NumeroNotiche", typeof(TextMesh), typeof(MeshRenderer)), "NumeroNotificheBg", typeof(TextMesh), typeof(MeshRenderer));
        N(lift.transform.Find("Jukebox"), "gear1"); N(lift.transform.Find("Jukebox"), "gear2");
        foreach (var t in new[] { "NotificheText", "FacebookText", "StoreText" })
            N(N(lift, t, typeof(TextMesh), typeof(MeshRenderer)), t + "Bg", typeof(TextMesh), typeof(MeshRenderer));
        var gui = N(null, "GUI Camera", typeof(Camera), typeof(AudioSource));
        var a = asc.AddComponent<ascensoreScript>();
        var login = asc.AddComponent<LoginScript>();
        // The chained assignment makes the three textures one object. The login starts disabled,
        // and the tests expect it enabled after a first run without a login.
        login.pulsanti = Skin; login.sfondo = login.marchio = login.triangolo = Tex(); login.enabled = false;
        // posIniz sits under CameraCenter at local (0, 1.6, 9.3).
        a.rootCamera = sg; a.guiCamObj = gui; a.posIniz = N(center, "posIniz").transform; a.posIniz.localPosition = new Vector3(0, 1.6f, 9.3f);
        a.sfondo = N(asc, "sfondo", typeof(MeshRenderer)).transform;
        a.mainCam = main.GetComponent<Camera>(); a.asceCam = asc.GetComponent<Camera>(); a.pulsanti = Skin;
        a.musica = new[] { N(asc, "music0", typeof(AudioSource)).GetComponent<AudioSource>(), N(asc, "music1", typeof(AudioSource)).GetComponent<AudioSource>() };
        a.clicc = new[] { new AudioClip(), new AudioClip() }; a.holoMat = new Material();

        var gg = gui.AddComponent<GarageGUI>();
        // There are three GUITexture buttons. The easter egg test taps the centre of
        // textureButton[2]'s pixelInset.
        gg.textureButton = Many(3, i => N(gui, "button" + i, typeof(GUITexture)).GetComponent<GUITexture>());
        // The cameras go in the order main, bullets, wheels, and the last two are made as root
        // objects.
        gg.cameraList = new[] { main.GetComponent<Camera>(), N(null, "BulletCam", typeof(Camera)).GetComponent<Camera>(), N(null, "WheelCam", typeof(Camera)).GetComponent<Camera>() };
        gg.camAsceObj = asc;
        gg.shops = Many(3, i => N(null, "shop" + i));
        gg.posizioni = Many(3, i => N(null, "pos" + i).transform);
        gg.icone = Many<Texture>(2, i => Tex()); gg.ricarica = Many(7, i => new AudioClip());
        gg.taccaPiena = Tex(); gg.taccaMezza = Tex(); gg.taccaVuota = Tex(); gg.sfondo = Tex();
        gg.padre = Many(2, i => N(null, "padre" + i));
        gg.pulsanti = Skin; gg.omino = N(null, "omino");
        gg.wheelRoot = N(null, "WheelRoot").transform; gg.rocketRoot = N(null, "RocketRoot").transform; gg.bulletRoot = N(null, "BulletRoot").transform;
        // This relies on Common having added LoadScreen to Load.
        gg.loadScript = GameObject.Find("Load").GetComponent<LoadScreen>();
    }

    static void TrackScene()
    {
        Common();
        var cam = N(null, "Main Camera", typeof(Camera), typeof(AudioSource));
        N(null, "ExitTubo"); N(null, "lucchetto"); N(null, "omino").transform.position = new Vector3(0, 8, 0);
        var tv = N(null, "Tv", typeof(AudioSource));
        N(tv, "schermo", typeof(MeshRenderer));
        N(tv, "staticTv", typeof(MeshRenderer), typeof(AudioSource));
        for (int i = 1; i <= 3; i++) N(tv, "Star_" + i, typeof(MeshRenderer));
        // The two arrow colliders stand in world space at x 2 and -2, 5 units along z.
        N(tv, "B_DX", typeof(BoxCollider)).transform.position = new Vector3(2, 0, 5);
        N(tv, "B_SX", typeof(BoxCollider)).transform.position = new Vector3(-2, 0, 5);
        var c = cam.AddComponent<chooseLvl>();
        // The materials are named gold and grey so a test can tell the two apart by name.
        c.customStyle = Skin; c.star_Gold = new Material { name = "gold" }; c.star_Shit = new Material { name = "grey" };
        c.audioGame = new[] { new AudioClip(), new AudioClip() }; c.iconTexture = Many<Texture>(3, i => Tex());
    }

    /// <summary>Starts the app on the garage: a first run (prefs written, login shown) and, when
    /// logged in, a restart with a player known, so the elevator menu takes taps.</summary>
    public static PrefController Open(bool loggedIn = true, int money = 100, Action<PrefController> prefs = null, int selLivello = 0)
    {
        // Every call starts from World.Fresh and registers the default 12 cars and 3 tracks again.
        World.Fresh();
        Register();
        // selLivello is static and outlives scenes, so it is cleared for the first load and set
        // only before the second.
        SelezioneScript.selLivello = 0;
        Host.LoadScene(Name);
        // This is the first load's PrefController, and the second load reads the values written to
        // it.
        var pref = World.Get<PrefController>("zGameControl");
        if (loggedIn) { pref.SetString("user_name", "tester"); pref.SetString("player_email", "t@example.com"); }
        pref.SetInt("my_money", money);
        // The callback runs after money and login are written, so it can overwrite them.
        if (prefs != null) prefs(pref);
        // A nonzero value such as 2 makes the second load open straight on the cars, so the tests
        // that pass it see 1/12 at once.
        SelezioneScript.selLivello = selLivello;
        Host.LoadScene(Name);
        Host.Step(30, 0.2f);     // the login check against the server ends (no server here)
        // The controller is looked up again because the second load may have made a new object.
        return World.Get<PrefController>("zGameControl");
    }

    /// <summary>
    /// Each property looks its object up anew, so a reference held across another Open is stale and
    /// must be read again.
    /// </summary>
    public static ascensoreScript Lift { get { return World.Get<ascensoreScript>("Camera Ascensore"); } }
    public static GarageGUI Gui { get { return World.Get<GarageGUI>("GUI Camera"); } }
    public static SelectGarage Center { get { return World.Get<SelectGarage>("CameraCenter"); } }

    /// <summary>A second later, presses and releases the mouse on a 3D object seen by the camera.</summary>
    public static void Tap3D(Camera cam, string name)
    {
        Host.Step(35);      // a second after the last tap
        // Projects the object's world position to screen pixels. An unknown name makes Find return
        // null and this line throw.
        Vector3 p = cam.WorldToScreenPoint(GameObject.Find(name).transform.position);
        // The press and the release fall in separate frames, so the press is seen before the
        // release.
        Input.QueueMouse(p, true); Host.Step();
        Input.QueueMouse(p, false); Host.Step();
    }

    /// <summary>The last frame's button drawn with the style.</summary>
    public static GUIControl Button(GUIStyle style)
    {
        // When a style is drawn more than once, the last matching button wins.
        var b = GUI.Controls.LastOrDefault(c => c.kind == "Button" && c.style == style);
        // With no match, the message lists every drawn control by its style name, or by its kind
        // when it has no style.
        if (b == null) throw new InvalidOperationException("no " + style.name + " button in: " + string.Join(" | ", GUI.Controls.Select(c => c.style == null ? c.kind : c.style.name)));
        return b;
    }
    /// <summary>
    /// The match is exact, so texts with line breaks must be given with them, as in
    /// "SALE\n30%\nOFF".
    /// </summary>
    public static bool Drawn(string text) { return GUI.Controls.Any(c => c.text == text); }
    public static void Shows(params string[] t) { foreach (var x in t) Xunit.Assert.True(Drawn(x), x + " not in: " + string.Join(" | ", World.Texts())); }
    /// <summary>Taps the skin's button of that custom style and runs one more frame (labels redrawn).</summary>
    public static void Press(int style) { World.Tap(Button(Skin.customStyles[style])); Host.Step(); }
}
