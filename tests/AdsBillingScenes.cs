// Scene builders for the ads and billing tests: the objects LoadScreen, GoogleAdsExample,
// UnityAdsTest, UM_BillingExample and the track selection (chooseLvl, the shop's caller) look up.
using System.Collections.Generic;
using UnityEngine;
using Prefs = PreviewLabs.PlayerPrefs;

static class AdsBillingScenes
{
    /// <summary>zGameControl and Load, with the loading screen and the ads wrapper on Load.</summary>
    public static LoadScreen LoadObjects()
    {
        World.GameControl();
        var load = GameObject.Find("Load");
        var screen = load.AddComponent<LoadScreen>();
        screen.loadTexture = new Texture[] { new Texture2D(1, 1), new Texture2D(1, 1), new Texture2D(1, 1) };
        screen.customStyle = new GUIStyle();
        load.AddComponent<GoogleAdsExample>();
        load.GetComponent<SchermataRotella>().rotella = new Texture2D(1, 1);
        return screen;
    }

    /// <summary>Prefs a player has after the first run (what Blanker writes that these scenes read).</summary>
    public static void Player(int money)
    {
        Prefs.SetInt("my_money", money);
        Prefs.SetString("Coppe", "00");
        Prefs.SetString("Piste_Sbloccate", "10");
        Prefs.SetBool("music", true);
        Prefs.SetBool("sound", true);
    }

    /// <summary>The track selection scene with the shop (Unibill) and the rewarded video (UnityAds).</summary>
    public static void ChooseTrack()
    {
        World.Prefabs(tracks: 2);
        foreach (GameObject t in Resources.LoadAll("Tracks/", typeof(GameObject))) t.GetComponent<Track_Load>().vincita = new[] { 300, 200, 100 };
        Host.Scene("chooseTrack", () =>
        {
            LoadObjects();
            Shop();
            World.Obj("UnityAds", typeof(UnityAdsTest));
            var box = World.Obj("AchievementBox", typeof(achievementsGUI));
            World.Child(box, "AchievementLabel", typeof(GUITexture));
            World.Child(box, "AchievementText", typeof(GUIText));
            World.Obj("ExitTubo"); World.Obj("lucchetto"); World.Obj("omino");
            var tv = World.Obj("Tv", typeof(AudioSource));
            foreach (var n in new[] { "schermo", "Star_1", "Star_2", "Star_3" })
                World.Child(tv, n, typeof(MeshRenderer)).GetComponent<MeshRenderer>().sharedMaterial = new Material();
            World.Child(tv, "staticTv", typeof(MeshRenderer), typeof(AudioSource));
            World.Child(tv, "B_DX"); World.Child(tv, "B_SX");
            var cam = World.Obj("Main Camera", typeof(Camera), typeof(AudioSource));
            var lvl = cam.AddComponent<chooseLvl>();
            lvl.customStyle = new GUISkin();
            lvl.star_Gold = new Material(); lvl.star_Shit = new Material();
            lvl.audioGame = new[] { new AudioClip(), new AudioClip() };
            lvl.iconTexture = new Texture[] { new Texture2D(1, 1), new Texture2D(1, 1), new Texture2D(1, 1) };
        });
    }

    static void Shop()
    {
        var shop = World.Obj("Unibill", typeof(AudioSource)).AddComponent<UM_BillingExample>();
        shop.IAPSkin = new GUISkin();
        shop.background = new Texture2D(1, 1);
        shop.caselle = new Texture[] { new Texture2D(1, 1), new Texture2D(1, 1), new Texture2D(1, 1), new Texture2D(1, 1) };
        shop.inappProds = new List<UM_BillingExample.InAppProds>(); // an empty list, as Unity's serializer leaves it
    }

    /// <summary>The first button drawn last frame in the given style.</summary>
    public static GUIControl Button(GUIStyle style)
    {
        return GUI.Controls.Find(c => c.kind == "Button" && c.style == style);
    }
}
