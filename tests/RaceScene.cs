// Test helpers: the race scene "0000_race" (a square of four waypoints, way004 the finish line) with
// what the race scripts look up, its prefabs, and the player's joystick, fire button and taps.
using System;
using System.Linq;
using UnityEngine;

static class RaceScene
{
    /// <summary>
    /// A 40-unit square; the fourth point, at the origin, is the finish line.
    /// </summary>
    public static readonly Vector3[] Way = { new Vector3(0, 0, 40), new Vector3(40, 0, 40), new Vector3(40, 0, 0), Vector3.zero };

    static GameObject C(GameObject p, string name, params Type[] cs) { return World.Child(p, name, cs); }
    static T Add<T>(GameObject g) where T : Component { return g.AddComponent<T>(); }
    static Sprite[] Sprites() { return new[] { new Sprite(), new Sprite() }; }
    /// <summary>
    /// Adds a trigger box of the given size and moves the object to that world position.
    /// </summary>
    static GameObject Trigger(GameObject g, Vector3 at, Vector3 size)
    {
        var b = Add<BoxCollider>(g); b.isTrigger = true; b.size = size; g.transform.position = at;
        return g;
    }

    /// <summary>
    /// A single-player level-2 race with 1000 coins and optional pref changes; 0000_race and
    /// 0001_race get the same layout, so either track can be loaded.
    /// </summary>
    public static gameController Load(int laps = 2, Action<PrefController> prefs = null)
    {
        World.Fresh();
        // Level 2 here; Level3 does not set it, and its callers set 3 themselves.
        SelezioneScript.selLivello = 2;
        Prefabs();
        Host.Scene("settings", () => World.GameControl());
        Host.LoadScene("settings");
        var pref = World.Get<PrefController>("zGameControl");
        pref.Blanker();
        pref.SetInt("my_money", 1000);
        if (prefs != null) prefs(pref);
        for (int t = 0; t < 2; t++) Host.Scene(World.Id(t) + "_race", () => Build(laps));
        Host.LoadScene("0000_race");
        return World.Get<gameController>("zGameControl");
    }

    /// <summary>Level 3: the race prefabs and the "0000_race" scene, for a race the lobby loads.</summary>
    public static void Level3(int laps) { Prefabs(); Host.Scene("0000_race", () => Build(laps)); }

    static void Prefabs()
    {
        for (int i = 0; i < 3; i++)
            Host.Resource("Wheels/" + World.Id(i), Host.Prefab(World.Id(i), g => { Add<Wheel_Stats>(g); C(g, "model"); }));
        for (int i = 0; i < 2; i++)
            Host.Resource("Bullets/" + World.Id(i), Host.Prefab(World.Id(i), g =>
            {
                var info = Add<bulletInfo>(g);
                info.damage = 2; info.rateOfFire = 5; info.heatTime = 2; info.bulletSpeed = 10; info.sciopo = new AudioClip(); info.pitch = 1;
                // A gravity-free trigger on the Bullets layer, which Build keeps from colliding
                // with the cars' fire zones.
                var s = Trigger(C(g, "Shooot", typeof(bullet), typeof(Rigidbody)), Vector3.zero, new Vector3(0.5f, 0.5f, 2));
                s.rigidbody.useGravity = false; s.rigidbody.mass = 2; s.layer = Bullets;
                C(s, "BulletTrace");
            }));
        Host.Resource("Rockets/0000", Host.Prefab("0000"));
        for (int i = 0; i < 2; i++)
        {
            // Copies the loop index so each track's callback sees its own number, even if it runs
            // after the loop; track n needs 5n cups.
            int n = i;
            Host.Resource("Tracks/Track_" + World.Id(i), Host.Prefab("Track_" + World.Id(i), g =>
            {
                var t = Add<Track_Load>(g);
                t.trackName = World.Id(n) + "_race"; t.nCoppe = 5 * n; t.vincita = new[] { 500, 300, 200, 100, 50 };
                t.tmpPilot = Host.Prefab("pilot");
            }));
        }
        for (int i = 0; i < 5; i++)
        {
            Host.Resource("RacingCars/car_" + World.Id(i), Car(i));
            Host.Resource("Personaggini/" + i, new Texture2D(1, 1) { name = i.ToString() });
        }
    }

    static GameObject Car(int n)
    {
        return Host.Prefab("car_" + World.Id(n), g =>
        {
            g.tag = "Player";
            var rb = Add<Rigidbody>(g); rb.mass = 600; rb.drag = 0.6f; rb.constraints = RigidbodyConstraints.FreezeAll;
            Add<BoxCollider>(g).size = new Vector3(2, 1, 3);
            Add<MeshRenderer>(g).sharedMaterial = new Material();
            Add<AudioSource>(g); Add<NetworkView>(g);
            C(C(g, "Pilots"), "pilot", typeof(Animation));
            C(g, "CarModel", typeof(SwiftShadow), typeof(AudioSource));
            // The fire zone is a disabled trigger centred 9 ahead and 10 deep, so it covers 4 to
            // 14 units in front; the race test puts luigi 8 ahead of the frozen player car, inside
            // it.
            var weapons = Trigger(C(g, "Weapons", typeof(AIshoot), typeof(AudioSource)), new Vector3(0, 0, 9), new Vector3(4, 2, 10));
            weapons.collider.enabled = false; weapons.layer = Weapons;
            weapons.GetComponent<AIshoot>().death = new AudioClip();
            var smoke = C(g, "Smoke");
            for (int i = 0; i < 5; i++) C(smoke, "s" + i);
            C(g, "Colliders"); C(g, "CenterOfMass");
            C(g, "cameraPos").transform.localPosition = new Vector3(0, 1, 3);
            var models = C(g, "WheelModels");
            var cc = Add<CarControl>(g);
            cc.wheelsColliders = new WheelCollider[4]; cc.wheelsModels = new Transform[4];
            for (int i = 0; i < 4; i++)
            {
                var w = cc.wheelsColliders[i] = Add<WheelCollider>(C(g, "wheel" + i));
                // Even i puts a wheel on the left and i < 2 puts it in front: wheel 0 at (−1,
                // −0.4, 1), wheel 3 at (1, −0.4, −1); with radius 0.1 its bottom is at −0.5, where
                // the ground's top is.
                w.transform.localPosition = new Vector3(i % 2 == 0 ? -1 : 1, -0.4f, i < 2 ? 1 : -1);
                w.radius = 0.1f;
                C(w.gameObject, "trail", typeof(TrailRenderer));
                cc.wheelsModels[i] = C(models, "model" + i).transform;
            }
            cc.skid = new AudioClip();
            // Only car 0, the player's, gets this acceleration and speed.
            if (n == 0) { cc.accelCar = 20; cc.speedCar = 2; }   // the player's car is the best one
            var gun = C(g, "gun"); gun.transform.localPosition = new Vector3(0, 0, 3);
            var ai = Add<AIkagnDrive>(g);
            ai.nomeCar = "cpu" + n; ai.iconTexture = new Texture2D(1, 1) { name = n.ToString() };
            ai.pilotTextures = Enumerable.Range(0, 6).Select(i => (Texture)new Texture2D(1, 1)).ToArray();
            var body = C(g, "body", typeof(MeshRenderer)); body.renderer.sharedMaterial = new Material();
            ai.renderMaterial = new[] { body };
            Add<ShootControl>(g).shootPoint = new[] { gun.transform };
            Add<health>(g).explosion = new AudioClip();
        });
    }

    // the layers of the project's physics settings: the cars' fire zones see neither bullets nor the ground
    const int Bullets = 8, Weapons = 9, Ground = 10;

    static void Build(int laps)
    {
        // These two layer pairs never collide, so the fire zones pass through bullets and the
        // ground.
        Physics.IgnoreLayerCollision(Bullets, Weapons); Physics.IgnoreLayerCollision(Ground, Weapons);
        var zg = World.GameControl();
        // An object named Load must already exist; the loading screen is added to it.
        var load = GameObject.Find("Load");
        Add<GoogleAdsExample>(load);
        var ls = Add<LoadScreen>(load); ls.loadTexture = new Texture[] { new Texture2D(1, 1) }; ls.customStyle = new GUIStyle();

        var joy = World.Obj("Joystick", typeof(GUITexture), typeof(JoystickC), typeof(UMJDemo_JoysticksManager));
        joy.tag = "joystick"; joy.guiTexture.texture = new Texture2D(1, 1);

        var gc = Add<gameController>(zg);
        gc.lapNum = laps; gc.allCar = new Material(); gc.LvlMatCap = new Texture2D(1, 1);
        gc.MoveJoystick = joy.GetComponent<UMJDemo_JoysticksManager>();
        // The opponents are cars 1 to 4; car 0 is the player's.
        gc.otherPlayers = Enumerable.Range(1, 4).Select(i => (GameObject)Resources.Load("RacingCars/car_" + World.Id(i))).ToArray();
        gc.ExplosionEffects = new[] { Host.Prefab("Explosion", g => Add<ParticleSystem>(g)).transform };

        var ground = World.Obj("Ground", typeof(BoxCollider));   // its top at y = -0.5, under the wheels
        ground.layer = Ground; ground.transform.position = new Vector3(0, -1, 0); ground.transform.localScale = new Vector3(400, 1, 400);
        var starts = World.Obj("StartPositions");            // the player's car starts last, at (0, 0, -20)
        // start0 (−3, 0, −8), start1 (3, 0, −8), start2 (−3, 0, −14), start3 (3, 0, −14), start4
        // (0, 0, −20); the joined player's (3, 0, −8) is start1.
        for (int i = 0; i < 5; i++) C(starts, "start" + i).transform.position = new Vector3(i == 4 ? 0 : i % 2 * 6 - 3, 0, i < 2 ? -8 : i < 4 ? -14 : -20);
        World.Obj("Coins");
        // A 25-coin trigger at z −17, on the straight path from the start at −20 to the origin.
        var coin = Trigger(World.Obj("coin", typeof(MeshRenderer), typeof(AudioSource), typeof(CoinScript)), new Vector3(0, 0, -17), Vector3.one);
        coin.GetComponent<CoinScript>().valore = 25;
        C(coin, "Quad", typeof(MeshRenderer));
        // A sprint trigger across the top edge, halfway between way001 and way002 and 40 long.
        Trigger(World.Obj("Sprint", typeof(Sprint)), new Vector3(20, 0, 40), new Vector3(1, 2, 40));

        var cam = World.Obj("Main Camera", typeof(Camera), typeof(AudioSource), typeof(cameraScript));
        cam.tag = "MainCamera"; cam.GetComponent<cameraScript>().diff = new Vector3(0, 3, -8);
        C(cam, "AudioListener");

        var gui = World.Obj("GUI Camera", typeof(Camera), typeof(AudioSource), typeof(GUIcamera), typeof(VideoRecording), typeof(FacebookKA), typeof(finishGUI));
        var hud = gui.GetComponent<GUIcamera>();
        hud.fireTexture = new Texture2D(1, 1); hud.pauseTexture = new Texture2D(1, 1); hud.audioGame = new AudioClip(); hud.wrongWayStyle = new GUIStyle();
        var fin = gui.GetComponent<finishGUI>();
        fin.stellaPiena = new Sprite(); fin.transparent = new Texture2D(1, 1);
        fin.back = Sprites(); fin.reload = Sprites(); fin.next = Sprites(); fin.facebook = Sprites(); fin.everyplay = Sprites();
        SecondGui(gui);

        World.Obj("PauseGUI");
        var lights = World.Obj("TrafficLights", typeof(MeshRenderer), typeof(AudioSource));
        lights.renderer.sharedMaterial = new Material();
        var tl = Add<TrafficLgt>(lights); tl.bip0 = new AudioClip(); tl.bip1 = new AudioClip();

        var ways = World.Obj("Waypoints");
        for (int i = 0; i < Way.Length; i++)
        {
            // Names way001 to way004 by padding the index; only the last has end set.
            var w = Trigger(C(ways, "way" + (i + 1).ToString().PadLeft(3, '0'), typeof(waypointCollision)), Way[i], new Vector3(14, 4, 14));
            w.GetComponent<waypointCollision>().end = i == Way.Length - 1;
        }
        var box = World.Obj("AchievementBox", typeof(achievementsGUI), typeof(AudioSource));
        C(box, "AchievementLabel", typeof(GUITexture)); C(box, "AchievementText", typeof(GUIText));
    }

    // the finish screen's 3D buttons, seen by the orthographic SecondGUI camera far under the track
    static void SecondGui(GameObject gui)
    {
        // The camera sits 500 below the track, so the finish buttons at y about −500 are seen only
        // through it, and Click projects through it.
        var second = C(gui, "SecondGUI", typeof(Camera));
        second.transform.position = new Vector3(0, -500, 0);
        second.camera.orthographic = true;
        var fbk = C(second, "FinishBK");
        var gain = C(fbk, "MoneyGain");
        C(gain, "GainText", typeof(TextMesh)); C(gain, "GainTextShadow", typeof(TextMesh)); C(gain, "GainParticle", typeof(ParticleSystem));
        C(C(fbk, "TotMonete"), "TextMoney", typeof(TextMesh));
        var left = C(fbk, "WindowLeft");
        // Five result rows named 1 to 5, each with icon, name and time; MultiplayerRaceTests reads
        // them by path.
        for (int i = 1; i <= 5; i++)
        {
            var row = C(left, i.ToString());
            C(row, "icon", typeof(MeshRenderer)).renderer.sharedMaterial = new Material();
            C(row, "name", typeof(TextMesh)); C(row, "time", typeof(TextMesh));
        }
        var right = C(fbk, "WindowRight");
        string[] buttons = { "Back", "Reload", "Next", "Facebook" };
        for (int i = 0; i < buttons.Length; i++)
            C(right, buttons[i], typeof(SpriteRenderer), typeof(BoxCollider)).transform.position = new Vector3(-4 + 2 * i, -502, 5);
        C(right, "Countdown", typeof(GUIText));
        C(C(right, "EveryplayBox"), "Everyplay", typeof(SpriteRenderer), typeof(BoxCollider)).transform.position = new Vector3(4, -502, 5);
        var stars = C(fbk, "Stelle");
        for (int i = 1; i <= 3; i++) C(stars, "Stella" + i, typeof(SpriteRenderer), typeof(ParticleSystem));
        var warn = C(second, "WarningBK");
        C(warn, "WarningText", typeof(TextMesh), typeof(MeshRenderer));
        // The warning's Ok button, 2 above the camera.
        C(warn, "Ok", typeof(BoxCollider)).transform.position = new Vector3(0, -498, 4);
    }

    public static void Steer(float yaw, bool first)
    {
        // The joystick circle: its radius is a tenth of the screen height, and its centre is 0.15
        // of the width plus the radius from the left and 0.2 of the height plus the radius from
        // the bottom.
        float half = Screen.height * 0.1f, cx = Screen.width * 0.15f + half, cy = Screen.height * 0.2f + half;
        // The first call begins the touch two radii up and to the right of the centre and steps
        // one frame before the move.
        if (first) { Input.QueueTouches(new Touch(1, new Vector2(cx + 2 * half, cy + 2 * half), TouchPhase.Began)); Host.Step(); }
        // The angle is taken relative to the camera's yaw: a yaw equal to the camera's puts the
        // touch straight up at (cx, cy + half), and 90 degrees more puts it at (cx + half, cy).
        float a = (yaw - Camera.main.transform.eulerAngles.y) * Mathf.Deg2Rad;
        Input.QueueTouches(new Touch(1, new Vector2(cx + (float)Math.Sin(a) * half, cy + (float)Math.Cos(a) * half), TouchPhase.Moved));
    }

    /// <summary>Steers the player's car with the joystick round the waypoints until the condition holds.</summary>
    public static bool Drive(GameObject car, Func<bool> until, int frames = 3000)
    {
        // Heads first for Way[3], the origin, because the car starts behind it at z −20.
        int next = 3; bool first = true;
        for (int f = 0; f < frames; f++)
        {
            if (until()) return true;
            Vector3 to = Way[next] - car.transform.position;
            // Within 8 units of the target it takes the next waypoint in the loop: after the
            // origin comes (0, 0, 40).
            if (to.magnitude < 8) next = (next + 1) % Way.Length;
            Steer(Mathf.Atan2(to.x, to.z) * Mathf.Rad2Deg, first);
            first = false;
            // Each frame moves time on by 1/15 s.
            Host.Step(1, 1f / 15);
        }
        // Checks the condition once more after the last frame.
        return until();
    }

    public static void Fire(bool hold)
    {
        // The fire button is found by its texture; GUI rects count y from the top and mouse input
        // from the bottom, hence Screen.height − y.
        var r = GUI.Controls.First(c => c.image == World.Get<GUIcamera>("GUI Camera").fireTexture).rect;
        Input.QueueMouse(new Vector2(r.center.x, Screen.height - r.center.y), hold);
    }

    public static void Click(string name)
    {
        // Finish buttons are 3D objects seen by SecondGUI, so their world positions go through
        // that camera to reach the screen; press and release each take a frame.
        var cam = GameObject.Find("GUI Camera/SecondGUI").camera;
        Vector3 p = cam.WorldToScreenPoint(GameObject.Find(name).transform.position);
        Input.QueueMouse(p, true); Host.Step();
        Input.QueueMouse(p, false); Host.Step();
    }
}
