using System.Linq;
using IxdaRen.SwiftShadows;
using UnityEngine;
using Xunit;

// The touch joystick, cameras and spinners, physics helpers, visual helpers.
public class SmallComponentsTests
{
    /// <summary>
    /// Builds a touch for finger 0 unless another finger is given; the swipe test uses the
    /// four-argument constructor instead, to also pass the finger's delta.
    /// </summary>
    static Touch T(float x, float y, TouchPhase phase, int finger = 0) { return new Touch(finger, new Vector2(x, y), phase); }

    /// <summary>The on-screen joystick: 1024x768, so the pad is 153.6 px square at (153.6, 153.6).</summary>
    static JoystickC Joystick(bool touchPad = false)
    {
        // The pad spans 153.6 to 307.2 px on both axes, centred at 230.4. One unit of position is
        // half the pad, 76.8 px, so a finger 38.4 px from the centre reads 0.5.
        World.Fresh();
        var go = new GameObject("Joystick") { tag = "joystick" };
        go.SetActive(false);                          // Awake waits for the settings
        go.AddComponent<GUITexture>().texture = new Texture2D(1, 1);
        var js = go.AddComponent<JoystickC>();
        // fadeGUI is on so the touch pad case can read the texture's alpha as it changes.
        js.touchPad = touchPad; js.fadeGUI = true;
        go.SetActive(true);
        // One frame lets the component finish its start-up before any touch is queued.
        Host.Step();
        return js;
    }

    /// <summary>
    /// Compares by distance with a 0.001 tolerance, because clamped and scaled positions are
    /// floats; on failure the message shows both vectors.
    /// </summary>
    static void Near(Vector2 expected, Vector2 actual) { Assert.True((expected - actual).magnitude < 1e-3f, expected + " != " + actual); }

    /// <summary>
    /// Queues the touches for the next frame and runs that frame; with no arguments it runs a frame
    /// with no fingers at all.
    /// </summary>
    static void Touch(params Touch[] t) { Input.QueueTouches(t); Host.Step(); }

    [Fact]
    public void JoystickFollowsAFingerOnThePadAndResetsOnRelease()
    {
        var js = Joystick();
        // 268.8 is 38.4 px right of the 230.4 centre, so 38.4 / 76.8 = 0.5, and y on the centre
        // reads 0.
        Touch(T(268.8f, 230.4f, TouchPhase.Began));
        Assert.True(js.isFingerDown);
        Assert.Equal(0.5f, js.position.x, 3);
        Assert.Equal(0f, js.position.y, 3);
        // (500, 100) lies far outside the pad on both axes, so the reading clamps to (1, -1)
        // instead of growing.
        Touch(T(500f, 100f, TouchPhase.Moved));
        Near(new Vector2(1f, -1f), js.position);
        Touch(T(500f, 100f, TouchPhase.Ended));
        Assert.False(js.isFingerDown);
        Assert.Equal(Vector2.zero, js.position);
        Host.Step();
        Touch(T(268.8f, 230.4f, TouchPhase.Began));   // the pad is where it was
        Assert.Equal(0.5f, js.position.x, 3);
        // An empty frame ends the earlier finger; the assertions below show the joystick released
        // and centred even though the next touch lands off the pad.
        Touch();
        Touch(T(20f, 20f, TouchPhase.Began));         // outside the pad
        Assert.False(js.isFingerDown);
        Assert.Equal(Vector2.zero, js.position);
    }

    [Fact]
    public void JoystickDeadZoneNormalizeTapsAndTouchPadFade()
    {
        var js = Joystick();
        js.deadZone = new Vector2(0.2f, 0.2f);
        // 238.08 is 7.68 px above centre, which is 0.1 and inside the 0.2 dead zone, so y reads 0
        // while x keeps 0.5.
        Touch(T(268.8f, 238.08f, TouchPhase.Began));  // 0.5, 0.1
        Near(new Vector2(0.5f, 0f), js.position);
        // With normalize on, the range beyond the dead zone is stretched back over 0 to 1: (0.5 -
        // 0.2) / (1 - 0.2) = 0.375.
        js.normalize = true;
        Touch(T(268.8f, 238.08f, TouchPhase.Stationary));
        Assert.Equal(0.375f, js.position.x, 3);
        Assert.Equal(1, js.tapCount);
        Touch(T(268.8f, 238.08f, TouchPhase.Ended));
        Touch(T(268.8f, 238.08f, TouchPhase.Began));  // within 0.3 s
        Assert.Equal(2, js.tapCount);
        Touch(T(268.8f, 238.08f, TouchPhase.Ended));
        // Twelve frames, about 0.4 s if a frame is a thirtieth of a second as the 4.7 s note
        // further down implies, outlast the tap window and clear the count.
        Host.Step(12);
        Assert.Equal(0, js.tapCount);
        Touch(T(268.8f, 238.08f, TouchPhase.Began));
        Assert.Equal(1, js.tapCount);

        // A touch pad is nearly transparent while idle and brighter while touched, and its first
        // touch becomes the origin for later moves.
        var pad = Joystick(touchPad: true);
        var gui = pad.GetComponent<GUITexture>();
        Assert.Equal(0.025f, gui.color.a, 3);
        Touch(T(200f, 200f, TouchPhase.Began));
        Assert.Equal(0.15f, gui.color.a, 3);
        // From the origin at (200, 200), +38.4 and -19.2 px give 38.4 / 76.8 = 0.5 and -19.2 /
        // 76.8 = -0.25, the same 76.8 px per unit as the fixed pad.
        Touch(T(238.4f, 180.8f, TouchPhase.Moved));  // half a pad width right, a quarter down
        Near(new Vector2(0.5f, -0.25f), pad.position);
        Touch(T(238.4f, 180.8f, TouchPhase.Ended));
        Assert.Equal(0.025f, gui.color.a, 3);
        Assert.Equal(Vector2.zero, pad.position);
    }

    /// <summary>
    /// Camera.main finds a camera by the MainCamera tag, so Click and any component using the main
    /// camera need this object.
    /// </summary>
    static GameObject MainCamera(Vector3 at)
    {
        var cam = World.Obj("Main Camera", typeof(Camera));
        cam.tag = "MainCamera";
        cam.transform.position = at;
        return cam;
    }

    /// <summary>
    /// Projects a world point through the main camera, then sends a press and a release there on
    /// separate frames, so a component sees a whole click.
    /// </summary>
    static void Click(Vector3 world)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(world);
        Input.QueueMouse(p, true); Host.Step();
        Input.QueueMouse(p, false); Host.Step();
    }

    [Fact]
    public void CamerasOrbitShadowsFollowAndSpinnersTurnAndPauseOnTap()
    {
        World.Fresh();
        var target = World.Obj("Car");
        target.transform.position = new Vector3(0, 0, 0);
        // Turning the car 90 degrees points its forward along +x, which the shadow's up vector is
        // checked against below.
        target.transform.rotation = Quaternion.Euler(0, 90, 0);
        var shadow = World.Child(target, "Shadow", typeof(BlobShadowController));
        var orbit = World.Obj("Orbit", typeof(CameraClass));
        orbit.transform.position = new Vector3(0, 0, -10);
        orbit.GetComponent<CameraClass>().target = target.transform;
        var spin = World.Obj("Spin", typeof(MC_AutoRotate));
        spin.GetComponent<MC_AutoRotate>().rotation = new Vector3(0, 45, 0);
        MainCamera(new Vector3(0, 1, -10));
        var pilot = World.Obj("Pilot", typeof(Animation), typeof(BoxCollider));
        pilot.GetComponent<Animation>().AddClip(new AnimationClip(), "idle1");
        var rotator = pilot.AddComponent<AutoRotateObject>();

        // Nine 0.1 s frames make 0.9 s; at 100 degrees a second the orbit turns 90 degrees around
        // the car, from (0, 0, -10) to (-10, 0, 0), and then faces +x toward it.
        Host.Step(9, 0.1f);
        Assert.True(Vector3.Distance(new Vector3(-10, 0, 0), orbit.transform.position) < 0.01f);  // 100 degrees a second
        Assert.True(Vector3.Angle(orbit.transform.forward, Vector3.right) < 0.1f);
        Assert.Equal(new Vector3(0, 8.246965f, 0), shadow.transform.position);
        Assert.True(Vector3.Angle(shadow.transform.forward, Vector3.down) < 0.1f);
        Assert.True(Vector3.Angle(shadow.transform.up, Vector3.right) < 0.1f);
        // 45 degrees a second for 0.9 s gives 40.5.
        Assert.Equal(40.5f, spin.transform.eulerAngles.y, 1);
        Assert.True(pilot.GetComponent<Animation>().IsPlaying("idle1"));
        Assert.Equal(WrapMode.Loop, pilot.GetComponent<Animation>().GetClip("idle1").wrapMode);
        // 54 degrees in 0.9 s means 60 degrees a second, the same rate the reversed check below
        // relies on.
        Assert.Equal(54f, pilot.transform.eulerAngles.y, 1);

        Click(pilot.transform.position);              // pauses
        float y = pilot.transform.eulerAngles.y;
        Host.Step(5, 0.1f);
        Assert.Equal(y, pilot.transform.eulerAngles.y, 2);
        // The miss is checked at once, with no frames between, so the angle must be exactly where
        // the pause left it.
        Click(new Vector3(5, 0, 0));                  // a miss changes nothing
        Assert.Equal(y, pilot.transform.eulerAngles.y, 2);
        Click(pilot.transform.position);              // turns the other way
        y = pilot.transform.eulerAngles.y;
        Host.Step(5, 0.1f);
        // Direction -1 at 60 degrees a second for 0.5 s takes 30 degrees off.
        Assert.Equal(y - 30f, pilot.transform.eulerAngles.y, 1);
        Assert.Equal(-1, rotator.dir);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void SwipesMoveTheCameraBetweenStopsAndAStillFingerRounds()
    {
        World.Fresh();
        var cam = World.Obj("Cam", typeof(provaCamera)).GetComponent<provaCamera>();
        // With maxTrasl 3 the stops run from 0 to 2.
        cam.speed = 10; cam.maxTrasl = 3;
        // The fourth argument is the finger's delta: 60 px counts as a swipe, while the 40 px one
        // below does not.
        var left = new Touch(0, new Vector2(500, 300), TouchPhase.Moved, new Vector2(-60, 0));
        var slow = new Touch(0, new Vector2(500, 300), TouchPhase.Moved, new Vector2(-40, 0));
        var right = new Touch(0, new Vector2(500, 300), TouchPhase.Moved, new Vector2(60, 0));
        Touch(left); Touch(left); Touch(left); Touch(slow);
        Assert.Equal(2, cam.trasl);                   // stops at maxTrasl-1; a slow swipe does not count
        // An empty frame ends the finger, and 60 frames let the camera settle at stop 2.
        Touch(); Host.Step(60);
        Assert.Equal(2f, cam.transform.position.z, 2);
        Assert.Equal(new Vector2(310, 110), new Vector2(cam.transform.position.x, cam.transform.position.y));
        Touch(right); Touch(right); Touch(right);
        Assert.Equal(0, cam.trasl);                   // never below 0
        Touch(T(500, 300, TouchPhase.Stationary));    // the camera is still near 1.1: it stops at 1
        Assert.Equal(1, cam.trasl);
        Assert.True(cam.tocco);
    }

    static GameObject Body(string name, Vector3 at, string tag = "Untagged", float mass = 1000f)
    {
        var go = World.Obj(name, typeof(Rigidbody), typeof(BoxCollider));
        go.tag = tag;
        go.transform.position = at;
        go.rigidbody.mass = mass; go.rigidbody.useGravity = false;
        return go;
    }

    static GameObject Zone(string name, Vector3 at, float size, params System.Type[] scripts)
    {
        var go = World.Obj(name, typeof(BoxCollider));
        go.transform.position = at;
        go.GetComponent<BoxCollider>().isTrigger = true;
        go.GetComponent<BoxCollider>().size = Vector3.one * size;
        foreach (var s in scripts) go.AddComponent(s);
        return go;
    }

    [Fact]
    public void PlayerCarIsBoostedBySprintPadsAndHiddenObjectsReturnAfterTheTunnel()
    {
        World.Fresh();
        // Starting at z -3 at 10 m/s, the car's box first overlaps the 1 m pad at z -1, within the
        // three 0.1 s frames below.
        var car = Body("Player car", new Vector3(0, 0, -3), "Player");
        car.rigidbody.velocity = new Vector3(0, 0, 10);
        Zone("Sprint", Vector3.zero, 1, typeof(Sprint));
        var scenery = World.Obj("Scenery", typeof(MeshRenderer));
        World.Child(scenery, "Tree", typeof(MeshRenderer));
        // The tunnel box spans z 15 to 25. The scenery and its child Tree are hidden while the car
        // is inside and shown again once it leaves, so the second wait runs past 25 plus the car's
        // half length.
        Zone("Tunnel", new Vector3(0, 0, 20), 10, typeof(DisableObjects)).GetComponent<DisableObjects>().theObject = scenery;

        Host.Step(3, 0.1f);
        Assert.Equal(17f, car.rigidbody.velocity.z, 3);        // 7000 impulse on 1000 kg
        Host.StepUntil(() => car.transform.position.z > 15, 100, 0.05f);
        Assert.All(scenery.GetComponentsInChildren<Renderer>(), r => Assert.False(r.enabled));
        Host.StepUntil(() => car.transform.position.z > 26, 100, 0.05f);
        Assert.All(scenery.GetComponentsInChildren<Renderer>(), r => Assert.True(r.enabled));
        Assert.Empty(Host.Errors);
    }

    /// <summary>Ten frames of a paused game (time scale 0, as the HUD's pause sets it), then one 0.1 s frame.</summary>
    static void PauseThenStep() { Time.timeScale = 0; Host.Step(10); Time.timeScale = 1; Host.Step(1, 0.1f); }

    [Fact]
    public void DragOpposesLocalVelocityLiftGrowsWithSpeedAndOnlyPlayersAreBoosted()
    {
        World.Fresh();
        var car = Body("car", Vector3.zero, mass: 100f);
        car.transform.rotation = Quaternion.Euler(0, 90, 0);  // forward is +x
        car.AddComponent<AerodynamicResistance>();
        car.rigidbody.velocity = new Vector3(10, 0, 1);      // 10 forward, 1 sideways (left)
        Host.Step(1, 0.1f);
        // forward: -2*0.5*100 = -100 N, sideways: -2*3*1 = -6 N, over 100 kg for 0.1 s
        Assert.Equal(9.9f, car.rigidbody.velocity.x, 3);
        Assert.Equal(0.994f, car.rigidbody.velocity.z, 3);
        // Ten frames at time scale 0 add no drag. The 0.1 s step then takes 2 * 0.5 * 9.9² * 0.1 /
        // 100 = 0.098 off 9.9.
        PauseThenStep();
        Assert.Equal(9.802f, car.rigidbody.velocity.x, 3);   // one step's drag, not one per paused frame

        World.Fresh();
        var plane = Body("plane", Vector3.zero, mass: 10f);
        World.Child(plane, "Wing", typeof(Wing)).GetComponent<Wing>().liftCoefficient = 0.5f;
        plane.rigidbody.velocity = new Vector3(0, 0, 10);
        Host.Step(1, 0.1f);
        Assert.Equal(0.5f, plane.rigidbody.velocity.y, 3);  // 0.5*100 N over 10 kg for 0.1 s
        PauseThenStep();
        // The second step's lift matches the squared speed including the climb, 10² + 0.5² =
        // 100.25: 0.5 * 100.25 * 0.1 / 10 = 0.501, so the total is about 1.001.
        Assert.Equal(1.001f, plane.rigidbody.velocity.y, 3);

        World.Fresh();
        // Untagged rather than Player, so the sprint pad beside it must leave it still.
        var other = Body("AI car", new Vector3(0, 0, -1), "Untagged");
        Zone("Sprint", Vector3.zero, 1, typeof(Sprint));
        Host.Step(2, 0.1f);
        Assert.Equal(Vector3.zero, other.rigidbody.velocity);
    }

    [Fact]
    public void ComputerCarFiresAtPlayersInItsZoneOnlyOnceDrivingAfterFiveSeconds()
    {
        var gc = RaceScene.Load();
        // The first entry that is not the player's own car is a computer car.
        var ai = gc.positions.First(p => !p.mine);
        var shoot = ai.GetComponent<ShootControl>();
        var player = gc.currDriveScript.gameObject;
        var rock = World.Obj("rock", typeof(BoxCollider));
        ai.transform.position = new Vector3(100, 0, 100);   // off the track, away from other triggers
        // Moves a body onto the car's Weapons point, inside its firing zone, or far off, and runs
        // a frame so the trigger enter or exit is handled.
        System.Action<GameObject, bool> put = (g, inside) => { g.transform.position = inside ? ai.transform.Find("Weapons").position : new Vector3(-100, 0, -100); Host.Step(); };

        put(player, true);                              // the lights are still on
        Assert.False(shoot.inputShoot);
        put(player, false);
        // Waits up to 150 frames for the start lights to end and the car's driving script to be
        // enabled.
        Assert.True(Host.StepUntil(() => ai.enabled, 150));
        put(player, true);                              // driving, but before 5 s of play
        Assert.False(shoot.inputShoot);
        put(player, false);
        // Past 5 s of play, the checks below change one condition at a time.
        Host.StepUntil(() => Time.time > 5, 30);
        ai.enabled = false;
        put(player, true);                              // not driving
        Assert.False(shoot.inputShoot);
        put(player, false);
        ai.enabled = true;
        put(rock, true);                                // not a player
        Assert.False(shoot.inputShoot);
        put(player, true);
        Assert.True(shoot.inputShoot);
        put(player, false);                             // the rock is still inside
        // Once a player has turned firing on, it stays on while the zone holds anything and goes
        // off only when it is empty.
        Assert.True(shoot.inputShoot);
        put(rock, false);
        Assert.False(shoot.inputShoot);
        Assert.Empty(Host.Errors);
    }

    static GameObject Billboard(Vector2 scale)
    {
        var go = World.Obj("Billboard", typeof(MeshRenderer));
        go.renderer.sharedMaterial = new Material { mainTextureScale = scale };
        go.AddComponent<pubblicita>();
        return go;
    }

    [Fact]
    public void VisualHelpersCycleScaleFollowQualityAndShowSpinnerAndStatus()
    {
        World.Fresh();
        var board = Billboard(new Vector2(0.5f, 0.5f));
        var fx = World.Obj("Fire", typeof(ParticleSystem));
        // An x scale of 2 doubles the particle start values asserted below, for example delay 1 to
        // 2 and gravity 0.5 to 1.
        fx.transform.localScale = new Vector3(2, 1, 1);
        fx.particleSystem.startDelay = 1; fx.particleSystem.gravityModifier = 0.5f;
        fx.AddComponent<resizeParticles>();
        var cam = MainCamera(Vector3.zero);
        var effects = cam.AddComponent<EffectController>();
        effects.glowEffect = cam.AddComponent<GlowEffectThreshold_26>();
        effects.glowEffect.enabled = false;
        cam.AddComponent<SS_CameraEvents>();
        World.Obj("Car", typeof(SwiftShadow));
        World.Obj("0", typeof(Valori)).GetComponent<Valori>().vel = 50;
        var bar = World.Obj("Stats", typeof(gestione_stats_wheel));
        World.Child(bar, "Vel_Root").transform.localScale = new Vector3(2, 1, 1);
        var spinner = World.Obj("Load", typeof(SchermataRotella)).GetComponent<SchermataRotella>();
        spinner.rotella = new Texture2D(1, 1);

        // The first frame runs start-up. The status text and spinner are switched on only after
        // it, and the next frame draws them.
        Host.Step();
        UM_ExampleStatusBar.text = "Connected";
        spinner.enabled = true;
        Host.Step();
        var status = GUI.Controls.Single(c => c.text == "Connected");
        // A 50 px strip at the bottom (768 - 50 = 718), 30 px short of the 1024 width.
        Assert.Equal(new Rect(0, 718, 994, 50), status.rect);
        Assert.Equal(TextAnchor.MiddleRight, status.style.alignment);
        Assert.Equal(0.8f, GUI.Controls.Single(c => c.kind == "Button" && c.rect == new Rect(0, 0, 1024, 768)).color.a, 3);
        // The spinner is 0.14 of the width, 143.36 px, centred: (1024 - 143.36) / 2 = 440.32 and
        // (768 - 143.36) / 2 = 312.32.
        Assert.Equal(new Rect(440.32f, 312.32f, 143.36f, 143.36f), GUI.Controls.Single(c => c.image == spinner.rotella).rect);
        Assert.Equal(new Vector3(2, 2, 0), new Vector3(fx.particleSystem.startDelay, fx.particleSystem.startSize, fx.particleSystem.startRotation));
        Assert.Equal(10f, fx.particleSystem.startSpeed);
        Assert.Equal(1f, fx.particleSystem.gravityModifier);
        Assert.Equal(1f, bar.transform.Find("Vel_Root").localScale.x);
        Assert.True(effects.glowEffect.enabled);
        var shadows = SS_ShadowManager.Instance;
        // Two frames have run, so two pre-cull calls from the main camera, with the single
        // SwiftShadow visible.
        Assert.Equal(2, shadows.PreCullCount);
        Assert.Same(cam.camera, shadows.LastCamera);
        Assert.Equal(1, shadows.VisibleShadowCount);

        Host.Step(140);                               // 4.7 s
        Assert.True(spinner.enabled);
        Assert.NotEqual(Vector2.zero, board.renderer.material.mainTextureOffset);
        // Ten more frames pass about 5 s, when the spinner turns itself off; from the next frame
        // its texture is no longer drawn.
        Host.Step(10);
        Assert.False(spinner.enabled);
        Host.Step();
        Assert.DoesNotContain(GUI.Controls, c => c.image == spinner.rotella);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void BillboardPanelsRunRightToLeftOnOddRowsAndEffectsFollowQuality()
    {
        World.Fresh();
        var board = Billboard(new Vector2(0.5f, 0.5f));
        var cam = MainCamera(Vector3.zero);
        var effects = cam.AddComponent<EffectController>();
        effects.motionBlur = cam.AddComponent<MotionBlurEdge>();
        effects.colorCorrection = cam.AddComponent<ColorCorrectionEffect>();
        var stops = new System.Collections.Generic.List<Vector2>();
        Vector2 last = Vector2.zero;
        // Up to 600 frames of 0.1 s, ending early once five panel stops are seen.
        for (int i = 0; i < 600 && stops.Count < 5; i++)
        {
            Host.Step(1, 0.1f);
            Vector2 o = board.renderer.material.mainTextureOffset;
            Assert.True((o - last).magnitude <= 0.1001f);   // slides, a frame's time at most
            // Rounding to the nearest half finds the panel an offset is on. A stop is recorded
            // only when the offset sits on that panel and differs from the last stop.
            var panel = new Vector2(Mathf.Round(o.x * 2) / 2, Mathf.Round(o.y * 2) / 2);
            if ((o - panel).magnitude < 1e-4f && (stops.Count == 0 || stops.Last() != panel)) stops.Add(panel);
            last = o;
        }
        // x runs 0 to 0.5 on the first row and back from 0.5 to 0 on the second, then the cycle
        // returns to the origin.
        Assert.Equal(new[] { Vector2.zero, new Vector2(0.5f, 0), new Vector2(0.5f, 0.5f), new Vector2(0, 0.5f), Vector2.zero }, stops);

        try
        {
            // Simple turns both effects off and Fantastic turns them back on; the finally restores
            // Good so later tests start from it.
            QualitySettings.currentLevel = QualityLevel.Simple;
            Host.Step();
            Assert.False(effects.motionBlur.enabled || effects.colorCorrection.enabled);
            QualitySettings.currentLevel = QualityLevel.Fantastic;
            Host.Step();
            Assert.True(effects.motionBlur.enabled && effects.colorCorrection.enabled);
        }
        finally { QualitySettings.currentLevel = QualityLevel.Good; }
    }

    static GameObject Piece(GameObject parent, Vector3 at, Mesh mesh, string texture, bool shown = true)
    {
        var go = World.Child(parent, texture, typeof(MeshFilter), typeof(MeshRenderer));
        go.transform.localPosition = at;
        go.GetComponent<MeshFilter>().sharedMesh = mesh;
        go.renderer.sharedMaterial = new Material(Shader.Find("Diffuse")) { mainTexture = new Texture2D(4, 4) { name = texture } };
        go.renderer.enabled = shown;
        return go;
    }

    [Fact]
    public void ChildMeshesAreCombinedIntoOneAtlasedMeshAndTheOriginalGoes()
    {
        World.Fresh();
        // One triangle whose uvs cover the whole texture.
        var quad = new Mesh { vertices = new[] { Vector3.zero, Vector3.right, Vector3.up }, uv = new[] { Vector2.zero, new Vector2(1, 0), new Vector2(0, 1) }, triangles = new[] { 0, 1, 2 } };
        var props = World.Obj("Props");
        props.transform.position = new Vector3(10, 0, 0);
        Piece(props, new Vector3(1, 0, 0), quad, "a");
        Piece(props, new Vector3(0, 2, 0), quad, "b");
        // The hidden piece is left out: only six vertices come out.
        Piece(props, new Vector3(0, 0, 5), quad, "hidden", false);
        props.AddComponent<OptimizedCombineChildren>();
        Host.Step();

        // The original parent is destroyed; the new object takes its name and its (10, 0, 0)
        // position.
        Assert.Null(GameObject.Find("Props"));
        var combined = GameObject.Find("Combined Props Mesh");
        Mesh m = combined.GetComponent<MeshFilter>().sharedMesh;
        Assert.Equal(new Vector3(10, 0, 0), combined.transform.position);
        // Vertices are in the combined object's space: a at local (1, 0, 0) gives x 1, 2, 1, and b
        // at (0, 2, 0) gives y 2, 2, 3.
        Assert.Equal(new[] { 1f, 2f, 1f, 0f, 1f, 0f }, m.vertices.Select(v => v.x));
        Assert.Equal(new[] { 0f, 0f, 1f, 2f, 2f, 3f }, m.vertices.Select(v => v.y));
        Assert.Equal(new[] { 0f, 0.5f, 0f, 0.5f, 1f, 0.5f }, m.uv.Select(v => v.x));    // a left, b right
        // b's indices are shifted past a's three vertices.
        Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, m.triangles);
        // Two 4 px textures side by side make an 8 px wide atlas.
        Assert.Equal(8, combined.renderer.sharedMaterial.mainTexture.width);
        Assert.Equal(new[] { 0f, 1f, 0f }, quad.uv.Select(v => v.x));                // the shared mesh is untouched
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void EachSubMeshTakesItsOwnSlotScaleIsKeptAndUntexturedMeshesStay()
    {
        World.Fresh();
        var two = new Mesh { vertices = new[] { Vector3.zero, Vector3.right, Vector3.up }, uv = new[] { Vector2.zero, new Vector2(1, 0), new Vector2(0, 1) } };
        // Two sub-meshes over the same three vertices, the second wound the other way.
        two.SetTriangles(new[] { 0, 1, 2 }, 0); two.SetTriangles(new[] { 2, 1, 0 }, 1);
        var props = World.Obj("Props");
        props.transform.localScale = new Vector3(2, 2, 2);
        var p = Piece(props, new Vector3(1, 0, 0), two, "a");
        // Sub-mesh 0 draws with texture a and sub-mesh 1 with texture b.
        p.renderer.sharedMaterials = new[] { p.renderer.sharedMaterial, new Material(Shader.Find("Diffuse")) { mainTexture = new Texture2D(4, 4) { name = "b" } } };
        // An Unlit material with no texture; this piece stays a separate mesh with its uvs
        // unchanged.
        Piece(props, Vector3.zero, two, "plain").renderer.sharedMaterial = new Material(Shader.Find("Unlit")) { name = "plain" };
        props.AddComponent<OptimizedCombineChildren>();
        Host.Step();

        var made = Object.FindObjectsOfType<MeshFilter>();
        var atlased = made.Single(f => f.renderer.sharedMaterial.name != "plain");
        Mesh m = atlased.sharedMesh;
        Assert.Equal(new[] { 0f, 0.5f, 0f, 0.5f, 1f, 0.5f }, m.uv.Select(v => v.x));    // a left, b right
        // Sub-mesh 1 gets its own vertex copies, 3 to 5, so their uvs can point at b; 2, 1, 0
        // becomes 5, 4, 3.
        Assert.Equal(new[] { 0, 1, 2, 5, 4, 3 }, m.triangles);
        // The parent's scale of 2 is kept: vertex (1, 0, 0) of the piece at local (1, 0, 0) lands
        // at 2 * (1 + 1) = 4.
        Assert.Equal(new Vector3(4, 0, 0), atlased.transform.TransformPoint(m.vertices[1]));
        Assert.Equal(new[] { 0f, 1f, 0f }, made.Single(f => f.renderer.sharedMaterial.name == "plain").sharedMesh.uv.Select(v => v.x));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AJoystickSceneLoadedAgainRelaysAFingerToItsNewJoysticks()
    {
        World.Fresh();
        // Registers a scene builder that runs on each load of "pads".
        Host.Scene("pads", () =>
        {
            foreach (float x in new[] { 0f, 500f })   // two pads, 500 px apart
            {
                var go = World.Obj("Pad" + x, typeof(GUITexture), typeof(JoystickC));
                go.tag = "joystick"; go.guiTexture.texture = new Texture2D(1, 1); go.guiTexture.pixelInset = new Rect(x, 0, 0, 0);
            }
        });
        Host.LoadScene("pads");
        Host.Step();
        // Loading a second time checks that the joysticks made by the reload receive touches.
        Host.LoadScene("pads");
        Host.Step();
        // Ordering by name puts Pad0 before Pad500, so index 0 is the left pad.
        var pads = Object.FindObjectsOfType<JoystickC>().OrderBy(j => j.name).ToArray();
        Touch(T(230.4f, 230.4f, TouchPhase.Began, 1));   // on the left pad
        Assert.True(pads[0].isFingerDown);
        // Finger 1 moves by 500 px, the pads' spacing, onto the same spot of the right pad.
        Touch(T(730.4f, 230.4f, TouchPhase.Moved, 1));   // onto the right pad, which takes the finger from the left one
        Assert.True(pads[1].isFingerDown);
        Assert.False(pads[0].isFingerDown);
        Assert.Empty(Host.Errors);
    }
}
