/*
 * Builds a zGameControl with World.GameControl in a scene loaded after World.Prefabs registers
 * cars, wheels, bullets and tracks, then checks PrefController on it. Blanker sizes its default
 * strings from those resources, so the counts passed to Prefabs set the string lengths asserted.
 * Host.Reset followed by a fresh Settings shows which values persist.
 */
using UnityEngine;
using Xunit;

// The preferences (PrefController).
public class PreferencesTests
{
    static PrefController Settings()
    {
        // Three cars, four wheels, two bullets and two tracks fix the sizes of the default
        // strings.
        World.Prefabs(cars: 3, wheels: 4, bullets: 2, tracks: 2);
        Host.Scene("settings", () => World.GameControl());
        Host.LoadScene("settings");
        return World.Get<PrefController>("zGameControl");
    }

    [Fact]
    public void BlankerWritesEveryDefaultSizedFromResourcesAndTheyOutliveARestart()
    {
        World.Fresh();
        var pref = Settings();
        pref.Blanker();

        Assert.Equal(100, pref.GetInt("my_money"));
        Assert.Equal("car_0000", pref.GetString("car_selected"));
        // One character for each car, with only the first unlocked; Coppe and Piste_Sbloccate have
        // one character for each track, and the wheel and bullet strings are four and two long.
        Assert.Equal("100", pref.GetString("PG_Sbloccati"));
        Assert.Equal("00", pref.GetString("Coppe"));
        Assert.Equal("10", pref.GetString("Piste_Sbloccate"));
        Assert.Equal("2000", pref.GetString("car_0002_Wheels"));
        Assert.Equal("20", pref.GetString("car_0002_Bullets"));
        Assert.Equal("2220000000", pref.GetString("multiplayer_bars"));
        Assert.False(pref.GetBool("rocstar"));
        Assert.True(pref.GetBool("music"));
        Assert.Equal(0, pref.GetInt("numero_morti"));
        Assert.True(pref.HasKey("Track1_Career_Record"));
        Assert.Equal("en", pref.GetString("language"));

        pref.SetInt("my_money", 4321);
        Host.Reset();                       // the app is closed and opened again
        pref = Settings();
        Assert.Equal(4321, pref.GetInt("my_money"));
        // After the restart user_name reads guest, although Blanker is not called again.
        Assert.Equal("guest", pref.GetString("user_name"));
    }

    [Fact]
    public void WheelAndBulletChoicesAreReadAndWrittenPerCar()
    {
        World.Fresh();
        var pref = Settings();
        pref.Blanker();
        pref.SetString("car_0001_Wheels", "1120");
        pref.SetString("car_0001_Bullets", "12");

        // The chosen wheel is the position of the 2 in the car's string, so 1120 gives 2, and a
        // (Clone) suffix on the name is accepted; the bullet string 12 gives 1, and car_0000's
        // default 2000 gives 0.
        Assert.Equal(2, pref.CarsChosenWheelRead("car_0001(Clone)"));
        Assert.Equal(1, pref.CarsBulletRead("car_0001"));
        Assert.Equal(0, pref.CarsChosenWheelRead("car_0000"));
        // The strings of the first n cars, each followed by a slash.
        Assert.Equal("2000/1120/2000/", pref.CarWheelUlocked(3));
        Assert.Equal("20/12/", pref.CarBulletUnlocked(2));

        // One digit for each car.
        pref.UnlockCar(new[] { 1, 0, 1 });
        Assert.Equal("101", pref.GetString("PG_Sbloccati"));
    }

    [Fact]
    public void EncryptedTextDecryptsBack()
    {
        World.Fresh();
        var pref = Settings();
        string secret = pref.EncryptString("my_money_0123_250");
        Assert.NotEqual("my_money_0123_250", secret);
        Assert.Equal("my_money_0123_250", pref.DecryptString(secret));
    }

    [Fact]
    public void TheInstallIsReportedOnce()
    {
        World.Fresh();
        var pref = Settings();
        // The first call reports the install and returns true; the second returns false, and only
        // one Installed line is logged.
        Assert.True(pref.prefSystem());
        Assert.False(pref.prefSystem());
        Assert.Single(Host.Log, l => l.Contains("Installed"));
    }
}
