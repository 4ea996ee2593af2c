// The start: does what the Unity player does for the game's first scene, "Start", and no more.
// It builds the scene's objects with the game's classes (blank placeholders for the art), runs
// frames at 30 per second until the game asks for "garege_ascensore", and prints what the game
// logs and the labels it draws.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class StartScene
{
    /// <summary>Registers the "Start" scene: intro on the main camera, loading screen, game control.</summary>
    public static void Register()
    {
        Host.Scene("Start", () =>
        {
            var cam = new GameObject("Main Camera") { tag = "MainCamera" };
            cam.AddComponent<Camera>();
            cam.AddComponent<AudioSource>();
            var intro = cam.AddComponent<IntroScript>();
            intro.logoTelbeTor = new Texture2D(1, 1) { name = "logo" };
            intro.logoBeldedor = new Texture2D(1, 1) { name = "logo2" };
            intro.yeahSound = new AudioClip { name = "yeah" };

            var load = new GameObject("Load");
            var screen = load.AddComponent<LoadScreen>();
            screen.loadTexture = new Texture[] { new Texture2D(1, 1) { name = "load0" }, new Texture2D(1, 1) { name = "load1" } };
            load.AddComponent<GoogleAdsExample>();
            load.AddComponent<SchermataRotella>().rotella = new Texture2D(1, 1) { name = "spinner" };

            var game = new GameObject("zGameControl");
            game.AddComponent<PrefController>();
            var lang = game.AddComponent<LanguageController>();
            lang.gameSkin = new GUISkin();
            lang.fonts = new[] { new Font { name = "latin" }, new Font { name = "zh" }, new Font { name = "jp" } };
            game.AddComponent<GA_TelbeTor_Events>();
        });
        Host.Scene("garege_ascensore", () => { });
    }

    /// <summary>Runs frames at 30 per second until the garage is asked for (or the limit passes).</summary>
    public static bool Run(Action<int> eachFrame = null, int maxFrames = 900)
    {
        Host.LoadScene("Start");
        for (int f = 0; f < maxFrames; f++)
        {
            if (Host.LoadRequests.Contains("garege_ascensore")) return true;
            Host.Step();
            if (eachFrame != null) eachFrame(f);
        }
        return Host.LoadRequests.Contains("garege_ascensore");
    }
}

static class Program
{
    static int Main()
    {
        Host.Reset();
        Host.Echo = true;
        StartScene.Register();
        var seen = new HashSet<string>();
        bool loaded = StartScene.Run(f =>
        {
            foreach (var c in GUI.Controls.Where(c => c.kind == "Label" && !string.IsNullOrEmpty(c.text)))
                if (seen.Add(c.text)) Console.WriteLine("[frame " + f + "] label: " + c.text);
        });
        Console.WriteLine(loaded ? "The game asked for \"garege_ascensore\": the start is done." : "The game did not leave the start scene.");
        return loaded ? 0 : 1;
    }
}
