// Test helpers: a fresh world on the engine stand-in, the scene objects the game's scripts look
// up, and blank prefabs registered under their Resources paths.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class World
{
    public const string Closed = "http://127.0.0.1:1";

    /// <summary>Empties the world and points the prefs at a new empty folder.</summary>
    public static string Fresh()
    {
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "kart-tests", Guid.NewGuid().ToString("N"));
        Host.Reset();
        // No test asks a host off this machine: with no server started, the game's requests meet a closed loopback port.
        if (Environment.GetEnvironmentVariable("KART_SERVER") == null) Environment.SetEnvironmentVariable("KART_SERVER", Closed);
        // A new app: the game's static values start again too.
        SelezioneScript.selLivello = SelezioneScript.multiPlayerPos = SelezioneScript.adsTimer = 0;
        typeof(JoystickC).GetField("enumeratedJoysticks", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        return Application.persistentDataPath;
    }

    /// <summary>A scene object with the components, made at once (Awake runs now unless a scene is being built).</summary>
    public static GameObject Obj(string name, params Type[] components)
    {
        var go = new GameObject(name);
        foreach (var c in components) go.AddComponent(c);
        return go;
    }

    public static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        var go = Obj(name, components);
        go.transform.parent = parent.transform;
        return go;
    }

    public static T Get<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }

    /// <summary>zGameControl (prefs, language, analytics) and Load, as every scene has them.</summary>
    public static GameObject GameControl(string name = "zGameControl")
    {
        Obj("Load", typeof(SchermataRotella));
        var go = Obj(name, typeof(PrefController), typeof(LanguageController), typeof(GA_TelbeTor_Events));
        var lang = go.GetComponent<LanguageController>();
        lang.gameSkin = new GUISkin();
        lang.fonts = new[] { new Font { name = "latin" }, new Font { name = "zh" }, new Font { name = "jp" } };
        return go;
    }

    /// <summary>Blank prefabs: cars, wheels, bullets, rockets and tracks under their Resources folders.</summary>
    public static void Prefabs(int cars = 3, int wheels = 3, int bullets = 3, int tracks = 2)
    {
        for (int i = 0; i < wheels; i++) Host.Resource("Wheels/" + Id(i), Host.Prefab(Id(i)));
        for (int i = 0; i < bullets; i++) Host.Resource("Bullets/" + Id(i), Host.Prefab(Id(i)));
        Host.Resource("Rockets/0000", Host.Prefab("0000"));
        for (int i = 0; i < cars; i++) Host.Resource("RacingCars/car_" + Id(i), Host.Prefab("car_" + Id(i)));
        for (int i = 0; i < tracks; i++)
        {
            int n = i;
            Host.Resource("Tracks/Track_" + Id(i), Host.Prefab("Track_" + Id(i), g =>
            {
                var t = g.AddComponent<Track_Load>();
                t.trackName = "Track" + n;
                t.tmpPilot = Host.Prefab("pilot");
            }));
        }
    }

    public static string Id(int i) { return i.ToString().PadLeft(4, '0'); }

    /// <summary>The text of the controls drawn in the last frame.</summary>
    public static string[] Texts() { return GUI.Controls.Select(c => c.text).Where(t => !string.IsNullOrEmpty(t)).ToArray(); }

    /// <summary>Taps the first control drawn last frame whose text is the given one, and runs a frame.</summary>
    public static void Tap(string text) { Tap(GUI.Controls.First(x => x.text == text)); }

    public static void Tap(GUIControl c)
    {
        GUI.QueueTap(c.rect.center.x, c.rect.center.y);
        Host.Step();
    }
}
