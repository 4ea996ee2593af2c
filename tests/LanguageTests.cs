/*
 * Checks how LanguageController on zGameControl picks its language. Start sets the system
 * language, loads a scene that only builds zGameControl, and returns the controller. A first run
 * maps the system language to a shipped code, or to en, and saves that code. A later run keeps the
 * saved code whatever the system language is.
 */
using UnityEngine;
using Xunit;

// The language (LanguageController) on zGameControl.
public class LanguageTests
{
    static LanguageController Start(SystemLanguage system)
    {
        // The system language is set before the load so the controller sees it when the scene is
        // built.
        Application.systemLanguage = system;
        Host.Scene("settings", () => World.GameControl());
        Host.LoadScene("settings");
        return World.Get<LanguageController>("zGameControl");
    }

    [Fact]
    public void FirstRunTakesTheSystemLanguageSavesItAndKeepsItAfterARestart()
    {
        World.Fresh();
        var lang = Start(SystemLanguage.Italian);

        Assert.Equal("it", lang.lang);
        Assert.Equal("it", PreviewLabs.PlayerPrefs.GetString("language"));
        Assert.Equal("Obiettivi", lang.Translate("achievements"));
        Assert.Equal("latin", lang.gameSkin.font.name);

        Host.Reset();                       // the app opens again on a phone now set to Japanese
        lang = Start(SystemLanguage.Japanese);
        Assert.Equal("it", lang.lang);
        Assert.Equal("Obiettivi", lang.Translate("achievements"));
    }

    [Fact]
    public void SystemLanguagesMapToTheShippedFilesAndTheirFonts()
    {
        var cases = new[]
        {
            new { sys = SystemLanguage.Chinese, code = "zh", font = "zh" },
            new { sys = SystemLanguage.Japanese, code = "jp", font = "jp" },
            new { sys = SystemLanguage.Spanish, code = "es", font = "latin" },
            new { sys = SystemLanguage.Portuguese, code = "pt", font = "latin" },
            new { sys = SystemLanguage.English, code = "en", font = "latin" },
            new { sys = SystemLanguage.Unknown, code = "en", font = "latin" },
            new { sys = SystemLanguage.German, code = "en", font = "latin" },   // no file for it
            new { sys = SystemLanguage.Polish, code = "en", font = "latin" },   // not Portuguese
            new { sys = SystemLanguage.Estonian, code = "en", font = "latin" }, // not Spanish
        };
        foreach (var c in cases)
        {
            // The world is made fresh for each case, so no language saved by the previous case
            // wins over the system one.
            World.Fresh();
            var lang = Start(c.sys);
            Assert.Equal(c.code, lang.lang);
            Assert.Equal(c.code, PreviewLabs.PlayerPrefs.GetString("language"));
            Assert.Equal(c.font, lang.CurrentFont().name);
            Assert.Equal(c.font, lang.gameSkin.font.name);
            string text = lang.Translate("career_complete");
            Assert.False(string.IsNullOrEmpty(text));
            lang.SetLanguage("en");
            // After switching to en, the text stays the same only when the case's code was already
            // en; any other code must translate differently.
            Assert.Equal(c.code == "en", text == lang.Translate("career_complete"));
        }
    }
}
