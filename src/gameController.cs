/*
 * Sets up and runs one race scene. Awake reads the track id from the scene name, loads stored
 * progress, spawns AI opponents and the player's car on the start grid, pools explosion effects
 * and wires camera, GUI, traffic lights and audio. Start and two coroutines hold the race until
 * waitReady is set, at once when lvlScelto is 2 or after a network handshake when it is 3. Update
 * then pulls the camera back, runs the traffic-light countdown, releases the cars and re-ranks
 * them every half second. Other scripts call the public counters and FineCorsaPref, which update
 * stored totals, prizes and achievement flags so that a flag already set is not announced again.
 */
using UnityEngine;
using System;
using System.Collections;
public class gameController : MonoBehaviour
{
    public UMJDemo_JoysticksManager MoveJoystick;

    public int lapNum;

    /// <summary>
    /// Top-speed penalty for AI cars; stays 0 unless idTrack is below 2.
    /// </summary>
    int handicap;

    public Material allCar;
    public Texture LvlMatCap;

    public GameObject[] otherPlayers;
    public GameObject otherPlayerRiserva;
    public GameObject currentPlayer;


    public AIkagnDrive currDriveScript;
    public CarControl currCarControl;

    public bool waitReady = false;

    public PrefController prefScript;
    public string  nomeUtente;

    /// <summary>
    /// Grid slots; index 0 is the StartPositions object itself, because GetComponentsInChildren
    /// includes the parent, so cars use indices from 1.
    /// </summary>
    Transform[] startPosition;
    /// <summary>
    /// Index 0 (white) tints the player's car, index 1 (red) tints opponents.
    /// </summary>
    Color[] colors;
    /// <summary>
    /// Rigidbodies kept frozen on the grid until the countdown ends; parallel to positions at spawn
    /// time.
    /// </summary>
    public Rigidbody[] startBlock;
    /// <summary>
    /// Race order, re-sorted by CalculatePositions; each entry's position field is its 1-based
    /// rank.
    /// </summary>
    public AIkagnDrive[] positions;
    /// <summary>
    /// Seconds accumulated since the last ranking pass.
    /// </summary>
    float counterPos;
    float audioMainVolume;
    float audioInterfacciaVolume;
    bool cameraInPosition = false;
    bool counterStart = false;
    public bool start;
    public achievementsGUI achievementsScript;

    bool[] currentAudio;          // "saves current audio settings in order not to always call the function " 
                                      // "inizialized to save TRUE for MUSIC  and  TRUE SOUNd "

    GameObject pauseGUI;
    GameObject trafficLights;
    TrafficLgt trafficLightsScript;
    Material trafficLightsMat;

    // coordinate per ogni figura contenuta nella texture del semaforo
    Vector2[] trafficOffset;

    cameraScript cameraScript;
    MeshRenderer trafficLightsRender;

    public int lvlScelto;
    public string carPG;
    public int monetePG;
    AudioSource[] audioRoba;
    AudioSource audioMain;
    AudioSource audioInterfaccia;

    bool firstSet;

    GUIcamera tempGuiCamera;

    public Transform[] ExplosionEffects;
    Transform[] ExplosionParticle;
    int ExplosionEffectsIndex = 0;

    int diff;

    Track_Load infoPista;
    string idPista;
    [HideInInspector]public int idTrack;

    public int uccisioni;
    public int morti;
    public int tempoSkid;
    public int tempoSkidTot;
    /// <summary>
    /// Off-track parking spot where pooled explosion effects wait until used.
    /// </summary>
    Vector3 poolPos = new Vector3(1000,1000,1000);

    NetworkManager netManagerScript;

    // Audio e volume del semaforo di inizio partita.
    AudioSource semaforoAudio;
    /// <summary>
    /// Baseline volume of each source in audioRoba, same indices, so AudioSet can restore them
    /// after muting.
    /// </summary>
    float [] audioRobaVolume;
    /* ARRAY VALDI PER :
     * [0] -> Peace and Love
     * [1] -> Miss me if you can
     * [2] -> Zombie
     * [3] -> Die Hard
     * [4] -> No pain no gain
     * [5] -> Unleash the hell
     * [6] -> BBQ of ClonesV2
     * [7] -> Clones terminator
     */
    bool [] achievementsFirstTime = new bool[8] ;

    /* ARRAY VALDI PER :
     * [0] -> A fistfull of dollars
     * [1] -> Show me the money
     * [2] -> Money machine
     */
    bool [] achievementsSoldi = new bool[3];

    /* ARRAY VALDI PER :
     * [0] -> You know what?
     * [1] -> Catwalk
     * [2] -> Let's buzz
     * [3] -> Rolling and action!
     * [4] -> Paparazzi
     * [5] -> ROCTUBER
     */
    bool [] achievementsCondivisioni = new bool[6];

    /* ARRAY VALDI PER :
     * [0] -> Party Hero
     * [1] -> ROC Band leader
     * [2] -> Lord of the GANG
     */
    bool [] achievementsMultiWin = new bool[3];
    /* ARRAY VALDI PER :
     * [0] -> GANGSTER PARTY
     * [1] -> ROC CLUBBER
     * [2] -> PARTY ANIMAL
     * [3] -> MULTIPLAYERHOLIC
     */
    bool [] achievementsMultiGameTime = new bool[4];

    /* ARRAY VALDI PER :
     * [0] -> Punteggi condivisi
     * [1] -> Replay condivisi
     */
    public int [] numeroCondivisioni = new int[2];
    // Achievement per tempo massimo
    bool achievementsWin5Time;

    // Soldi per achievement soldi
    int soldiGuadagnati;

    //Vittorie consecutive per Hi-5
    int vittorieConsecutive;

    //Partite giocate in multiplayer per il tempo, VINTE in multiplayer;
    int partiteMultiGiocate;
    int partiteMultiVinte;

    // per multiplayer variables.
    int myWheel;
    int myBullet;

    void Awake ()
    {
        // Resets the time scale so the scene starts unpaused even if a previous scene left it
        // changed.
        Time.timeScale = 1;
        // Must run first: idPista and idTrack feed the handicap, the track resource path and the
        // bullet and wheel ranges below.
        LetturaPista();
        if (idTrack < 2) {
            // idTrack 0 gives a handicap of 10, idTrack 1 gives 5.
            handicap = 10 - (idTrack * 5);
        }

        // For a scene whose name starts with "0003", this loads the prefab "Tracks/Track_0003" and
        // takes its Track_Load for prizes and the track name.
        infoPista = ( (GameObject)Resources.Load("Tracks/Track_" + idPista,typeof(GameObject))).GetComponent<Track_Load>();

        prefScript = GetComponent<PrefController>();
        nomeUtente = prefScript.GetString("user_name");
        lvlScelto = SelezioneScript.selLivello;

        uccisioni = prefScript.GetInt("numero_uccisioni");
        morti = prefScript.GetInt("numero_morti");

        colors = new Color[] {Color.white , Color.red};
        string currBulletsPref = prefScript.GetString("car_0000_Bullets");
        allCar.SetTexture("_MatCap", LvlMatCap);
        startPosition = GameObject.Find("StartPositions").GetComponentsInChildren<Transform>();

        // Every car prefab under RacingCars; the number in car_selected indexes this array.
        UnityEngine.Object[] cars = Resources.LoadAll("RacingCars/", typeof(GameObject));           // Carica i player di gioco"
        carPG = prefScript.GetString("car_selected");
        // The part after the first underscore is the index; "car_0002" gives cars[2].
        string[] currentCarNum = carPG.Split('_');
        currentPlayer = cars[int.Parse(currentCarNum[1])] as GameObject;
        myWheel = prefScript.CarsChosenWheelRead(currentPlayer.name);
        myBullet = prefScript.CarsBulletRead(currentPlayer.name);

        GameObject coinsGUI = GameObject.Find("Coins");
        // The coin counter stays hidden unless lvlScelto is 2.
        coinsGUI.SetActive(false);

        if (lvlScelto == 2)
        {
            prefScript.SetInt("track_selected",idTrack,true);
            coinsGUI.SetActive(true);
            for (int i = 0; i < otherPlayers.Length; i++)
            {
                // An opponent with the same prefab name as the player's car is swapped for the
                // reserve car, so no two racers share a model.
                if (otherPlayers[i].name == currentPlayer.name)
                    otherPlayers[i] = otherPlayerRiserva;
            }
            // One slot per opponent plus one for the player.
            positions = new AIkagnDrive[otherPlayers.Length+1];
            startBlock = new Rigidbody[otherPlayers.Length+1];
        }
        else if (lvlScelto == 3)
        {
            // No AI racers in networked play; the arrays are sized from the number of joined
            // players instead.
            otherPlayers = new GameObject[0];
            gameObject.AddComponent<NetworkView>();
            netManagerScript = GameObject.Find("GameManager").GetComponent<NetworkManager>();
            positions = new AIkagnDrive[netManagerScript.numJoined+1];
            startBlock = new Rigidbody[netManagerScript.numJoined+1];
        }
        ShootControl tempShootControl;
        for (int i = 0; i < otherPlayers.Length ; i++)
        {
            // Posizione
            GameObject tempOther = Instantiate(otherPlayers[i],Vector3.zero,Quaternion.identity) as GameObject;
            tempOther.name = otherPlayers[i].name;

            // Pianziamento posizone per la griglia di partenra , e la sua librea
            tempOther.transform.position = startPosition[i+1].position;
            tempOther.transform.rotation = startPosition[i+1].rotation;
            tempOther.transform.localScale = startPosition[i+1].localScale;
            tempOther.renderer.material.color = colors[1];
            AIkagnDrive tempAI = tempOther.GetComponent<AIkagnDrive>();

            CarControl tempController = tempOther.GetComponent<CarControl>();

            tempOther.transform.Find("CarModel").GetComponent<SwiftShadow>().enabled = true;
            // Random.Range with ints excludes the maximum, so idTrack 3 yields 3, 4 or 5.
            int randomBullet = UnityEngine.Random.Range(idTrack , idTrack * 2);
            // Clamped to the last index of the string read from car_0000_Bullets; with a length of
            // 4, a roll of 5 becomes 3.
            if (randomBullet > currBulletsPref.Length - 1)
                randomBullet = currBulletsPref.Length - 1;
            tempShootControl = tempOther.GetComponent<ShootControl>();
            tempShootControl.bulletInt = randomBullet;
            tempShootControl.BulletMaker(0);

            // The exclusive maximum narrows the range for cars further back: slot 0 gets idTrack
            // to idTrack+3, slot 3 gets only idTrack.
            tempController.topRuotaStat = UnityEngine.Random.Range( idTrack ,idTrack + (4-i)); // crea un range dal livello pista in base alla posizione in griglia

            tempController.GetWheels(0);
            // Applied after GetWheels so the penalty is taken from the speed that call leaves.
            tempController.topSpeed -= handicap;


            // creiamo la posizione in gara nella lista delle 'positions'
            tempAI.position = i+1;
            positions[i] = tempAI;
            startBlock[i] = positions[i].rigidbody;
        }

        // Vado a caricare la giusta macchina sia per online che per offline!
        GameObject tempPlayer = null;
        // By default the player takes the grid slot after the last opponent.
        int posNum = otherPlayers.Length+1;
        if (lvlScelto == 3)
        {
            // In networked play the slot comes from the player's lobby position, offset by one for
            // the parent transform at index 0.
            posNum = SelezioneScript.multiPlayerPos + 1;
            tempPlayer = Network.Instantiate(currentPlayer,startPosition[posNum].position,startPosition[posNum].rotation,0) as GameObject;
        }
        else
        {
            tempPlayer = Instantiate(currentPlayer,Vector3.zero,Quaternion.identity) as GameObject;
        }
        tempPlayer.name = currentPlayer.name;
        // Pianziamento posizone per la griglia di partenra , e la sua librea
        tempPlayer.transform.position = startPosition[posNum].position;
        tempPlayer.transform.rotation = startPosition[posNum].rotation;
        tempPlayer.transform.localScale = startPosition[posNum].localScale;
        // The player's car gets colors[0] (white), opponents get colors[1].
        tempPlayer.renderer.material.color = colors[0];
        tempShootControl = tempPlayer.GetComponent<ShootControl>();
        tempShootControl.bulletInt = prefScript.CarsBulletRead(carPG);
        currCarControl = tempPlayer.GetComponent<CarControl>();

        tempPlayer.transform.Find("CarModel").GetComponent<SwiftShadow>().enabled = true;
        MoveJoystick.carControlScript = currCarControl;
        currDriveScript = tempPlayer.GetComponent<AIkagnDrive>();
        // Marks the local car; Update relies on this in networked play to unfreeze only this car.
        currDriveScript.mine = true;


        if ( lvlScelto < 3 ) {
            tempShootControl.BulletMaker(0);
            currCarControl.GetWheels(0);
        }else{
            // Buffered RPCs reach every peer, including ones that connect later, so all copies of
            // this car get the same wheels and bullets.
            tempPlayer.networkView.RPC("NetGetWheels",RPCMode.AllBuffered,myWheel);
            tempPlayer.networkView.RPC("NetGetBullets",RPCMode.AllBuffered,myBullet);
        }
        currDriveScript.position = otherPlayers.Length+1;
        // In networked play otherPlayers is empty, so the local car goes to index 0.
        positions[otherPlayers.Length] = currDriveScript;
        startBlock[otherPlayers.Length] = currDriveScript.rigidbody;

        // One pooled instance per effect prefab, handed out in turn by GetExplosionEffect.
        ExplosionParticle = new Transform[ExplosionEffects.Length];
        for( int a = 0; a < ExplosionEffects.Length; a++ ){
            if ( lvlScelto < 3 ) {
                ExplosionParticle[a] = Instantiate( ExplosionEffects[a] , poolPos , Quaternion.identity ) as Transform;
            }else if ( lvlScelto == 3 ){
                ExplosionParticle[a] = Network.Instantiate( ExplosionEffects[a] , poolPos , Quaternion.identity , 0) as Transform;
            }
       }
        GameObject mainCamera = GameObject.Find("Main Camera");
        cameraScript = mainCamera.GetComponent<cameraScript>();
        cameraScript.carPosition = tempPlayer.transform;

        tempGuiCamera = GameObject.Find("GUI Camera").GetComponent<GUIcamera>();
        tempGuiCamera.playerCar = tempPlayer;
        // prendiamo il riferimento all'oggetto pausa e lo disabilitiamo
        pauseGUI = GameObject.Find("PauseGUI");
        // GameObject.Find only sees active objects, so the pause GUI is found before being hidden;
        // CountTrafficLights shows it again when the race starts.
        pauseGUI.SetActive(false);


        trafficLights = GameObject.Find("TrafficLights");
        trafficLightsScript = trafficLights.GetComponent<TrafficLgt>();
        trafficLightsRender = trafficLights.GetComponent<MeshRenderer>();
        // The lights stay invisible until the countdown begins.
        trafficLightsRender.enabled = false;
        semaforoAudio = trafficLights.GetComponent<AudioSource>();
        trafficLightsMat = trafficLights.renderer.material;
        // Each offset picks one quarter of the texture; the first three are shown during the
        // countdown and the fourth at the go signal.
        trafficOffset = new Vector2[] {new Vector2(0,0) , new Vector2(.5f,.5f),new Vector2(0,.5f),new Vector2(.5f,0)};

        // Every AudioSource found at this point; their current volumes are stored as the baseline
        // for muting and restoring.
        audioRoba = FindObjectsOfType(typeof(AudioSource)) as AudioSource[];
        audioRobaVolume = new float[audioRoba.Length];
        for (int i = 0; i < audioRoba.Length; i++) {
            audioRobaVolume[i] = audioRoba[i].volume;
        }
        audioMain = mainCamera.GetComponent<AudioSource>();
        audioMainVolume = audioMain.volume;
        audioInterfaccia = tempGuiCamera.audio;
        audioInterfacciaVolume = audioInterfaccia.volume;

        currentAudio = new bool[] {prefScript.GetBool("music") , prefScript.GetBool("sound") };

        tempGuiCamera.musicSet = currentAudio[0];
        tempGuiCamera.soundSet = currentAudio[1];

        // firstSet is still false here, so AudioSet applies the stored settings even though they
        // equal currentAudio; afterwards it only acts on a change.
        AudioSet(currentAudio[0],currentAudio[1],true);
        firstSet = true;

        achievementsScript = GameObject.Find("AchievementBox").GetComponent<achievementsGUI>();

        // Flags are read from prefs so an achievement earned in an earlier session is not
        // announced again.
        achievementsFirstTime[0] = prefScript.GetBool("peace_and_love");
        achievementsFirstTime[1] = prefScript.GetBool("miss_me_if_you_can");
        achievementsFirstTime[2] = prefScript.GetBool("zombie");
        achievementsFirstTime[3] = prefScript.GetBool("die_hard");
        achievementsFirstTime[4] = prefScript.GetBool("no_pain_no_gain");
        achievementsFirstTime[5] = prefScript.GetBool("unleash_hell");
        achievementsFirstTime[6] = prefScript.GetBool("bbq_of_clones");
        achievementsFirstTime[7] = prefScript.GetBool("clones_terminator");

        achievementsSoldi[0] = prefScript.GetBool("a_fistful_of_dollars");
        achievementsSoldi[1] = prefScript.GetBool("show_me_the_money");
        achievementsSoldi[2] = prefScript.GetBool("money_machine");
        soldiGuadagnati = prefScript.GetInt("monete_guadagnate");

        achievementsCondivisioni[0] = prefScript.GetBool("you_know_what");
        achievementsCondivisioni[1] = prefScript.GetBool("catwalk");
        achievementsCondivisioni[2] = prefScript.GetBool("let_s_buzz");
        achievementsCondivisioni[3] = prefScript.GetBool("rolling_and_action");
        achievementsCondivisioni[4] = prefScript.GetBool("paparazzi");
        achievementsCondivisioni[5] = prefScript.GetBool("roctuber");
        numeroCondivisioni[0] = prefScript.GetInt("condivisioni_fb");
        numeroCondivisioni[1] = prefScript.GetInt("condivisioni_replay");

        partiteMultiGiocate = prefScript.GetInt("partite_giocate_multiplayer");
        partiteMultiVinte = prefScript.GetInt("vittorie_multiplayer");
        achievementsMultiWin[0] = prefScript.GetBool("party_hero");
        achievementsMultiWin[1] = prefScript.GetBool("roc_band_leader");
        achievementsMultiWin[2] = prefScript.GetBool("lord_of_the_gang");
        achievementsMultiGameTime[0] = prefScript.GetBool("gangsta_party");
        achievementsMultiGameTime[1] = prefScript.GetBool("roc_clubber");
        achievementsMultiGameTime[2] = prefScript.GetBool("party_animal");
        achievementsMultiGameTime[3] = prefScript.GetBool("multiplayerholic");

        achievementsWin5Time = prefScript.GetBool("hi5");
        vittorieConsecutive = prefScript.GetInt("primo_di_fila");
        // Caps rendering at 30 frames per second.
        Application.targetFrameRate = 30;
    }

    void Start ()
    {
        for (int i = 0; i < audioRoba.Length; i++)
        {
            // These sources are left out; the traffic-light sound is started by Update when the
            // countdown begins.
            if (audioRoba[i].name != "Weapons" && audioRoba[i].name != "CarModel" && audioRoba[i].name != "TrafficLights")
                audioRoba[i].Play();
        }
        if (lvlScelto == 2)
        {
            waitReady = true;
        }
        else if ( lvlScelto == 3 )
        {
            if ( Network.isClient ) {
                // A client tells the server it finished loading, then polls until the server flags
                // play.
                GameObject.Find("GameManager").networkView.RPC("PlayerGameLoaded",RPCMode.Server);
                StartCoroutine("WaitForServerPlay");
            } else {
                StartCoroutine("WaitForPlayersLoad");
            }
        }
    }

    /// <summary>
    /// Polls every 0.1 seconds until the NetworkManager reports play, then lets the countdown
    /// begin.
    /// </summary>
    IEnumerator WaitForServerPlay () {
       while ( true ) {
            if ( netManagerScript.play == true ) {
                waitReady = true;
                break;
            }

            yield return new WaitForSeconds(0.1f);
       }
    }

    IEnumerator WaitForPlayersLoad () {
        // Countdown in polling steps: 0.1 per 0.1-second wait gives about 100 polls, roughly 10
        // seconds, before the server starts without the missing players.
        float timerLoad = 10;

        while ( true ) {
            timerLoad -= 0.1f;

            // Starts once every joined player has reported loading, or when the timer runs out.
            if (timerLoad <= 0 || netManagerScript.numGameLoaded == netManagerScript.numJoined ) {
                // Buffered so clients that process it late still receive the start signal.
                GameObject.Find("GameManager").networkView.RPC("ReadyToPlay",RPCMode.AllBuffered);
                // The server waits two seconds before its own countdown, giving clients time to
                // react to ReadyToPlay.
                yield return new WaitForSeconds(2);
                waitReady = true;
                break;
            }
        yield return new WaitForSeconds(0.1f);
        }
    }

    void Update ()     // update di gameController
    {
        // Semplice controllo che la fase di avvitamento della telecamera indietro non sia terminata
        if (!cameraInPosition && waitReady)
        {
            // Moves the camera offset toward its race offset at 3 units per second;
            // cameraInPosition stops this once it arrives.
            cameraScript.diff = Vector3.MoveTowards(cameraScript.diff, cameraScript.playDiff, 3 * Time.deltaTime);
            if (cameraScript.diff == cameraScript.playDiff)
                cameraInPosition = true;
        }

        if (start == true)
        {
            if (counterStart == true)
            {
                // Runs once: the flag set when the countdown began is cleared on the first frame
                // after start becomes true.
                counterStart = false;
                for (int i = 0; i < positions.Length; i ++ )
                {
                    // && binds tighter than ||, so with lvlScelto 2 every car is unfrozen, and
                    // with 3 only the local car.
                    if ( positions[i].mine == true && lvlScelto == 3 || lvlScelto == 2)
                      startBlock[i].constraints = RigidbodyConstraints.None;
                    positions[i].enabled =  true;
                }
            }

            // Rankings are recomputed about twice a second; the frame that does so adds no time to
            // the counter.
            if(counterPos > 0.5f) // somma di 0.5 sec
            {
                counterPos = 0;
                CalculatePositions();
            }
            else
            {
                counterPos += Time.deltaTime;
            }
        }
        else if (counterStart == false && waitReady == true)
        {
            // parte il contatore dei semafori DON'T STOP CAUSE YO' TIME IS RUNNING OUT
            counterStart = true;
            // counterStart, set just above, keeps this branch from restarting the countdown on
            // later frames.
            semaforoAudio.Play();
            StartCoroutine( CountTrafficLights() );
        }
    }

    /// <summary>
    /// Counts one death and unlocks at most one achievement per call, checking the highest
    /// threshold first. With 100 deaths and none unlocked, only no_pain_no_gain fires; the lower
    /// ones fire on later calls.
    /// </summary>
    public void MortiCount () {
        morti++;
        if ( morti >= 100 && !achievementsFirstTime[4] ){
            achievementsFirstTime[4] = true;
            achievementsScript.NewAchievement("no_pain_no_gain");
        }else if ( morti >= 25 && !achievementsFirstTime[3] ){
            achievementsFirstTime[3] = true;
            achievementsScript.NewAchievement("die_hard");
        }else if ( morti >= 10 && !achievementsFirstTime[2] ){
            achievementsFirstTime[2] = true;
            achievementsScript.NewAchievement("zombie");
        }
    }

    /// <summary>
    /// Same ladder as MortiCount for kills: 10, 25 and 100, highest checked first, one unlock per
    /// call.
    /// </summary>
    public void UccisioniCount () {
            uccisioni++;
        if ( uccisioni >= 100 && !achievementsFirstTime[7] ){
            achievementsFirstTime[7] = true;
            achievementsScript.NewAchievement("clones_terminator");
        }else if ( uccisioni >= 25 && !achievementsFirstTime[6] ){
            achievementsFirstTime[6] = true;
            achievementsScript.NewAchievement("bbq_of_clones");
        }else if ( uccisioni >= 10 && !achievementsFirstTime[5] ){
            achievementsFirstTime[5] = true;
            achievementsScript.NewAchievement("unleash_hell");
        }
    }

    /// <summary>
    /// Called once at the finish with pos as the 1-based final place. It stores deaths, kills, the
    /// win streak, multiplayer counts, cups and best time, then adds the race's coins to the
    /// totals.
    /// </summary>
    public void FineCorsaPref (int pos) {
        MoveJoystick.enabled = false;
        prefScript.SetInt("numero_morti",morti,true);
        prefScript.SetInt("numero_uccisioni",uccisioni,true);
        if ( pos == 1 ) {
            // Consecutive wins carry across races through primo_di_fila; any place other than
            // first resets it to 0.
            vittorieConsecutive +=1 ;
            prefScript.SetInt("primo_di_fila" , vittorieConsecutive, true);
            if ( !achievementsWin5Time && vittorieConsecutive >= 5){
                achievementsWin5Time = true;
                achievementsScript.NewAchievement("hi5");
            }
            if ( achievementsFirstTime[0] == false && tempGuiCamera.neverFire == true ){
                achievementsFirstTime[0] = true;
                achievementsScript.NewAchievement("peace_and_love");
            }
        }else {
            vittorieConsecutive = 0;
            prefScript.SetInt("primo_di_fila" , vittorieConsecutive, true);
        }
        if ( lvlScelto == 3 ) {
            // pos-1 turns the 1-based place into an index into the prize table.
            monetePG = monetePG + netManagerScript.vincita[pos-1];
            partiteMultiGiocate +=1;
            prefScript.SetInt("partite_giocate_multiplayer" , partiteMultiGiocate, true);
            // Ascending else-if ladder: the first game unlocks gangsta_party, and each later
            // threshold can only fire once the ones below it are set.
            if ( partiteMultiGiocate >= 1 && !achievementsMultiGameTime[0] ){
                achievementsMultiGameTime[0] = true;
                achievementsScript.NewAchievement("gangsta_party");
            }else if ( partiteMultiGiocate >= 10 && !achievementsMultiGameTime[1] ){
                achievementsMultiGameTime[1] = true;
                achievementsScript.NewAchievement("roc_clubber");
            }else if ( partiteMultiGiocate >= 25 && !achievementsMultiGameTime[2] ){
                achievementsMultiGameTime[2] = true;
                achievementsScript.NewAchievement("party_animal");
            }else if ( partiteMultiGiocate >= 100 && !achievementsMultiGameTime[3] ){
                achievementsMultiGameTime[3] = true;
                achievementsScript.NewAchievement("multiplayerholic");
            }
            if ( pos == 1 ) {
                partiteMultiVinte +=1;
                prefScript.SetInt("vittorie_multiplayer" , partiteMultiVinte, true);
                if ( partiteMultiVinte >= 10 && !achievementsMultiWin[0] ){
                    achievementsMultiWin[0] = true;
                    achievementsScript.NewAchievement("party_hero");
                }else if ( partiteMultiVinte >= 25 && !achievementsMultiWin[1] ){
                    achievementsMultiWin[1] = true;
                    achievementsScript.NewAchievement("roc_band_leader");
                }else if ( partiteMultiVinte >= 100 && !achievementsMultiWin[2] ){
                    achievementsMultiWin[2] = true;
                    achievementsScript.NewAchievement("lord_of_the_gang");
                }
            }
        }else {
            // Offline prizes come from the track prefab, indexed by place like the network table.
            monetePG = monetePG + infoPista.vincita[pos-1];
            // salvataggio coppe guadagnate
            string coppe = prefScript.GetString("Coppe");
            if ( pos <= 3 ) {
                // Place 1, 2 or 3 is worth 3, 2 or 1; the digit is only replaced by a better cup.
                if ( 4-pos > int.Parse(coppe[idTrack].ToString()) ) {
                    // Starts as null; string concatenation treats null as empty. For Coppe "0120",
                    // idTrack 2 and pos 1, the result is "0130".
                    string tempCoppe = null;
                    for (int i = 0; i < coppe.Length; i++) {
                        if ( i == idTrack) {
                            tempCoppe +=  (4-pos).ToString();
                        }else {
                            tempCoppe += coppe[i];
                        }
                    }
                    prefScript.SetString("Coppe",tempCoppe,false);
                }
            }
            // salvataggio best times
            string tag = "_Career_Record";
            // A stored 0 means no record yet, so the first finish always saves; after that only a
            // lower totalTime replaces it.
            if (prefScript.GetFloat(infoPista.trackName + tag) > currDriveScript.totalTime || prefScript.GetFloat(infoPista.trackName + tag) == 0)
                prefScript.SetFloat( infoPista.trackName + tag , currDriveScript.totalTime, false);
        }
        // Unlocked when the race ended with no coins earned.
        if ( achievementsFirstTime[1] == false && monetePG == 0 ){
            achievementsFirstTime[1] = true;
            achievementsScript.NewAchievement("miss_me_if_you_can");
        }
        ControlloSoldi(monetePG);
        prefScript.SetInt("monete_guadagnate",soldiGuadagnati,false);
        // Adds this race's coins to the stored balance, while ControlloSoldi keeps the lifetime
        // total used for achievements.
        prefScript.SetInt("my_money",monetePG + prefScript.GetInt("my_money"),false);
    }

    /// <summary>
    /// Exchange sort in descending posUnix order, so the car furthest along ranks first, then
    /// 1-based ranks are written back. posUnix values 5, 9, 7 end up ordered 9, 7, 5 with ranks 1,
    /// 2, 3.
    /// </summary>
    void CalculatePositions ()
    {
        for (int i = 0; i < positions.Length; i ++ )
        {
            for (int j = i+1; j < positions.Length ; j++)
            {
                if(positions[i].posUnix < positions[j].posUnix)
                {
                    AIkagnDrive temp = positions[i];
                    positions[i] = positions[j];
                    positions[j] = temp;
                }
            }
        }
        for (int i = 0; i < positions.Length; i ++ )
        {
            positions[i].position = i + 1;
        }
    }

    // coroutine per il semaforo
    IEnumerator CountTrafficLights ()
    {
        // Three one-second beeps, each showing the next light frame, then the go frame and a final
        // second before the race starts.
        trafficLightsRender.enabled = true;
        for (int i = 0 ; i < 3 ; i++ )
        {
            trafficLights.audio.PlayOneShot(trafficLightsScript.bip0);
            trafficLightsMat.SetTextureOffset("_MainTex",trafficOffset[i]);
            yield return new WaitForSeconds(1);
        }
        trafficLightsMat.SetTextureOffset("_MainTex",trafficOffset[3]);
        // The final tone is skipped when sound is off in currentAudio.
        if ( currentAudio[1] == true)
            trafficLights.audio.PlayOneShot(trafficLightsScript.bip1);

        yield return new WaitForSeconds(1);
        // Pause stays hidden during the countdown and becomes available only once the race starts.
        trafficLights.SetActive(false);                         // disabilitiamo l'oggetto dei semafori
        pauseGUI.SetActive(true);                              // abilitiamo l'oggetto per far uscire il pop up di pausa
        start = true;                                          // consentiamo al gicoatore di iniziare a giocare
    }

    /// <summary>
    /// Round-robin over the pool; the index advances before use, so with three effects successive
    /// calls return 1, 2, 0, 1 and so on.
    /// </summary>
    public Transform GetExplosionEffect(){
        ExplosionEffectsIndex++;
        if ( ExplosionEffectsIndex >= ExplosionParticle.Length ) {
            ExplosionEffectsIndex = 0;
        }
        return ExplosionParticle[ExplosionEffectsIndex];
    }
    /// <summary>
    /// Mutes or restores every gathered source and the main music, but only when a setting changes
    /// or on the first call from Awake. save writes the new settings to prefs.
    /// </summary>
    public void AudioSet ( bool music , bool sound , bool save = true) {

        if ( music != currentAudio[0] || sound != currentAudio[1] || firstSet == false) {
            if ( sound == true ) {
                for (int i = 0; i < audioRoba.Length; i++) {
                    // Restores the volume each source had in Awake, not a fixed level.
                    audioRoba[i].volume = audioRobaVolume[i];
                }
            }else {
                foreach(AudioSource audio in audioRoba) {
                    audio.volume = 0;
                }
            }
            if ( music == true ) {
                audioMain.volume = audioMainVolume;
            }else {
                audioMain.volume = 0;
            }

            // Recorded so that repeated calls with the same values skip the work above.
            currentAudio[0] = music;
            currentAudio[1] = sound;

            if ( save == true) {
               prefScript.SetBool("music",music,false);
               prefScript.SetBool("sound",sound,false);
            }
        }

        // The interface sound follows the GUI camera's soundSet on every call, regardless of the
        // sound argument.
        if ( tempGuiCamera.soundSet == true ) {
            audioInterfaccia.volume = audioInterfacciaVolume;
        }else {
            audioInterfaccia.volume = 0;
        }

    }

    /// <summary>
    /// When the app goes to the background during play, the game is paused through the GUI camera.
    /// </summary>
    void OnApplicationPause (bool appPause) {
        if ( appPause == true && tempGuiCamera.enabled == true ) {
            tempGuiCamera.PauseGame(true);
        }
    }

    /// <summary>
    /// Adds race coins to the lifetime total. The checks are independent ifs, so one call can
    /// unlock several: jumping from below 10000 to 30000 unlocks both show_me_the_money and
    /// a_fistful_of_dollars.
    /// </summary>
    void ControlloSoldi (int quanto) {
        soldiGuadagnati+=quanto;
        if ( soldiGuadagnati >= 100000 && !achievementsSoldi[2]) {
            achievementsSoldi[2] = true;
            achievementsScript.NewAchievement("money_machine");
        }
        if ( soldiGuadagnati >= 25000 && !achievementsSoldi[1]) {
            achievementsSoldi[1] = true;
            achievementsScript.NewAchievement("show_me_the_money");
        }
        if ( soldiGuadagnati >=  10000 && !achievementsSoldi[0]) {
            achievementsSoldi[0] = true;
            achievementsScript.NewAchievement("a_fistful_of_dollars");
        }
    }

    /// <summary>
    /// cosa 0 counts a score share and 1 a replay share; each count is saved and checked against
    /// 100, 25 and 10, highest first. Any other value is ignored.
    /// </summary>
    public void ControlloCondivisioni ( int cosa ){
        switch( cosa ) {
            case 0:
                numeroCondivisioni[0] +=1;
                prefScript.SetInt("condivisioni_fb" , numeroCondivisioni[0], false);
            if ( numeroCondivisioni[0] >= 100 && !achievementsCondivisioni[2]) {
                achievementsCondivisioni[2] = true;
                achievementsScript.NewAchievement("let_s_buzz");
            }else if ( numeroCondivisioni[0] >= 25 && !achievementsCondivisioni[1]) {
                achievementsCondivisioni[1] = true;
                achievementsScript.NewAchievement("catwalk");
            }else if ( numeroCondivisioni[0] >= 10 && !achievementsCondivisioni[0]) {
                achievementsCondivisioni[0] = true;
                achievementsScript.NewAchievement("you_know_what");
            }
            break;
            case 1:
                numeroCondivisioni[1] +=1;
                prefScript.SetInt("condivisioni_replay" , numeroCondivisioni[1], false);
            if ( numeroCondivisioni[1] >= 100 && !achievementsCondivisioni[5]) {
                achievementsCondivisioni[5] = true;
                achievementsScript.NewAchievement("roctuber");
            }else if ( numeroCondivisioni[1] >= 25 && !achievementsCondivisioni[4]) {
                achievementsCondivisioni[4] = true;
                achievementsScript.NewAchievement("paparazzi");
            }else if ( numeroCondivisioni[1] >= 10 && !achievementsCondivisioni[3]) {
                achievementsCondivisioni[3] = true;
                achievementsScript.NewAchievement("rolling_and_action");
            }
                break;
        }
    }

    public void RaccoltaMonete( Transform colliso , int valore){
        // Only coins hit by the local player's car count toward monetePG.
        if ( colliso == currDriveScript.transform) {
            monetePG += valore;
        }
    }

    // Per identificare la pista target
    public void LetturaPista () {
            // The scene name must start with four digits: Substring throws on a shorter name, and
            // int.Parse throws on anything but digits. "0003" gives idTrack 3.
            idPista = Application.loadedLevelName.Substring(0,4);
            idTrack = int.Parse(idPista);
    }
}
