// Helpers for the account tests: the game server stand-in served from this process on a free
// loopback port, KART_SERVER pointing the game at it, and the objects the login scripts look up.
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

static class AccountScenes
{
    static string server;

    /// <summary>The base URL of the server stand-in, started once for the test run.</summary>
    public static string Server
    {
        get
        {
            if (server != null) return server;
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Program.Start(port);
            return server = "http://127.0.0.1:" + port;
        }
    }

    /// <summary>A loopback base where nothing listens: every request fails at once, as without a connection.</summary>
    public static string Nowhere()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return "http://127.0.0.1:" + port;
    }

    /// <summary>The scripts' errors, less the one a partial garage makes: AjaxCall's last step refreshes a GarageGUI that is not built.</summary>
    public static string[] Errors()
    {
        return Host.Errors.Where(e => !(Application.loadedLevelName == "garege_ascensore" && e is NullReferenceException && e.StackTrace.Contains("AjaxCall")))
                          .Select(e => e.ToString()).ToArray();
    }

    public static string NewEmail() { return "u" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@mail.test"; }

    /// <summary>Runs frames until the condition holds, pacing them so real HTTP answers within the game's timeouts.</summary>
    public static bool Until(Func<bool> condition, int maxFrames = 1500)
    {
        for (int i = 0; i < maxFrames; i++)
        {
            if (condition()) return true;
            Host.Step();
            Thread.Sleep(5);
        }
        return condition();
    }

    /// <summary>Types into the n-th text field drawn last frame and runs a frame.</summary>
    public static void Type(int n, string text)
    {
        var c = GUI.Controls.Where(x => x.kind == "TextField").ElementAt(n);
        GUI.QueueText(c.rect.center.x, c.rect.center.y, text);
        Host.Step();
    }

    /// <summary>
    /// The garage ("garege_ascensore") as the login sees it: zGameControl with Facebook, Load, the GUI camera,
    /// and the elevator camera with ascensoreScript and LoginScript (login open, as ascensoreScript.Start leaves it
    /// for a player with no email). The elevator script is built only as far as its Awake looks; its frames and the
    /// garage behind it (SelectGarage, GarageGUI) are the garage tests' scene, so the garage camera here is kept
    /// out of the scene and PrefController finds no GarageGUI to refresh at the end of a login.
    /// </summary>
    public static LoginScript Garage()
    {
        World.Prefabs(cars: 2, wheels: 2, bullets: 2, tracks: 2);
        Host.Scene("garege_ascensore", () =>
        {
            World.GameControl().AddComponent<FacebookKA>();
            var gui = World.Obj("GUI Camera", typeof(Camera));
            foreach (var n in new[] { "WebViewFB", "WebViewWWW", "WebViewMoreGames", "Unibill" }) World.Obj(n);
            var cam = World.Obj("Camera Ascensore", typeof(Camera), typeof(AudioSource), typeof(ascensoreScript), typeof(LoginScript));
            World.Child(cam, "Camera_Prova", typeof(Camera));
            var lift = World.Child(cam, "ascensore");
            foreach (var n in new[] { "bottone_1", "bottone_2", "bottone_3" }) World.Child(lift, n, typeof(MeshRenderer));
            foreach (var n in new[] { "Notifiche", "Facebook", "Store" })
                World.Child(World.Child(lift, n + "Text", typeof(TextMesh)), n + "TextBg", typeof(TextMesh));
            var count = World.Child(World.Child(World.Child(lift, "bottone_notifiche"), "notifiche", typeof(MeshRenderer)), "NumeroNotiche", typeof(TextMesh));
            World.Child(count, "NumeroNotificheBg", typeof(TextMesh));

            var asc = cam.GetComponent<ascensoreScript>();
            asc.enabled = false;
            asc.guiCamObj = gui;
            asc.asceCam = cam.GetComponent<Camera>();
            asc.sfondo = World.Obj("sfondo").transform;
            asc.musica = new[] { cam.GetComponent<AudioSource>() };
            asc.clicc = new[] { new AudioClip() };
            asc.rootCamera = Host.Prefab("CameraCenter", g => g.AddComponent<SelectGarage>()).GetComponent<SelectGarage>();
            var login = cam.GetComponent<LoginScript>();
            login.pulsanti = new GUISkin();
            login.sfondo = login.marchio = login.triangolo = new Texture2D(1, 1);
        });
        Host.LoadScene("garege_ascensore");
        Host.Step();
        return World.Get<LoginScript>("Camera Ascensore");
    }

    /// <summary>The settings scene with its login open: settingsMenu, LoginSettings and Achievements on one object.</summary>
    public static LoginSettings Settings()
    {
        World.Prefabs(cars: 2, wheels: 2, bullets: 2, tracks: 2);
        Host.Resource("Music/song_0", new AudioClip { name = "song_0" });
        SelezioneScript.selLivello = 0;                   // the elevator opens the settings with 0 (a race leaves 2 or 3)
        Host.Scene("settings", () =>
        {
            World.GameControl();
            World.Obj("AchievementBox");
            World.Obj("Unibill");
            World.Obj("Main Camera", typeof(Camera)).tag = "MainCamera";
            var go = World.Obj("Settings", typeof(AudioSource), typeof(settingsMenu), typeof(LoginSettings), typeof(Achievements));
            var skin = new GUISkin();
            var menu = go.GetComponent<settingsMenu>();
            menu.pulsanti = skin;
            menu.sfondo = menu.bianco = new Texture2D(1, 1);
            menu.click = new AudioClip();
            var login = go.GetComponent<LoginSettings>();
            login.pulsanti = skin;
            login.marchio = login.triangolo = new Texture2D(1, 1);
            go.GetComponent<Achievements>().customSkin = skin;
        });
        Host.LoadScene("settings");
        Host.Step();
        return World.Get<LoginSettings>("Settings");
    }
}
