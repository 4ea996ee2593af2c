/*
 * Drives the game's login screens in the garage and in settings against the server named by the
 * KART_SERVER environment variable, then checks the stored prefs, log lines and on-screen texts.
 * SendLogin types the email into field 0 and the password into field 1, then taps Send.
 * GarageLogin and SettingsLogin build on it and wait for the outcome through AccountScenes.Until.
 * The server keeps accounts across World.Fresh, so a second fresh world acts as a second device of
 * the same player. Some tests repoint KART_SERVER mid-test, through AccountScenes.Answering or
 * Nowhere, to make a request fail after it has started. Each test then checks that Host.Errors
 * stayed empty.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Accounts on the game server stand-in (login from the garage and from settings, sync, news, leaderboard).
public class AccountTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each fact, so every test starts from a fresh world and the
    /// normal server, even if the previous test left KART_SERVER pointing elsewhere.
    /// </summary>
    public AccountTests() { World.Fresh(); Environment.SetEnvironmentVariable("KART_SERVER", AccountScenes.Server); }
    /// <summary>
    /// Runs after each test and points KART_SERVER at World.Closed, so nothing later reaches the
    /// test server.
    /// </summary>
    public void Dispose() { Environment.SetEnvironmentVariable("KART_SERVER", World.Closed); }

    /// <summary>
    /// Looks up the PrefController on the named object; the NetworkRoom test passes "GameManager"
    /// because its scene puts the component there.
    /// </summary>
    static PrefController Pref(string holder = "zGameControl") { return World.Get<PrefController>(holder); }

    /// <summary>
    /// Only starts the request and does not wait; callers poll for the result themselves.
    /// </summary>
    static void SendLogin(string email, string password)
    {
        AccountScenes.Type(0, email);
        AccountScenes.Type(1, password);
        World.Tap("Send");
    }

    // A player on a new device signs in from the garage: the first time registers, the next time (another device) logs in.
    static LoginScript GarageLogin(string email, string password)
    {
        // Resetting the world first clears every saved pref, so each call behaves like a device
        // with no account stored.
        World.Fresh();
        var login = AccountScenes.Garage();
        SendLogin(email, password);
        // A successful login disables the login component; Until returns false if that never
        // happens, which fails the test.
        Assert.True(AccountScenes.Until(() => !login.enabled));
        return login;
    }

    // A known player logs in again from settings, whose fields hold the saved account.
    static void SettingsLogin(int money)
    {
        // The settings fields already hold the saved account, so only money is set before tapping
        // Send.
        AccountScenes.Settings();
        // Setting money before Send means the login carries this amount up to the server, which
        // the leaderboard and sync tests later read back.
        Pref().SetInt("my_money", money);
        World.Tap("Send");
        Assert.True(AccountScenes.Until(() => Host.Log.Contains("GA: GA_Login Logging:inApp")));
    }

    [Fact]
    public void GarageLoginRegistersANewAccountAndLogsInAKnownOne()
    {
        // A fresh address, so the first GarageLogin registers rather than logs in.
        string email = AccountScenes.NewEmail();
        GarageLogin(email, "Secret");
        Assert.Equal(email, Pref().GetString("player_email"));
        Assert.Equal("Secret", Pref().GetString("player_password"));
        Assert.Equal(email, World.Get<ascensoreScript>("Camera Ascensore").emailUtente);
        Assert.Contains("GA: GA_Login Registering:inApp", Host.Log);

        // GarageLogin wiped the prefs again, so finding the email afterwards proves it came back
        // from a login, not from the earlier run.
        GarageLogin(email, "Secret");
        Assert.Equal(email, Pref().GetString("player_email"));
        Assert.Contains("GA: GA_Login Logging:inApp", Host.Log);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void GarageLoginShowsItsErrorsAndClosesBySkipFacebookOrTheAlert()
    {
        string email = AccountScenes.NewEmail();
        // Registers the account first, so the wrong password below is tested against a known
        // email.
        GarageLogin(email, "secret");

        World.Fresh();
        var login = AccountScenes.Garage();
        SendLogin("ab", "secret");                       // email under four characters
        // Checked without waiting: the short email is rejected before any request is sent.
        Assert.Contains("Please enter a valid email and password.", World.Texts());
        SendLogin(email, "wrong");
        Assert.True(AccountScenes.Until(() => World.Texts().Contains("Wrong password, please try again.")));
        Assert.True(login.enabled);
        // The failed login saves no email.
        Assert.Equal("", Pref().GetString("player_email"));
        // Uses the email still typed in field 0.
        World.Tap("Forgot your password?");
        Assert.True(AccountScenes.Until(() => World.Texts().Contains("Password reminder sent to: \"" + email + "\"")));

        World.Tap("Skip");
        Assert.False(login.enabled);

        World.Fresh();
        login = AccountScenes.Garage();
        World.Tap(GUI.Controls.First(c => c.kind == "Button" && c.text == ""));   // the Facebook button
        Assert.False(login.enabled);
        Assert.True(World.Get<FacebookKA>("zGameControl").IsLoggedIn);
        // A Facebook login stores the literal "facebook" in place of an email.
        Assert.Equal("facebook", World.Get<ascensoreScript>("Camera Ascensore").emailUtente);

        World.Fresh();                                    // the login request fails after the check: said, and the login stays
        // Only "/" answers, with an empty body, so the check passes but the login request itself
        // fails.
        Environment.SetEnvironmentVariable("KART_SERVER", AccountScenes.Answering("/", ""));
        login = AccountScenes.Garage();
        SendLogin(email, "secret");
        Assert.True(AccountScenes.Until(() => World.Texts().Contains("No internet connection. Check your connection and try again.")));
        Assert.True(login.enabled);

        World.Fresh();                                    // another error from the server: the spinner goes too
        // The server answers /web/login with an error status, and the test expects its msg to be
        // logged and the spinner to go.
        Environment.SetEnvironmentVariable("KART_SERVER", AccountScenes.Answering("/web/login", "{\"status\":\"error\",\"msg\":\"closed\",\"error\":\"3\"}"));
        AccountScenes.Garage();
        AccountScenes.Type(0, email);
        World.Tap("Forgot your password?");               // the spinner's first showing, for a failed request
        // The reminder request fails first, which shows the spinner once before the login is sent.
        Assert.True(AccountScenes.Until(() => Host.Log.Any(l => l.StartsWith("Error downloading"))));
        SendLogin(email, "secret");
        Assert.True(AccountScenes.Until(() => Host.Log.Contains("the error is: \"closed\"")));
        // Even after an error answer the spinner must be hidden.
        Assert.False(World.Get<SchermataRotella>("Load").enabled);

        World.Fresh();
        Environment.SetEnvironmentVariable("KART_SERVER", AccountScenes.Nowhere());
        login = AccountScenes.Garage();
        SendLogin(email, "secret");
        Assert.True(AccountScenes.Until(() => World.Texts().Contains("No internet connection. Check your connection and try again.")));
        // The alert's close button is the last button drawn.
        var close = GUI.Controls.Last(c => c.kind == "Button");
        World.Tap(close);
        Assert.False(login.enabled);
        Assert.Equal("", Pref().GetString("player_email"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void SettingsLoginSignsInSkipsAndChangesTheUsername()
    {
        var login = AccountScenes.Settings();
        var menu = World.Get<settingsMenu>("Settings");
        // Skip hands control back to the settings menu without signing in.
        World.Tap("Skip");
        Assert.False(login.enabled);
        Assert.True(menu.enabled);
        // One frame lets the menu draw its labels.
        Host.Step();
        Assert.Contains("Audio", World.Texts());

        World.Fresh();
        login = AccountScenes.Settings();
        string email = AccountScenes.NewEmail();
        SendLogin(email, "Secret");
        Assert.True(AccountScenes.Until(() => Pref().GetString("player_email") == email));
        Assert.False(login.enabled);
        Assert.Equal("Secret", Pref().GetString("player_password"));
        // Registration also stores this device's identifier.
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, Pref().GetString("player_udid"));

        int money = 9000001;                              // more than any other account of the run
        SettingsLogin(money);                             // next visit logs in: the prefs go to the server

        World.Tap("Username");
        AccountScenes.Type(0, "racer");
        World.Tap("Confirm");
        // Waits for exactly one "ok" line, the server's answer to the rename.
        Assert.True(AccountScenes.Until(() => Host.Log.Count(l => l == "ok") == 1));
        var pref = Pref();
        // The leaderboard coroutine is started by hand, since nothing in this scene starts it.
        pref.StartCoroutine(pref.GCLeaderboard());
        Assert.True(AccountScenes.Until(() => pref.leaderboardText != ""));
        // Rank 1 with the new name and the uploaded money shows that both the rename and the pref
        // upload reached the server.
        Assert.StartsWith("1 - racer: " + money + "\n", pref.leaderboardText);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void LoginSyncsEncryptedPrefsAndAFirstInstallTakesTheServersOnes()
    {
        string email = AccountScenes.NewEmail();
        GarageLogin(email, "secret");                     // device A registers
        // Kept so the test can return to device A's prefs later.
        string deviceA = Application.persistentDataPath;
        Pref().SetString("Coppe", "31");
        SettingsLogin(777);                               // and logs in again: every pref goes up, encrypted
        // Logging in does not overwrite local money with the server's copy on a known device.
        Assert.Equal(777, Pref().GetInt("my_money"));

        World.Fresh();                                    // device B, first install: the connection drops before the sync
        var login = AccountScenes.Garage();
        SendLogin(email, "secret");
        // Waits for the log line that marks the sync step, then cuts the server so the sync
        // request fails.
        Assert.True(AccountScenes.Until(() => Host.Log.Any(l => l.StartsWith("nuvole"))));
        Environment.SetEnvironmentVariable("KART_SERVER", AccountScenes.Nowhere());
        // The login still closes and clears its spinner when the sync fails.
        Assert.True(AccountScenes.Until(() => !login.enabled));
        Assert.False(World.Get<SchermataRotella>("Load").enabled);
        Assert.Empty(Host.Errors);
        Environment.SetEnvironmentVariable("KART_SERVER", AccountScenes.Server);
        // Restarting the app keeps the prefs, and with the server back the next garage visit logs
        // in and pulls the account's saved prefs.
        Host.Reset();                                     // its next start logs in again and takes the account's prefs
        AccountScenes.Garage();
        Assert.True(AccountScenes.Until(() => Pref().GetInt("my_money") == 777));
        Assert.Equal("31", Pref().GetString("Coppe"));
        // The first-install sync also sets the "install" flag.
        Assert.True(Pref().GetBool("install"));

        Application.persistentDataPath = deviceA;         // device A again: its own prefs stay
        Host.Reset();
        // Back on device A, a login pushes its own money of 5 up and keeps it locally, rather than
        // taking the server's 777.
        SettingsLogin(5);
        Assert.Equal(5, Pref().GetInt("my_money"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void GarageReadsTheServersVersionSaleAndLinkNotifications()
    {
        AccountScenes.Garage();
        var pref = Pref();
        // The news request is asynchronous; a nonzero notification count marks its arrival.
        Assert.True(AccountScenes.Until(() => pref.numLocNot > 0));
        Assert.Equal("1.1", pref.serverVersion);
        Assert.Equal(2, pref.numLocNot);
        Assert.Equal(new[] { "30% off the first bullets and wheels!", "Tap to read the news" }, pref.lastNotificationText);
        Assert.Equal("NEWS" + Environment.NewLine + "New tracks", pref.lastNotificationTitle);
        Assert.Equal(new[] { "1", "2" }, pref.notType);
        Assert.Equal(3, pref.chi);                        // type 1: bullets and wheels 0 and 1 at 30% off
        Assert.Equal(30, pref.quanto);
        Assert.Equal(new[] { 0, 1 }, pref.quali);
        Assert.False(pref.tutti);
        Assert.Equal("http://www.racing.example/news", pref.urlNotification);

        string shipped = Program.InfoFile;                // news of the test's own: a newer version, type 0: every bullet free
        Program.InfoFile = Path.GetTempFileName();
        // A single type 0 entry with item_cat 1, items "A" and value 0.
        File.WriteAllText(Program.InfoFile, @"{""version"":""1.2"",""notifications"":[{""title"":""FREE"",""type"":""0"",""item_cat"":""1"",""items"":""A"",""value"":""0""}]}");
        try
        {
            World.Fresh();
            AccountScenes.Garage();
            pref = Pref();
            Assert.True(AccountScenes.Until(() => pref.numLocNot > 0));
        }
        finally { Program.InfoFile = shipped; }
        Assert.Equal("1.2", pref.serverVersion);
        // From that entry the prefs hold chi 1, quanto 100 and tutti true, so a value of 0 is read
        // as 100 off on all items.
        Assert.Equal(1, pref.chi);
        Assert.Equal(100, pref.quanto);
        Assert.True(pref.tutti);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void NetworkRoomReadsTheAccountStatusAndTheLeaderboardLines()
    {
        string email = AccountScenes.NewEmail();
        GarageLogin(email, "secret");
        Assert.Empty(Host.Errors);
        // Builds the NetworkRoom scene, whose PrefController sits on GameManager next to a
        // language controller and the analytics events.
        Host.Scene("NetworkRoom", () =>
        {
            World.Obj("Load", typeof(SchermataRotella));
            var lang = World.Obj("GameManager", typeof(PrefController), typeof(LanguageController), typeof(GA_TelbeTor_Events)).GetComponent<LanguageController>();
            lang.gameSkin = new GUISkin();
            // The language controller is given a skin and three fonts before the scene loads.
            lang.fonts = new[] { new Font(), new Font(), new Font() };
        });
        Host.LoadScene("NetworkRoom");
        var pref = Pref("GameManager");
        // An empty mpstatus means no answer yet, so the test polls until the server replies.
        Assert.True(AccountScenes.Until(() => pref.mpstatus != ""));
        Assert.Equal("ok", pref.mpstatus);

        pref.StartCoroutine(pref.GCLeaderboard());
        Assert.True(AccountScenes.Until(() => pref.leaderboardText != ""));
        // The text ends each entry with a newline; trimming it first avoids an empty last element.
        string[] lines = pref.leaderboardText.TrimEnd('\n').Split('\n');
        Assert.InRange(lines.Length, 1, 10);
        // Each line must read "rank - name: score" with ranks counting up from 1.
        for (int i = 0; i < lines.Length; i++) Assert.Matches("^" + (i + 1) + " - .*: [0-9]+$", lines[i]);
        pref.StartCoroutine(pref.GCLeaderboard());        // the connection drops after the check: the spinner goes
        Environment.SetEnvironmentVariable("KART_SERVER", AccountScenes.Nowhere());
        // A longer timeout of 90, because the failed request takes a while to give up.
        Assert.True(AccountScenes.Until(() => !World.Get<SchermataRotella>("Load").enabled, 90));
        Assert.Empty(Host.Errors);
        Environment.SetEnvironmentVariable("KART_SERVER", AccountScenes.Server);

        pref.SetString("player_password", "wrong");       // a stale password reads back the server's message
        // Cleared so the wait below sees only the fresh answer.
        pref.mpstatus = "";
        pref.StartCoroutine(pref.MultiplayerFromDB());
        Assert.True(AccountScenes.Until(() => pref.mpstatus != ""));
        Assert.Equal("wrong password", pref.mpstatus);
        Assert.Empty(Host.Errors);
    }
}
