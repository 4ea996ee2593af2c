using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Jobs 5-9: accounts on the game server stand-in (login from the garage and from settings, sync, news, leaderboard).
public class AccountTests : IDisposable
{
    public AccountTests() { World.Fresh(); Environment.SetEnvironmentVariable("KART_SERVER", AccountScenes.Server); }
    public void Dispose() { Environment.SetEnvironmentVariable("KART_SERVER", null); }

    static PrefController Pref(string holder = "zGameControl") { return World.Get<PrefController>(holder); }

    static void SendLogin(string email, string password)
    {
        AccountScenes.Type(0, email);
        AccountScenes.Type(1, password);
        World.Tap("Send");
    }

    // A player on a new device signs in from the garage: the first time registers, the next time (another device) logs in.
    static LoginScript GarageLogin(string email, string password)
    {
        World.Fresh();
        var login = AccountScenes.Garage();
        SendLogin(email, password);
        Assert.True(AccountScenes.Until(() => !login.enabled));
        return login;
    }

    [Fact]
    public void GarageLoginRegistersANewAccountAndLogsInAKnownOne()
    {
        string email = AccountScenes.NewEmail();
        GarageLogin(email, "secret");
        Assert.Equal(email, Pref().GetString("player_email"));
        Assert.Equal("secret", Pref().GetString("player_password"));
        Assert.Equal(email, World.Get<ascensoreScript>("Camera Ascensore").emailUtente);
        Assert.Contains("GA: GA_Login Registering:inApp", Host.Log);

        GarageLogin(email, "secret");
        Assert.Equal(email, Pref().GetString("player_email"));
        Assert.Contains("GA: GA_Login Logging:inApp", Host.Log);
        Assert.Empty(AccountScenes.Errors());
    }

    [Fact]
    public void GarageLoginShowsItsErrorsAndClosesBySkipFacebookOrTheAlert()
    {
        string email = AccountScenes.NewEmail();
        GarageLogin(email, "secret");

        World.Fresh();
        var login = AccountScenes.Garage();
        SendLogin("ab", "secret");                       // email under four characters
        Assert.Contains("Please enter a valid email and password.", World.Texts());
        SendLogin(email, "wrong");
        Assert.True(AccountScenes.Until(() => World.Texts().Contains("Wrong password, please try again.")));
        Assert.True(login.enabled);
        Assert.Equal("", Pref().GetString("player_email"));
        World.Tap("Forgot your password?");
        Assert.True(AccountScenes.Until(() => World.Texts().Contains("Password reminder sent to: \"" + email + "\"")));

        World.Tap("Skip");
        Assert.False(login.enabled);

        World.Fresh();
        login = AccountScenes.Garage();
        World.Tap(GUI.Controls.First(c => c.kind == "Button" && c.text == ""));   // the Facebook button
        Assert.False(login.enabled);
        Assert.True(World.Get<FacebookKA>("zGameControl").IsLoggedIn);
        Assert.Equal("facebook", World.Get<ascensoreScript>("Camera Ascensore").emailUtente);

        World.Fresh();
        Environment.SetEnvironmentVariable("KART_SERVER", AccountScenes.Nowhere());
        login = AccountScenes.Garage();
        SendLogin(email, "secret");
        Assert.True(AccountScenes.Until(() => World.Texts().Contains("No internet connection. Check your connection and try again.")));
        var close = GUI.Controls.Last(c => c.kind == "Button");
        World.Tap(close);
        Assert.False(login.enabled);
        Assert.Equal("", Pref().GetString("player_email"));
        Assert.Empty(AccountScenes.Errors());
    }

    [Fact]
    public void SettingsLoginSignsInSkipsAndChangesTheUsername()
    {
        var login = AccountScenes.Settings();
        var menu = World.Get<settingsMenu>("Settings");
        World.Tap("Skip");
        Assert.False(login.enabled);
        Assert.True(menu.enabled);
        Host.Step();
        Assert.Contains("Audio", World.Texts());

        World.Fresh();
        login = AccountScenes.Settings();
        string email = AccountScenes.NewEmail();
        SendLogin(email, "secret");
        Assert.True(AccountScenes.Until(() => Pref().GetString("player_email") == email));
        Assert.False(login.enabled);

        Host.LoadScene("settings");                       // next visit: the fields hold the saved account
        login = World.Get<LoginSettings>("Settings");
        Pref().SetInt("my_money", 9000000 + new System.Random().Next(999999));
        int money = Pref().GetInt("my_money");
        Host.Step();
        World.Tap("Send");                                // logs in: the prefs go to the server
        Assert.True(AccountScenes.Until(() => Host.Log.Contains("GA: GA_Login Logging:inApp")));

        World.Tap("Username");
        AccountScenes.Type(0, "racer");
        World.Tap("Confirm");
        Assert.True(AccountScenes.Until(() => Host.Log.Count(l => l == "ok") == 1));
        var pref = Pref();
        pref.StartCoroutine(pref.GCLeaderboard());
        Assert.True(AccountScenes.Until(() => pref.leaderboardText != ""));
        Assert.StartsWith("1 - racer: " + money + "\n", pref.leaderboardText);
        Assert.Empty(AccountScenes.Errors());
    }
}
