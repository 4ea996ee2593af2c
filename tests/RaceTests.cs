/*
 * Drives the single-player race scene end to end. Each test loads it with RaceScene.Load and
 * advances simulated frames with Host.Step or Host.StepUntil. Almost every StepUntil wait is
 * asserted true, so a condition not reached within its frame limit fails the test. Tests then
 * check the gameController, the car scripts, the HUD controls and the saved prefs. Fights are
 * staged by freezing cars with rigidbody constraints, placing them by hand and disabling a
 * computer car's component so it stays where it is put.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The single-player race (gameController, the car scripts, the HUD on GUI Camera).
public class RaceTests
{
    /// <summary>
    /// The player's car is the object that carries the current drive script.
    /// </summary>
    static GameObject Player(gameController gc) { return gc.currDriveScript.gameObject; }

    [Fact]
    public void ARaceRunsFromTheTrafficLightsRoundTheWaypoints()
    {
        var gc = RaceScene.Load();
        var player = Player(gc);
        var lights = GameObject.Find("TrafficLights");
        // The first car's grid slot, compared below to show the car has not moved while the lights
        // are on.
        Vector3 grid = gc.positions[0].transform.position;
        Host.Step(45);                                   // 1.5 s: lights on, cars held on the grid
        Assert.True(lights.renderer.enabled);
        // A texture offset of (0.5, 0.5) on the lights' material is the frame expected at this
        // point.
        Assert.Equal(new Vector2(.5f, .5f), lights.renderer.material.GetTextureOffset("_MainTex"));
        Assert.Equal(grid, gc.positions[0].transform.position);
        // PauseGUI is absent before gc.start and present after it, so the start is bracketed from
        // both sides.
        Assert.Null(GameObject.Find("PauseGUI"));
        Assert.True(Host.StepUntil(() => gc.start, 120));
        Assert.NotNull(GameObject.Find("PauseGUI"));
        var cam = Camera.main.transform;
        Assert.Equal(player.transform.position + new Vector3(-4, 6, -4), cam.position);   // the camera has moved back to its play place

        float fastest = 0;
        // turn keeps the front wheel model's rotation from the previous frame, so each frame's
        // change can be measured. forward and back count only frames where currentSpeed is above
        // 1, so a wheel at rest is not scored either way.
        var wheel = gc.currCarControl.wheelsModels[0]; var turn = wheel.localRotation; int forward = 0, back = 0;
        Assert.True(RaceScene.Drive(player, () =>
        {
            fastest = Mathf.Max(fastest, player.rigidbody.velocity.magnitude);
            // The rotation since the last frame is applied to the wheel's up vector. A positive z
            // means the wheel's top moved towards the car's front.
            if (gc.currCarControl.currentSpeed > 1) { if ((Quaternion.Inverse(turn) * wheel.localRotation * Vector3.up).z > 0) forward++; else back++; }
            turn = wheel.localRotation;
            return gc.currDriveScript.lap >= 1;
        }));
        Assert.True(forward > 100 && back == 0, forward + " " + back);   // each frame the wheel's top rolls forward
        Assert.Equal(25, gc.monetePG);                    // the coin on the grid
        Assert.True(fastest > gc.currCarControl.topSpeed / 3.44f + 3);   // the sprint pad pushed past top speed
        Assert.True(gc.currDriveScript.lapTime[0] > 10);
        // The camera keeps the same offset from the car after a full lap, so it follows the player
        // through the race.
        Assert.Equal(player.transform.position + new Vector3(-4, 6, -4), cam.position);

        // Steps here are 1/15 s, so 1500 frames give the computer cars up to 100 s of race time.
        Assert.True(Host.StepUntil(() => gc.positions.All(p => p.lap >= 1), 1500, 1f / 15));   // the computer cars lap too
        Assert.All(gc.positions, p => Assert.True(p.bestLap > 10));
        // Eight more frames, about half a second, run before the standings are read.
        Host.Step(8, 1f / 15);
        // positions must be sorted by race position, so entry i holds position i + 1. Lap counts
        // must never rise further down the list.
        for (int i = 0; i < 5; i++) Assert.Equal(i + 1, gc.positions[i].position);
        for (int i = 1; i < 5; i++) Assert.True(gc.positions[i - 1].lap >= gc.positions[i].lap);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void LapsCountOnlyInWaypointOrderAndGoingBackWarns()
    {
        var gc = RaceScene.Load();
        Host.StepUntil(() => gc.start, 150);
        var me = gc.currDriveScript;
        // Each visit is one frame on waypoint w (Way is indexed from 0) and one frame away from it
        // at (20, 0, 20), so every visit is a separate arrival.
        foreach (int w in new[] { 4, 2, 3, 4, 1, 2, 1 })        // way001 skipped, then way002 back to way001
        {
            me.transform.position = RaceScene.Way[w - 1]; Host.Step();
            me.transform.position = new Vector3(20, 0, 20); Host.Step();
        }
        // Visiting 4 before 1, and later stepping back from 2 to 1, leaves the lap count at zero.
        Assert.Equal(0, me.lap);
        // The warning label is drawn with the GUIcamera's own wrongWayStyle.
        Assert.Same(World.Get<GUIcamera>("GUI Camera").wrongWayStyle, GUI.Controls.First(c => c.text == "WRONG WAY!").style);
        // 65 frames is about 2.2 s, after which the warning must be gone.
        Host.Step(65);
        Assert.DoesNotContain("WRONG WAY!", World.Texts());
        // Going on in order with 3 and then 4, two frames each, completes the lap.
        foreach (int w in new[] { 3, 4 }) { me.transform.position = RaceScene.Way[w - 1]; Host.Step(2); }
        Assert.Equal(1, me.lap);
        Assert.True(me.lapTime[0] > 0);
    }

    [Fact]
    public void HeldFireOverheatsAndBulletsSmokeExplodeAndRespawnTheCarAhead()
    {
        // numero_uccisioni is seeded at 9, so the one kill below is the tenth.
        var gc = RaceScene.Load(1, p => p.SetInt("numero_uccisioni", 9));
        Host.StepUntil(() => gc.start, 150);
        var me = gc.currDriveScript.gameObject; var target = gc.positions.First(p => !p.mine);
        target.enabled = false;
        // Both cars face +z with identity rotation. The target sits 8 units straight ahead (z 20
        // against 12), in the player's line of fire.
        foreach (var car in new[] { me, target.gameObject }) { car.rigidbody.constraints = RigidbodyConstraints.FreezeAll; car.transform.rotation = Quaternion.identity; }
        me.transform.position = new Vector3(10, 0, 12); target.transform.position = new Vector3(10, 0, 20);
        var hp = target.GetComponent<health>(); var gun = me.GetComponent<ShootControl>();
        // smoke(i) tells whether the i-th child of the target's Smoke object is active.
        System.Func<int, bool> smoke = i => target.transform.Find("Smoke").GetChild(i).gameObject.activeSelf;
        RaceScene.Fire(true);
        Assert.True(Host.StepUntil(() => hp.currentHp <= 40, 60));
        // At 40 health or less, the last three smoke children are on and the first two are off.
        Assert.Equal(new[] { false, false, true, true, true }, Enumerable.Range(0, 5).Select(smoke));
        Assert.True(Host.StepUntil(() => hp.respawning, 30));
        Assert.False(target.transform.Find("CarModel").gameObject.activeSelf);
        // After the explosion the car model is hidden and every smoke child is off.
        Assert.DoesNotContain(true, Enumerable.Range(0, 5).Select(smoke));
        Assert.True(gc.prefScript.GetBool("unleash_hell"));       // the tenth kill
        Assert.True(Host.StepUntil(() => gun.overHeat, 60));
        // The Weapons audio play count does not change over 10 overheated frames, so no shot fires
        // while the gun is too hot.
        int shots = me.transform.Find("Weapons").audio.Played.Count;
        Host.Step(10);
        Assert.Equal(shots, me.transform.Find("Weapons").audio.Played.Count);
        RaceScene.Fire(false);
        Assert.True(Host.StepUntil(() => !gun.overHeat, 90));
        // By the time the gun has cooled, the target is back from respawning with 100 health.
        Assert.False(hp.respawning);
        Assert.Equal(100, hp.currentHp);
        Assert.False(GameObject.Find("GUI Camera").GetComponent<GUIcamera>().neverFire);

        // The pause button is matched by its image. The single Host.Step lets the pause menu draw
        // its buttons before they are tapped.
        World.Tap(GUI.Controls.First(c => c.image == World.Get<GUIcamera>("GUI Camera").pauseTexture));
        Assert.Equal(0, Time.timeScale);
        Host.Step();
        // Tapping Music ON turns music off, both in the pref and in the main camera's volume.
        World.Tap("Music ON");
        Assert.False(gc.prefScript.GetBool("music"));
        Assert.Equal(0, Camera.main.audio.volume);
        World.Tap("Resume");
        Assert.Equal(1, Time.timeScale);

        // the car put back 1.5 above the blast falls on the track and finishes; the kills are kept at the player's finish
        foreach (var car in new[] { me, target.gameObject }) car.rigidbody.constraints = RigidbodyConstraints.None;
        // With its component enabled and constraints cleared, the target drops below y 0.5 within
        // 30 frames.
        target.enabled = true;
        Assert.True(Host.StepUntil(() => target.transform.position.y < 0.5f, 30));
        Assert.True(Host.StepUntil(() => target.finished, 1500, 1f / 15));
        Assert.True(RaceScene.Drive(me, () => gc.currDriveScript.finished));
        // One frame after the player finishes, the saved kill count is 10.
        Host.Step();
        Assert.Equal(10, gc.prefScript.GetInt("numero_uccisioni"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ComputerCarsShootThePlayerWhoseDeathsCount()
    {
        // numero_morti is seeded at 9, so one death makes the tenth.
        var gc = RaceScene.Load(prefs: p => p.SetInt("numero_morti", 9));
        var me = gc.currDriveScript.gameObject; var cpu = gc.positions.First(p => !p.mine).transform;
        var hp = me.GetComponent<health>();
        // Up to 600 frames (20 s) for a computer car to pass z = 8.
        Assert.True(Host.StepUntil(() => cpu.position.z > 8, 600));      // past the finish line, before way001
        // On every frame the player is put 8 units in front of that car, until the player's health
        // reports respawning.
        Assert.True(Host.StepUntil(() => { me.transform.position = cpu.position + cpu.forward * 8; return hp.respawning; }, 90));
        Assert.True(gc.prefScript.GetBool("zombie"));              // the tenth death
    }

    [Fact]
    public void AComputerCarsKillIsNotThePlayers()
    {
        var gc = RaceScene.Load();
        Host.StepUntil(() => gc.start && Time.time > 5, 300);
        var cpus = gc.positions.Where(p => !p.mine).ToArray(); var shooter = cpus[0]; var target = cpus[1];
        target.enabled = false;                                    // every computer car drew the player's bullets, "Bullets/0000"
        // XOR takes FreezePositionY out of FreezeAll, so the target can move only vertically.
        shooter.rigidbody.constraints = RigidbodyConstraints.FreezeAll; target.rigidbody.constraints = RigidbodyConstraints.FreezeAll ^ RigidbodyConstraints.FreezePositionY;   // it falls back after its respawn
        target.transform.position = new Vector3(0, 0, 20); target.transform.rotation = Quaternion.identity;
        var hp = target.GetComponent<health>();
        // explodedWhile puts the shooter back at (0, 0, 5) facing +z on each call, 15 units behind
        // the target at z = 20. It returns whether respawning equals held.
        System.Func<bool, bool> explodedWhile = held => { shooter.transform.position = new Vector3(0, 0, 5); shooter.transform.rotation = Quaternion.identity; return hp.respawning == held; };
        // Each kill waits for respawning to clear (200 frames of 1/40 s, 5 s) and then to be set
        // again (400 frames, 10 s).
        for (int kill = 0; kill < 2; kill++)                      // held in place, not sent back as a stuck car; the second kill is an extra bullet's
            Assert.True(Host.StepUntil(() => explodedWhile(false), 200, 1f / 40) && Host.StepUntil(() => explodedWhile(true), 400, 1f / 40));
        Assert.True(GameObject.Find(shooter.name + "-BulletPool").transform.childCount > 1);   // the pool of one ran dry: extra bullets were made
        // uccisioni stays 0, so kills made by a computer car are not added to the player's count.
        Assert.Equal(0, gc.uccisioni);
    }
}
