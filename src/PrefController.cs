/*
 * Keeps the game's saved settings in the PreviewLabs PlayerPrefs store, which is aliased over
 * Unity's own class, builds the default values used to reset them, and talks to a web backend from
 * WWW coroutines. Awake loads prefab lists in some scenes and starts the notification fetch.
 * Blanker writes every default and flushes once. AjaxCall logs in and, on a "login" reply, uploads
 * the encrypted prefs and may write the server's values back. While a request runs, the shared
 * rotellaScrpt component is enabled, and each exit path disables it. Parsed notifications fill the
 * public promo fields.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;
using PreviewLabs;
using System.Security.Cryptography;
using System.IO;
using System.Text;
using System;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class PrefController : MonoBehaviour {
/// <summary>
/// Filled by Resources.LoadAll only in the garage and settings scenes. prefStrings and prefFloat
/// read their Length and elements, so the number of prefabs sets the width of the unlock strings
/// and the set of record keys.
/// </summary>
public GameObject[] loadWheels, loadRockets, loadBullet, loadCars, loadTracks;
GA_TelbeTor_Events gaEvent;
/// <summary>
/// tipoPromo, chi, quanto, quali and tutti hold the result of the last LocalNotifications call.
/// numLocNot is the notification count from the last successful LocalNotes fetch.
/// </summary>
public int tipoPromo, chi, quanto, numLocNot;
public int[] quali;
public bool tutti;
public string serverVersion;
/// <summary>
/// Allocated only once, on the first successful LocalNotes fetch, which fattoStringa guards.
/// LocalNotificationsText writes it slot by slot at notificaID.
/// </summary>
public string[] lastNotificationText;
public string lastNotificationTitle, loginerror;
/// <summary>
/// fattoStringa stays true for the life of the component. notificaID advances once per
/// LocalNotificationsText call and is not reset in this class.
/// </summary>
bool fattoStringa;
int notificaID;

	/// <summary>
	/// Sets up by scene name. In the garage it also caches GarageGUI, which AjaxCall later uses to
	/// refresh, and starts LocalNotes.
	/// </summary>
	void Awake () {
	loginerror = string.Empty;
	langScript = GetComponent<LanguageController>();
	gaEvent = GetComponent<GA_TelbeTor_Events>();
    
        // The prefab arrays are loaded only here. Calling prefStrings or prefFloat in another
        // scene uses whatever the arrays already hold.
        if(Application.loadedLevelName == "garege_ascensore" || Application.loadedLevelName == "settings") {
            loadWheels = Resources.LoadAll<GameObject> ("Wheels/");
            loadRockets = Resources.LoadAll<GameObject> ("Rockets/");
            loadBullet = Resources.LoadAll<GameObject> ("Bullets/");
            loadCars = Resources.LoadAll<GameObject> ("RacingCars/");
            loadTracks = Resources.LoadAll<GameObject> ("Tracks/");
        }

        // Every scene except "_Loader" must contain an object named "Load" with a
        // SchermataRotella. Otherwise Find returns null and GetComponent throws.
        if(Application.loadedLevelName != "_Loader") {
            rotellaScrpt = GameObject.Find("Load").GetComponent<SchermataRotella>();
            rotellaScrpt.enabled = false;
        }

        if(Application.loadedLevelName == "garege_ascensore") {
            garageGuiScrpt = GameObject.Find("GUI Camera").GetComponent<GarageGUI>();
            StartCoroutine(LocalNotes());
        }

        // The "Versione" key is forced to "1.1" on every Awake, which is the same value
        // prefStrings uses as the default.
        if(GetString("Versione") != "1.1")
            SetString("Versione", "1.1");
	}

    /// <summary>
    /// Unity calls this after a new scene loads. The cached rotellaScrpt belonged to the old scene,
    /// so it is looked up again before any coroutine enables it.
    /// </summary>
    void OnLevelWasLoaded() {

        // Same rule as in Awake: every scene except "_Loader" needs a "Load" object, or this
        // lookup throws.
        if(Application.loadedLevelName != "_Loader") {
            rotellaScrpt = GameObject.Find("Load").GetComponent<SchermataRotella>();
            rotellaScrpt.enabled = false;
        }

        // Entering "NetworkRoom" fetches the multiplayer status right away, without the write
        // flag.
        if(Application.loadedLevelName == "NetworkRoom") {
            StartCoroutine(MultiplayerFromDB());
        }
    }

    /// <summary>
    /// Each setter writes and then flushes by default. Passing false lets a caller batch many
    /// writes and flush once, as AjaxCall does when it applies server prefs and then calls IlFlush.
    /// </summary>
    public void SetString(string name, string value, bool flush = true) {
        PlayerPrefs.SetString(name, value);
        if(flush) PlayerPrefs.Flush();
    }

    public void SetInt(string name, int value, bool flush = true) {
        PlayerPrefs.SetInt(name, value);
        if(flush) PlayerPrefs.Flush();
    }

    public void SetFloat(string name, float value, bool flush = true) {
        PlayerPrefs.SetFloat(name, value);
        if(flush) PlayerPrefs.Flush();
    }

    public void SetBool(string name, bool value, bool flush = true) {
        PlayerPrefs.SetBool(name, value);
        if(flush) PlayerPrefs.Flush();
    }

    /// <summary>
    /// The getters pass the key straight to the store with no fallback value, so a missing key
    /// returns the library's default.
    /// </summary>
    public string GetString(string name) {
        return PlayerPrefs.GetString(name);
    }

    public int GetInt(string name) {
        return PlayerPrefs.GetInt(name);
    }

    public float GetFloat(string name) {
        return PlayerPrefs.GetFloat(name);
    }

    public bool GetBool(string name) {
        return PlayerPrefs.GetBool(name);
    }

    public bool HasKey(string name) {
        return PlayerPrefs.HasKey(name);
    }

    /// <summary>
    /// Returns true only when the "install" flag is false, then stores true. Calls after that
    /// return false until Blanker resets the flag. AjaxCall depends on this: the first call decides
    /// whether server prefs overwrite local ones.
    /// </summary>
    public bool prefSystem() {
        bool justInstalled = false;
        if(!PlayerPrefs.GetBool("install")) {
            gaEvent.GA_OpenApp("Installed");
            justInstalled = true;
            PlayerPrefs.SetBool("install", justInstalled);
        }
        return justInstalled;
    }

    /// <summary>
    /// Builds the default string prefs, whose keys AjaxCall also uses to pick the type of synced
    /// values. Unlock strings hold one character per prefab. With 4 cars, "PG_Sbloccati" is "1000"
    /// and "Coppe" is "0000". If the array is empty, PadRight leaves "1" or "0" unchanged.
    /// Hashtable.Add throws on a duplicate key.
    /// </summary>
    public Hashtable prefStrings() {
        Hashtable strings = new Hashtable();

        int maxWheel = loadWheels.Length;
        int maxBullet = loadBullet.Length;
        int maxCar = loadCars.Length;
        int maxTrack = loadTracks.Length;

        // Car keys use the index padded to four digits, so car 0 is "car_0000". CarsBulletRead and
        // CarsChosenWheelRead rebuild the same key from an object name.
        strings.Add("car_selected", "car_0000");
        strings.Add("Versione", "1.1");
        strings.Add("PG_Sbloccati", "1".PadRight(maxCar, '0'));
        strings.Add("Coppe", "0".PadRight(maxTrack, '0'));
        strings.Add("Piste_Sbloccate", "1".PadRight(maxTrack, '0'));
        strings.Add("user_name", "guest");
        strings.Add("language", "en");
        strings.Add("player_email", string.Empty);
        strings.Add("player_password", string.Empty);
        strings.Add("player_udid", string.Empty);
        // The reminder starts one day in the past, written with the current culture's
        // DateTime.ToString format.
        strings.Add("ratedusreminder", System.DateTime.Now.AddDays(-1).ToString());
        // Each car gets a wheel string and a bullet string that start with '2' and are padded with
        // '0'. With 3 wheels, "car_0001_Wheels" is "200", so the Read methods report index 0 as
        // chosen.
        for (int i = 0; i < maxCar; i++) {
            strings.Add("car_" + i.ToString().PadLeft(4, '0') + "_Wheels", "2".PadRight(maxWheel, '0'));
            strings.Add("car_" + i.ToString().PadLeft(4, '0') + "_Bullets", "2".PadRight(maxBullet, '0'));
        }
        strings.Add("multiplayer_bars", "2220000000");

        return strings;
    }

    /// <summary>
    /// Default integer prefs. Blanker writes them and AjaxCall uses their keys to pick SetInt for
    /// synced values.
    /// </summary>
    public Hashtable prefInts() {
        Hashtable ints = new Hashtable();

        ints.Add("my_money", 100);
        ints.Add("track_selected", 0);

        return ints;
    }

    /// <summary>
    /// Default flags. "install" false here is what makes prefSystem report a fresh install after a
    /// Blanker reset.
    /// </summary>
    public Hashtable prefBools() {
        Hashtable bools = new Hashtable();

        bools.Add("music", true);
        bools.Add("sound", true);
        bools.Add("multiplayer", false);
        bools.Add("doublewinnings", false);
        bools.Add("noads", false);
        bools.Add("likedus", false);
        bools.Add("install", false);
        bools.Add("ratedus", false);

        return bools;
    }

    /// <summary>
    /// One career record per track, keyed by the Track_Load trackName plus "_Career_Record". Every
    /// track prefab needs that component. Two tracks with the same name would make Add throw.
    /// </summary>
    public Hashtable prefFloat() {
        Hashtable floats = new Hashtable();

        int maxTrack = loadTracks.Length;

        for (int i = 0; i < maxTrack; i++) {
            // The key comes from the component's trackName field, not from the prefab's object
            // name.
            floats.Add(loadTracks[i].GetComponent<Track_Load>().trackName + "_Career_Record", 0.0f);
        }   

        return floats;
    }

    /// <summary>
    /// All achievement flags start false and are stored through the same SetBool path as the other
    /// flags. AjaxCall does not include this table in the sync.
    /// </summary>
    public Hashtable prefAchievements() {
        Hashtable achievements = new Hashtable();

        achievements.Add("simply_the_best", false);
        achievements.Add("peace_and_love", false);
        achievements.Add("maverick", false);
        achievements.Add("unleash_hell", false);
        achievements.Add("bbq_of_clones", false);
        achievements.Add("clones_terminator", false);
        achievements.Add("zombie", false);
        achievements.Add("die_hard", false);
        achievements.Add("no_pain_no_gain", false);
        achievements.Add("rocstar", false);
        achievements.Add("gangsta_party", false);
        achievements.Add("party_hero", false);
        achievements.Add("roc_band_leader", false);
        achievements.Add("lord_of_the_gang", false);
        achievements.Add("roc_clubber", false);
        achievements.Add("party_animal", false);
        achievements.Add("multiplayerholic", false);
        achievements.Add("diy", false);
        achievements.Add("clone_addict", false);
        achievements.Add("serial_clone_addict", false);
        achievements.Add("max_power", false);
        achievements.Add("hi5", false);
        achievements.Add("a_fistful_of_dollars", false);
        achievements.Add("show_me_the_money", false);
        achievements.Add("money_machine", false);
        achievements.Add("you_know_what", false);
        achievements.Add("catwalk", false);
        achievements.Add("let_s_buzz", false);
        achievements.Add("rolling_and_action", false);
        achievements.Add("paparazzi", false);					
        achievements.Add("roctuber", false);
        achievements.Add("sherlock_clones", false);
        achievements.Add("ninja_drift", false);
        achievements.Add("doctor_drift", false);
        achievements.Add("mr_drift", false);
        achievements.Add("vehi_clones_gone_in_10_seconds", false);
        achievements.Add("miss_me_if_you_can", false);
        achievements.Add("groupie", false);
        achievements.Add("bazinga", false);
        achievements.Add("money_to_burn", false);
        achievements.Add("money_to_burn_again", false);
        achievements.Add("down_and_out", false);
        achievements.Add("sometimes_they_come_back", false);

        return achievements;
    }

    /// <summary>
    /// Achievement counters start at zero and are written with SetInt by Blanker. These are not
    /// synced either.
    /// </summary>
    public Hashtable prefAchievementsCounters() {
        Hashtable achievementsCounters = new Hashtable();

        achievementsCounters.Add("numero_uccisioni", 0);
        achievementsCounters.Add("numero_morti", 0);
        achievementsCounters.Add("vittorie_multiplayer", 0);
        achievementsCounters.Add("primo_di_fila", 0);
        achievementsCounters.Add("monete_guadagnate", 0);
        achievementsCounters.Add("condivisioni_fb", 0);
        achievementsCounters.Add("condivisioni_replay", 0);
        achievementsCounters.Add("secondi_derapata", 0);
        achievementsCounters.Add("monete_spese", 0);
        achievementsCounters.Add("numero_equip", 0);
        achievementsCounters.Add("punteggi_condivisi", 0);
        achievementsCounters.Add("replay_condivisi", 0);
        achievementsCounters.Add("partite_giocate_multiplayer", 0);

        return achievementsCounters;
    }

    /// <summary>
    /// Overwrites every default in the store. This includes an empty "player_email" and "install"
    /// set to false, so the next prefSystem call returns true. The first write to any key of a
    /// given type also creates it. All writes are flushed once, after the language reset.
    /// </summary>
    public void Blanker() {
        Debug.LogWarning("blanker!!!");
        Hashtable bools = prefBools();
        Hashtable strings = prefStrings();
        Hashtable ints = prefInts();  
        Hashtable floats = prefFloat();
        Hashtable achievements = prefAchievements();
        Hashtable achievementscounters = prefAchievementsCounters();  

        foreach (DictionaryEntry item in bools) {
            // The values are boxed bools, so Convert.ToBoolean only unboxes them.
            PlayerPrefs.SetBool(item.Key.ToString(), Convert.ToBoolean(item.Value));
        }

        foreach (DictionaryEntry item in strings) {
            PlayerPrefs.SetString(item.Key.ToString(), item.Value.ToString());
        }

        foreach (DictionaryEntry item in ints) {
            // The values are boxed ints. Round-tripping through ToString and int.Parse gives back
            // the same number.
            PlayerPrefs.SetInt(item.Key.ToString(), int.Parse(item.Value.ToString()));
        }

        foreach (DictionaryEntry item in floats) {
            PlayerPrefs.SetFloat(item.Key.ToString(), float.Parse(item.Value.ToString()));
        }

        foreach (DictionaryEntry item in achievements) {
            PlayerPrefs.SetBool(item.Key.ToString(), Convert.ToBoolean(item.Value));
        }

        foreach (DictionaryEntry item in achievementscounters) {
            PlayerPrefs.SetInt(item.Key.ToString(), int.Parse(item.Value.ToString()));
        }
        // The language is reset before the single Flush, so whatever SetLanguage stores is saved
        // together with the defaults.
        langScript.SetLanguage(string.Empty);
        PlayerPrefs.Flush();
        // The FacebookKA call runs 3 seconds after the reset, through InitFBreg.
        StartCoroutine(InitFBreg());
    }

    IEnumerator InitFBreg() {
        yield return new WaitForSeconds(3.0f);
        FacebookKA.RegisterForAdsinstalls();
    }

    /// <summary>
    /// Logs the default tables built by the pref* methods, not the values currently in the store.
    /// </summary>
    public void Printer() {
        Hashtable bools = prefBools();
        Hashtable strings = prefStrings();
        Hashtable ints = prefInts();  
        Hashtable floats = prefFloat();
        Hashtable achievements = prefAchievements();
        Hashtable achievementscounters = prefAchievementsCounters();

        foreach (DictionaryEntry item in bools) {
            Debug.Log(item.Key + " : " + Convert.ToBoolean(item.Value));
        }
        foreach (DictionaryEntry item in strings) {
            Debug.Log(item.Key + " : " + item.Value);
        }
        foreach (DictionaryEntry item in ints) {
            Debug.Log(item.Key + " : " + int.Parse(item.Value.ToString()));
        }
        foreach (DictionaryEntry item in floats) {
            Debug.Log(item.Key + " : " + float.Parse(item.Value.ToString()));
        }
        foreach (DictionaryEntry item in achievements) {
            Debug.Log(item.Key + " : " + Convert.ToBoolean(item.Value));
        }
        foreach (DictionaryEntry item in achievementscounters) {
            Debug.Log(item.Key + " : " + int.Parse(item.Value.ToString()));
        }
    }

    /// <summary>
    /// A public flush for callers that wrote with flush set to false.
    /// </summary>
    public void IlFlush() {
        PlayerPrefs.Flush();
    }

    /// <summary>
    /// Flushes only when the app is being paused, not when it resumes, so pending writes are saved
    /// before the OS may stop the app in the background.
    /// </summary>
    void OnApplicationPause(bool appPause) {
        if(appPause) PlayerPrefs.Flush();
    }

    /// <summary>
    /// Sends the quit event first, then makes sure unflushed writes are saved.
    /// </summary>
    void OnApplicationQuit() {
        gaEvent.GA_Quit(true);
        PlayerPrefs.Flush();
    }

    //----------------------------------------------------------

    public string CarBulletUnlocked(int nCar) {
        // Joins the bullet strings of the first nCar cars, each followed by "/". For two cars
        // holding "20" and "02", the result is "20/02/". When nCar is 0, the result is empty.
        string valoreSbloccato = string.Empty;
        for (int i = 0; i < nCar; i++) {
            valoreSbloccato += PlayerPrefs.GetString("car_" + i.ToString().PadLeft(4, '0') + "_Bullets") + "/";
        }
        return valoreSbloccato;
    }

    public int CarsBulletRead(string nameLoad) {

        // Cuts the name at the first "(". An instantiated "car_0001(Clone)" becomes "car_0001",
        // which matches the key format from prefStrings.
        if(nameLoad.IndexOf("(") != -1)
            nameLoad = nameLoad.Substring(0, nameLoad.IndexOf("("));

        string playerBullets = PlayerPrefs.GetString(nameLoad + "_Bullets");
        int bulletQuantity = 0;	

        // Returns the index of the last '2' in the string, or 0 when there is none. "0020" gives
        // 2. Each character is parsed as an int, so any non-digit makes int.Parse throw.
        for (int i = 0; i < playerBullets.Length; i++) {
            if (int.Parse(playerBullets[i].ToString()) == 2) {
                bulletQuantity = i;
            }
        }
        return bulletQuantity;
    }

    /// <summary>
    /// Same name trimming and last-'2' scan as CarsBulletRead, applied to the car's "_Wheels"
    /// string.
    /// </summary>
    public int CarsChosenWheelRead(string nameLoad) {

        if(nameLoad.IndexOf("(") != -1)
            nameLoad = nameLoad.Substring(0, nameLoad.IndexOf("("));

        string playerWheels = PlayerPrefs.GetString(nameLoad + "_Wheels");
        int wheelQuantity = 0;

        for (int i = 0; i < playerWheels.Length; i++) {
            if (int.Parse(playerWheels[i].ToString()) == 2) {
                wheelQuantity = i;
            }
        }
        return wheelQuantity;
    }

    public string CarWheelUlocked(int nCar) {
        // Same as CarBulletUnlocked, but joins the per-car "_Wheels" strings with a trailing "/".
        string valoreSbloccato = string.Empty;

        for (int i = 0; i < nCar; i++) {
            valoreSbloccato += PlayerPrefs.GetString("car_" + i.ToString().PadLeft(4, '0') + "_Wheels") + "/";
        }
        return valoreSbloccato;
    }

    public void UnlockCar(int[] autoUnlock) {
        // Concatenates the numbers into "PG_Sbloccati". {1,0,1} becomes "101", so each entry must
        // be one digit to keep one character per car. The write is not flushed here.
        string valoreSbloccato = string.Empty;
        for (int i = 0; i < autoUnlock.Length; i++) {
            valoreSbloccato += autoUnlock[i].ToString();
        }
        PlayerPrefs.SetString("PG_Sbloccati", valoreSbloccato);
    }

    //----------------------------------------------------------

    public ArrayList CaseList() {
        // Returns 11 fixed names in a set order. Callers that index the list depend on that order.
        ArrayList caseprp = new ArrayList();

        caseprp.Add("tutorial");
        caseprp.Add("chooselvl");
        caseprp.Add("garagelvl");
        caseprp.Add("gamelvl");
        caseprp.Add("settinglvl");
        caseprp.Add("iap");
        caseprp.Add("facebook");
        caseprp.Add("multiplayer");
        caseprp.Add("box_allert");
        caseprp.Add("achievements");
        caseprp.Add("achievements_description");

        return caseprp;
    }

    public string EncryptString(string message) {

        // Both methods read the same aKey and aiv. Their UTF-8 byte lengths must be sizes Rijndael
        // accepts for a 256-bit block, or the Key and IV setters throw.
        string key = aKey;
        string iv = aiv;

        byte [] keyArray = UTF8Encoding.UTF8.GetBytes (key);
        byte[] ivArray = UTF8Encoding.UTF8.GetBytes (iv);

        string encryptedMessage = null;

        // A 256-bit block with ECB mode. DecryptString must use exactly the same settings to
        // reverse the result.
        RijndaelManaged rDel = new RijndaelManaged();
        rDel.BlockSize = 256;
        rDel.Key = keyArray;
        rDel.IV = ivArray;
        rDel.Mode = CipherMode.ECB;

        try {
            MemoryStream mStream = new MemoryStream();
            // The writer is closed before the CryptoStream, so its text is pushed in. Closing the
            // CryptoStream then writes the last padded block. The order matters because
            // MemoryStream.ToArray is read afterwards, and it still works on a closed stream.
            using (CryptoStream cStream = new CryptoStream (mStream, rDel.CreateEncryptor (keyArray, ivArray), CryptoStreamMode.Write)) {
                using(StreamWriter writer = new StreamWriter(cStream)) {
                    writer.Write(message);
                    writer.Close();
                }
                cStream.Close();
            }

            Byte[] encrypted = mStream.ToArray();
            // The ciphertext is Base64 text, which lets it go into form fields and Base64 is what
            // DecryptString expects.
            encryptedMessage = Convert.ToBase64String(encrypted);
            mStream.Close();
        } catch (CryptographicException e) {
            Console.WriteLine ("A Cryptographic error occurred: {0}", e.Message);
            return null;
        } finally {
            rDel.Clear ();
        }

        return encryptedMessage;
    }

    public string DecryptString(string message) {

        // Uses the same key, IV, block size and mode as EncryptString. Text made with any other
        // settings will not decrypt.
        string key = aKey;
        string iv = aiv;

        byte [] keyArray = UTF8Encoding.UTF8.GetBytes (key);
        byte[] ivArray = UTF8Encoding.UTF8.GetBytes (iv);

        string decryptedMessage = null;
        RijndaelManaged rDel = new RijndaelManaged();
        rDel.BlockSize = 256;
        rDel.Key = keyArray;
        rDel.IV = ivArray;
        rDel.Mode = CipherMode.ECB;

        // Input that is not valid Base64 throws FormatException here, and nothing in this method
        // catches it.
        byte[] toEncrypt = Convert.FromBase64String (message);

        using (MemoryStream mStream = new MemoryStream()) {
            using (CryptoStream cStream = new CryptoStream (mStream, rDel.CreateDecryptor (), CryptoStreamMode.Write)) {
                cStream.Write (toEncrypt, 0, toEncrypt.Length);
                // FlushFinalBlock processes the last block and removes the padding before the
                // buffer is read. Without it, the final block would be missing from the text.
                cStream.FlushFinalBlock ();
                decryptedMessage = Encoding.UTF8.GetString (mStream.ToArray ());
                cStream.Close();
            }
            mStream.Close();
        }

        return decryptedMessage;
    }

    //----------------------------------------------------------

    string aKey = "KEY_PLACEHOLDER_0123456789ABCDEF";
    /// <summary>
    /// Only EncryptString and DecryptString use these two strings. Data encrypted with one pair can
    /// only be decrypted with the same pair.
    /// </summary>
    string aiv = "IV_PLACEHOLDER_0123456789ABCDEFG";
    /// <summary>
    /// Base address for every backend call except the connection check, which uses its own address.
    /// </summary>
    string daUrl = "https://api.racing.example/web";

    /// <summary>
    /// Set by CheckConnection, LocalNotes and AjaxCall, and then read by the coroutines that wait
    /// on them.
    /// </summary>
    public bool connection;
    /// <summary>
    /// mpstatus, mplast_update and mptime_now are set by MultiplayerFromDB. leaderboardText is set
    /// by GCLeaderboard.
    /// </summary>
    public string text = string.Empty, username = string.Empty, mpstatus, mplast_update, mptime_now, leaderboardText = string.Empty;
    /// <summary>
    /// Parallel arrays, where index x is notification x of the last LocalNotes fetch. They are
    /// reallocated on each successful fetch.
    /// </summary>
    public string[] notTitle, notText, notType, notValue;
    public string urlNotification = string.Empty;
    public bool leaderboard;

    /// <summary>
    /// Enabled at the start of each request coroutine and disabled on its exit paths. It is looked
    /// up again in Awake and OnLevelWasLoaded.
    /// </summary>
    SchermataRotella rotellaScrpt;
    GarageGUI garageGuiScrpt;
    LanguageController langScript;

    public void KagnConnect(){
        // Starts the coroutine by name, which lets Unity stop it by name as well.
        StartCoroutine("CheckConnection");
    }

    //-------------------------------------------------

    public IEnumerator CheckConnection(){
        // A plain GET with no timeout. connection becomes true exactly when the request finishes
        // without an error string.
        string url = "http://api.racing.example/checkconnection.html";
        WWW www = new WWW(url);
        yield return www;
        if (www.error != null) {
            connection = false;
        }
        else {
            connection = true;
        }
    }

    //-------------------------------------------------

    public IEnumerator AjaxChangeUsername(string newUsername) {
        // Waits for CheckConnection to finish before posting. The reply is not read, and the local
        // "user_name" pref is not changed here.
        rotellaScrpt.enabled = true;
        yield return StartCoroutine(CheckConnection());
        if(connection) {
            WWWForm form = new WWWForm();
            form.AddField("name", newUsername);
            form.AddField("email", GetString("player_email"));
            form.AddField("password", GetString("player_password"));
            form.AddField("udid", GetString("player_udid"));
            form.AddField("game", 2);

            WWW download = new WWW(daUrl + "/changeusername", form);
            yield return download;

            Debug.Log("ok");
        }
        else {
            Debug.Log("no connection");
        }
        rotellaScrpt.enabled = false;
    }

    //-------------------------------------------------

    public IEnumerator GCLeaderboard() {
        // After the connection check, it posts the stored credentials and expects a JSON array of
        // [name, score] pairs. Two rows give "1 - a: 10\n2 - b: 7\n". On a request error,
        // leaderboardText keeps its previous text.
        rotellaScrpt.enabled = true;
        yield return StartCoroutine(CheckConnection());
        if(connection) {
            WWWForm form = new WWWForm();
            form.AddField("name", GetString("user_name"));
            form.AddField("email", GetString("player_email"));
            form.AddField("password", GetString("player_password"));
            form.AddField("udid", GetString("player_udid"));
            form.AddField("game", 2);
            form.AddField("pp_id", 41);

            WWW download = new WWW(daUrl + "/leaderboardspec", form);
            yield return download;
            if (!string.IsNullOrEmpty(download.error)) {
                rotellaScrpt.enabled = false;
                yield break;
            }
            JSONNode dwLeader = JSON.Parse(download.text);
            string tmpLeader = string.Empty;

            for (int i = 0; i < dwLeader.Count; i++) {
                tmpLeader = tmpLeader + (i + 1).ToString() + " - " + (string) dwLeader[i][0] + ": " + (string) dwLeader[i][1] + "\n";
            }
            leaderboardText = tmpLeader;

        }
        else {
            Debug.Log("no connection");
        }
        rotellaScrpt.enabled = false;
    }

    //--------------------------------------------

    public IEnumerator MultiplayerFromDB(bool write = false) {
        // Posts the stored credentials without a connection check. With write set to true, it also
        // sends "last_update".
        rotellaScrpt.enabled = true;

        WWWForm form = new WWWForm();
        form.AddField("game", 2);
        form.AddField("name", GetString("user_name"));
        form.AddField("email", GetString("player_email"));
        form.AddField("password", GetString("player_password"));
        form.AddField("udid", GetString("player_udid"));
        if(write) {
            form.AddField("last_update", "1");
        }

        WWW downloader = new WWW(daUrl + "/usergame/info", form);
        yield return downloader;

        Debug.Log(downloader.text);
        // The reply is parsed before the error check. A request error or an unparseable body ends
        // the coroutine with the mp fields unchanged.
        JSONNode ajaxparse = JSON.Parse(downloader.text);
        if (!string.IsNullOrEmpty(downloader.error) || ajaxparse == null) {
            rotellaScrpt.enabled = false;
            yield break;
        }

        mpstatus = (string) ajaxparse["status"];				
        mplast_update = (string) ajaxparse["last_update"];
        mptime_now = (string) ajaxparse["time_now"];

        // When status is "error", mpstatus holds the server's message text instead of the word
        // "error".
        if(mpstatus == "error")
            mpstatus = (string) ajaxparse["msg"];

        rotellaScrpt.enabled = false;

        Debug.Log((string) ajaxparse["notifications"]["type"] + "," + (string) ajaxparse["notifications"]["id"] + "," + (string) ajaxparse["notifications"]["value"] + "," + mpstatus + "," + mplast_update);
    }

    //-------------------------------------------------

    public IEnumerator LocalNotes() {
        // Starts the connection check and polls it for up to five one-second waits. If the check
        // finishes during the fifth wait, secondsWaited reaches 5 and it is treated as a timeout:
        // nothing is fetched and connection is left as it was.
        string urlcheck = "http://api.racing.example/checkconnection.html";
        WWW wwwcheck = new WWW(urlcheck);
        int secondsWaited = 0;
        while (!wwwcheck.isDone && secondsWaited < 5){
            Debug.Log(secondsWaited);
            yield return new WaitForSeconds(1.0f);
            secondsWaited++;
        }
        if(secondsWaited < 5){
            yield return wwwcheck;
            if (wwwcheck.error != null) {
                connection = false;
            }
            else {
                connection = true;

                WWWForm form = new WWWForm();
                form.AddField("game", 2);

                WWW downloader = new WWW(daUrl + "/game/info", form);
                yield return downloader;

                if (downloader.error == null) {
                    Debug.Log(downloader.text);

                    JSONNode ajaxparse = JSON.Parse(downloader.text);

                    // serverVersion is stored as it arrives, and only this method sets it.
                    serverVersion = (string) ajaxparse["version"];

                    numLocNot = ajaxparse["notifications"].Count;
                    // The text array is sized only on the first successful fetch. Later fetches
                    // keep that size even if the count changes.
                    if(!fattoStringa) {
                        lastNotificationText = new string[numLocNot];
                        fattoStringa = true;
                    }

                    notText = new string [numLocNot];
                    notTitle = new string [numLocNot];
                    notType = new string [numLocNot];
                    notValue = new string [numLocNot];
                    Debug.Log((string) ajaxparse["version"] + "::" + (string) ajaxparse["notifications"][0]["id"]);
                    for (int x = 0; x < ajaxparse["notifications"].Count; x++){
                        notText[x] = (string) ajaxparse["notifications"][x]["text"];
                        notTitle[x] = (string) ajaxparse["notifications"][x]["title"];
                        notType[x] = (string) ajaxparse["notifications"][x]["type"];
                        notValue[x] = (string) ajaxparse["notifications"][x]["value"];

                        // Builds "type_itemcat_items_value_" with a trailing '_'.
                        // LocalNotifications closes each number only at a separator, so without
                        // the trailing '_' the last field would be lost.
                        LocalNotifications((string) ajaxparse["notifications"][x]["type"] + "_" + (string) ajaxparse["notifications"][x]["item_cat"] + "_" + (string) ajaxparse["notifications"][x]["items"] + "_" + (string) ajaxparse["notifications"][x]["value"] + "_");
                        // Each notification also takes the next slot of lastNotificationText and
                        // overwrites lastNotificationTitle, so after the loop the title is the
                        // last one's.
                        LocalNotificationsText((string) ajaxparse["notifications"][x]["title"], (string) ajaxparse["notifications"][x]["text"],(string) ajaxparse["notifications"][x]["type"],(string) ajaxparse["notifications"][x]["value"]);
                        Debug.Log((string) ajaxparse["notifications"][x]["id"] + " : " + (string) ajaxparse["notifications"][x]["title"] + " : " + (string) ajaxparse["notifications"][x]["text"] + " : " + (string) ajaxparse["notifications"][x]["type"] + " : " + (string) ajaxparse["notifications"][x]["item_cat"] + " : " + (string) ajaxparse["notifications"][x]["items"] + " : " + (string) ajaxparse["notifications"][x]["value"] + " : " + (string) ajaxparse["notifications"][x]["from"] + " : " + (string) ajaxparse["notifications"][x]["to"]);
                    }
                }
                else {
                    // connection is false here even though the reachability check succeeded,
                    // because the info request itself failed.
                    connection = false;
                }
            }
        }
    }

    //-------------------------------------------------

    public IEnumerator RemindPassword(string email){
        // Sends the translated email title and text with the address. If the status is "ok",
        // loginerror gets the translated result text plus the server's msg, JSON quotes included.
        rotellaScrpt.enabled = true;

        WWWForm form = new WWWForm();
        form.AddField("email", email);
        form.AddField("title", langScript.Translate("passemailtitle"));
        form.AddField("text", langScript.Translate("passemailtext"));

        WWW download = new WWW(daUrl + "/forgotpassword", form);
        yield return download;

        if (!string.IsNullOrEmpty(download.error)) {
            Debug.Log("Error downloading: " + download.error);
            rotellaScrpt.enabled = false;
        }
        else {
            JSONNode ajaxdata = JSON.Parse(download.text);
            // SimpleJSON's ToString keeps the JSON quotes, which is why the comparison includes
            // them.
            if(ajaxdata["status"].ToString() == "\"ok\"") {
                Debug.Log("pass= " + ajaxdata["msg"].ToString());
                loginerror = langScript.Translate("passemailresult")+ajaxdata["msg"].ToString();
            }
        }

        rotellaScrpt.enabled = false;
    }

    //-------------------------------------------------

    public IEnumerator AjaxCall(string p_name, string p_email, string p_pass, string p_udid, string social = "inApp", string thisLevel = "000") {

        // The spinner component stays enabled until one of the exit paths below.
        rotellaScrpt.enabled = true;

        // With no "player_email" key, the store is treated as fresh and every default is written
        // before logging in.
        if(!PlayerPrefs.HasKey("player_email")) {
            Blanker();
        }

        string urlcheck = "http://api.racing.example/checkconnection.html";
        WWW wwwcheck = new WWW(urlcheck);
        int secondsWaited = 0;
        // Same five-wait poll as LocalNotes. A timeout skips the request and sets the no_internet
        // message at the end.
        while (!wwwcheck.isDone && secondsWaited < 5){
            yield return new WaitForSeconds(1.0f);
            secondsWaited++;
        }

        if(secondsWaited < 5){

            yield return wwwcheck;
            if (wwwcheck.error != null) {

                connection = false;
                loginerror = langScript.Translate("no_internet");
                rotellaScrpt.enabled = false;
            }
            else {
                connection = true;

                WWWForm form = new WWWForm();
                form.AddField("name", p_name);
                form.AddField("email", p_email);
                form.AddField("password", p_pass);
                form.AddField("udid", p_udid);
                form.AddField("social", social);
                form.AddField("game", 2);

                Debug.Log("nuvole: " + p_name + ":" + p_email + ":" + p_udid + ":" + social);

                // These tables are built only for their keys. They say which prefs to upload and
                // which setter to use for values coming back.
                Hashtable ppBools = prefBools();
                Hashtable ppStrings = prefStrings();
                Hashtable ppInts = prefInts();
                Hashtable ppFloats = prefFloat();

                WWW download = new WWW(daUrl + "/login", form);
                yield return download;

                if (!string.IsNullOrEmpty(download.error)) {
                    Debug.Log("Error downloading: " + download.error);
                    loginerror = langScript.Translate("no_internet");
                    rotellaScrpt.enabled = false;
                }
                else {
                    Debug.Log("post download");
                    JSONNode ajaxdata = JSON.Parse(download.text);
                    // The status and msg values still carry JSON quotes, so "ok", "register",
                    // "login" and "guest" are compared with the quotes included.
                    if(ajaxdata["status"].ToString() == "\"ok\"") {
                        if(ajaxdata["msg"].ToString() == "\"register\"") {
                            gaEvent.GA_Login("Registering:"+social);
                            Debug.Log("registering");

                            // Blanker runs only if the key is missing. Since HasKey is false, the
                            // length check adds nothing in practice.
                            if(!PlayerPrefs.HasKey("player_email") && PlayerPrefs.GetString("player_email").Length <= 0) {
                                Debug.Log("empty after register?");
                                Blanker();
                            }

                            PlayerPrefs.SetString("user_name", p_name);
                            PlayerPrefs.SetString("player_email", p_email);
                            PlayerPrefs.SetString("player_password", p_pass);
                            PlayerPrefs.SetString("player_udid", p_udid);
                            // A social login is expected as "network%id". For example,
                            // "facebook%123" stores "123" under "social_facebook". A value without
                            // '%' makes socialers[1] throw.
                            if(social != "inApp") {
                                string[] socialers = social.Split('%');
                                PlayerPrefs.SetString("social_"+socialers[0], socialers[1]);
                            }
                            PlayerPrefs.Flush();
                            rotellaScrpt.enabled = false;
                        }
                        else if(ajaxdata["msg"].ToString() == "\"login\"") {
                            gaEvent.GA_Login("Logging:"+social);
                            Debug.Log("loggin");

                            if(!PlayerPrefs.HasKey("player_email") && PlayerPrefs.GetString("player_email").Length <= 0) {
                                Debug.Log("empty after login?");
                                Blanker();
                            }

                            PlayerPrefs.SetString("user_name", p_name);
                            PlayerPrefs.SetString("player_email", p_email);
                            PlayerPrefs.SetString("player_password", p_pass);
                            PlayerPrefs.SetString("player_udid", p_udid);
                            if(social != "inApp") {
                                string[] socialers = social.Split('%');
                                PlayerPrefs.SetString("social_"+socialers[0], socialers[1]);
                            }
                            PlayerPrefs.Flush();

                            WWWForm sync = new WWWForm();
                            sync.AddField("name", p_name);
                            sync.AddField("email", p_email);
                            sync.AddField("password", p_pass);
                            sync.AddField("udid", p_udid);
                            sync.AddField("game", 2);

                            // Each pref becomes one field. The name is "playerprefs_" plus the
                            // encrypted key, and the value is the encrypted "key_udid_stored"
                            // text, read with GetString.
                            foreach (DictionaryEntry item in ppBools) {
                                sync.AddField("playerprefs_" + EncryptString(item.Key.ToString()), EncryptString(item.Key.ToString()+"_"+p_udid+"_"+PlayerPrefs.GetString(item.Key.ToString())));
                            }
                            foreach (DictionaryEntry item in ppStrings) {
                                sync.AddField("playerprefs_" + EncryptString(item.Key.ToString()), EncryptString(item.Key.ToString()+"_"+p_udid+"_"+PlayerPrefs.GetString(item.Key.ToString())));
                            }
                            foreach (DictionaryEntry item in ppInts) {
                                sync.AddField("playerprefs_" + EncryptString(item.Key.ToString()), EncryptString(item.Key.ToString()+"_"+p_udid+"_"+PlayerPrefs.GetString(item.Key.ToString())));
                            }
                            foreach (DictionaryEntry item in ppFloats) {
                                sync.AddField("playerprefs_" + EncryptString(item.Key.ToString()), EncryptString(item.Key.ToString()+"_"+p_udid+"_"+PlayerPrefs.GetString(item.Key.ToString())));
                            }
                            // The four social keys are always sent, even when empty.
                            sync.AddField("ppsocial_" + EncryptString("social_facebook"), EncryptString("social_facebook"+"_"+p_udid+"_"+PlayerPrefs.GetString("social_facebook")));
                            sync.AddField("ppsocial_" + EncryptString("social_google"), EncryptString("social_google"+"_"+p_udid+"_"+PlayerPrefs.GetString("social_google")));
                            sync.AddField("ppsocial_" + EncryptString("social_twitter"), EncryptString("social_twitter"+"_"+p_udid+"_"+PlayerPrefs.GetString("social_twitter")));
                            sync.AddField("ppsocial_" + EncryptString("social_weibo"), EncryptString("social_weibo"+"_"+p_udid+"_"+PlayerPrefs.GetString("social_weibo")));

                            WWW syncload = new WWW(daUrl + "/sync", sync);
                            yield return syncload;
                            // A sync error exits right away. That skips clearing loginerror, the
                            // final flush and the garage refresh.
                            if (!string.IsNullOrEmpty(syncload.error)) {
                                rotellaScrpt.enabled = false;
                                yield break;
                            }

                            JSONNode ajaxsync = JSON.Parse(syncload.text);

                            // Server values are applied only when prefSystem reports a fresh
                            // install, such as after Blanker. Otherwise the local values stay.
                            // This call also sets "install", so the prefSystem call at the end of
                            // the ok branch returns false.
                            if(prefSystem()) {

                                Debug.Log(syncload.text);
                                // The response's first element holds [key, value] pairs. The type
                                // comes from the first table that holds the key, checked in the
                                // order bools, strings, floats, ints. Keys found in none are
                                // dropped. Writes are not flushed until IlFlush below.
                                JSONNode ajaxsyncpp = ajaxsync[0]["playerprefs"];
                                for (int i = 0; i < ajaxsyncpp.Count; i++) {
                                    string key = ajaxsyncpp[i][0].ToString().Trim('"');
                                    string val = ajaxsyncpp[i][1].ToString().Trim('"');
                                    if(ppBools.ContainsKey(key)) {
                                        SetBool(key, Convert.ToBoolean(val), false);
                                    }
                                    else if(ppStrings.ContainsKey(key)) {
                                        SetString(key, val, false);
                                    }
                                    else if(ppFloats.ContainsKey(key)) {
                                        SetFloat(key, float.Parse(val), false);
                                    }
                                    else if(ppInts.ContainsKey(key)) {
                                        SetInt(key, int.Parse(val), false);
                                    }
                                }

                                // Social pairs are written as strings without checking the key
                                // against any list.
                                JSONNode ajaxsyncppsocial = ajaxsync[0]["ppsocial"];
                                for (int i = 0; i < ajaxsyncppsocial.Count; i++) {
                                    string key = ajaxsyncppsocial[i][0].ToString().Trim('"');
                                    string val = ajaxsyncppsocial[i][1].ToString().Trim('"');
                                    SetString(key, val, false);
                                }
                            }
                            rotellaScrpt.enabled = false;
                        }else if(ajaxdata["msg"].ToString() == "\"guest\"") {
                            gaEvent.GA_Login("Guest");
                            Debug.Log("i'm a guest");
                            rotellaScrpt.enabled = false;
                        }
                        // Reached for every "ok" status, including msg values other than register,
                        // login and guest.
                        loginerror = string.Empty;
                        Debug.Log("fatto");
                        prefSystem();
                        IlFlush();
                    }
                    else {
                        Debug.Log(ajaxdata["status"].ToString() + " : " + ajaxdata["msg"].ToString());
                        Debug.Log("the error is: " + ajaxdata["msg"].ToString());
                        // Only error code "2" sets a message, the translated wrong-password text.
                        // Other errors leave loginerror as it was.
                        if(ajaxdata["error"].ToString() == "\"2\"") {
                            loginerror = langScript.Translate("wrongpass");
                            rotellaScrpt.enabled = false;
                        }
                    }
                }
            }
        }
        else {
            loginerror = langScript.Translate("no_internet");
        }
        // Disabled again on every path that reaches this point, because some branches above do not
        // disable it.
        rotellaScrpt.enabled = false;
        if(thisLevel == "000" && Application.loadedLevelName != "Shop" && Application.loadedLevelName != "map") {

        }
        // Only in the garage scene, GarageGUI rereads the prefs so any synced values show up
        // there.
        if(Application.loadedLevelName == "garege_ascensore") {
            garageGuiScrpt.RileggiPlayerPref();
        }
    }
    //-------------------------------------------------

    public void LocalNotifications(string note) {
        // Parses the string from LocalNotes. The first character must be a digit, and it chooses
        // the branch. Types 0 and 1 become numbers and type 2 becomes a URL.
        Debug.Log("stampo il local notification: "+note);
        int[] noteNumbers;
        string currentNumber = string.Empty;
        int taglioCount = 0, taglioAddon = 0;
        tipoPromo = 	int.Parse(note[0].ToString());

        if(tipoPromo < 2) {
            tutti = false;
            // There is one field per separator, since the note ends with '_'. "1_3_4,5_20_" has 5
            // separators, so it holds 5 numbers.
            for (int i = 0; i < note.Length; i++) {
                if (note[i] == '_' || note[i] == ',') {
                    taglioCount++;
                }
            }

            noteNumbers = new int[taglioCount];

            taglioCount = 0;
            for (int i = 0; i < note.Length; i++) {
                if (note[i] != '_' && note[i] != ',') {
                    currentNumber += note[i];
                }
                else {
                    // A field of "A" counts as 0 and sets tutti. In that case quali is not
                    // rebuilt, so it keeps its previous contents.
                    if(currentNumber == "A") {
                        currentNumber = "0";
                        tutti = true;
                    }
                    noteNumbers[taglioCount] = int.Parse(currentNumber);
                    taglioCount++;
                    currentNumber = string.Empty;
                }
            }
            // For "1_3_4,5_20_", noteNumbers is {1,3,4,5,20}, so chi is 3. Type 1 takes quanto
            // from the last number, 20, and quali from indexes 2 up to but not including 4, giving
            // {4,5}.
            chi = noteNumbers[1];
            // Type 0 fixes quanto at 100. Its quali runs from index 2 to the end, with length
            // count minus 2.
            if(tipoPromo == 0) {
                quanto = 100;
                taglioAddon = 2;
            }
            else {
                quanto = noteNumbers[noteNumbers.Length-1];
                taglioAddon = 3;
            }
            if(!tutti) {
                quali = new int[noteNumbers.Length - (taglioAddon)];
                for (int i = 2; i < noteNumbers.Length - (taglioAddon - 2); i++) {
                    quali[i - 2] = noteNumbers[i];
                }
            }
        }else if(tipoPromo == 2) {
            // Type 2 keeps the fourth '_' part, which is the value field in LocalNotes' string. If
            // there are fewer than four parts, urlNotification keeps its old value.
            string[] noteParts = note.Split ('_');
            int partIndex = 0;
            foreach (string notePart in noteParts) {
                if(partIndex == 3) {
                    urlNotification = notePart;
                }
                partIndex++;
            }
            Debug.Log("URL: "+urlNotification);
        }

    }

    //-------------------------------------------------

    public void LocalNotificationsText(string title, string text, string type, string value) {

        if(type == "2") {
        }
        // Each '@' in the title becomes a line break for the current platform.
        lastNotificationTitle = title.Replace("@",System.Environment.NewLine);
        // Writes to the next slot. notificaID must stay below the length set on the first
        // LocalNotes fetch, or the array access throws.
        lastNotificationText[notificaID] = text;
        notificaID++;
    }
}
