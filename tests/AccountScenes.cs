// Helpers for the account tests: the game server stand-in served from this process on a free
// loopback port, KART_SERVER pointing the game at it, and the objects the login scripts look up.
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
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

    /// <summary>A server answering the connection check with "ok", this path with this body, and any other with 404.</summary>
    public static string Answering(string path, string body)
    {
        string at = Nowhere();
        var listener = new HttpListener();
        listener.Prefixes.Add(at + "/");
        listener.Start();
        new Thread(() =>
        {
            while (true)
            {
                var c = listener.GetContext();
                string asked = c.Request.Url.AbsolutePath;
                if (asked != path && asked != "/checkconnection.html") c.Response.StatusCode = 404;
                byte[] reply = Encoding.UTF8.GetBytes(asked == path ? body : "ok");
                c.Response.OutputStream.Write(reply, 0, reply.Length);
                c.Response.Close();
            }
        }) { IsBackground = true }.Start();
        return at;
    }

    public static string NewEmail() { return "u" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@mail.test"; }

    /// <summary>Runs frames until the condition holds, pacing them so real HTTP answers within the game's timeouts.</summary>
    public static bool Until(Func<bool> condition, int maxFrames = 1500)
    {
        for (int i = 0; i < maxFrames; i++)
        {
            if (condition()) return true;
            Host.Step();
            Thread.Sleep(15);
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

    /// <summary>The whole garage (GarageScene) for a player with no email: ascensoreScript.Start opens the login.</summary>
    public static LoginScript Garage()
    {
        GarageScene.Register();
        SelezioneScript.selLivello = 0;
        Host.LoadScene(GarageScene.Name);
        Host.Step();
        return GarageScene.Lift.GetComponent<LoginScript>();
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
