using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class NetworkManager : MonoBehaviour {
	
	//Game name
	public string gameName="FaccineP";
	
	// GUI related
	private string serverName = string.Empty;
	public  string serverPort =	"25000";
	public  string username =string.Empty;
	public  string password = string.Empty;
	public  string maxPlayers = "5";
	public bool privateServer = false;
	public bool dedicated = false;
	public bool showAdminMenu = false;
	private HostData[] hostList;
	private Vector2 scrollPosition = Vector2.zero;
	private Color textNormalColor = new Color(204f, 204f, 204f);
	public GUIText debug;
	
	//network
	public bool startFinishTimer;
	public  float finishTimer;//questo timer è quello che conta quanto tempo deve passare prima di segnare il superamento del traguardo di tutti gli altri attri giocatori nel server
	public Texture[] Tacche;
	public bool inGame = false;
	public Transform[] spawnZones;
	public int refreshHostTime;
	
	public GUISkin myskin;
	
	public Texture[] arrayTexture;
	//[0]->GUI_zero_label
	//[1]->lgcButton
	//[2]->Texture_posizioni
	//[3]->Texture_bot
	
	//tacche
	private int taccheTot;
	private int tacchePiene;
	private int taccheDisponibili;
	
	public int costToPlay;
	public int costToCreate;
	public int costToJoin;
	public int costTacca;
	//quanto ho pagato per entrare nel server di un altro giocatore
	private int costPaid;
	
	private PrefController prefScript;
	
	public TextMesh[] namesMesh;
	public TextMesh[] bulletNamesMesh;
	
	//playerController
	private GameObject playerObject;
	private string carPG;
	// bullet data
	private string bulletName;
	public  string bulletname;
	
	//global GUI percX-Y
	private float percWidth;
	private float percHeight;
	
	//rapporto di schermo
	public float rapporto;
	
	//dynamic font size
	private int font;
	private int soldiStrAdp;
	
	// gara icons
	private Texture pgIcon;
	private Texture trackIcon;
	private string trackName;
	private string trackLoadName;
	private Texture[] tracksIcons;
	public  Texture[] personaggiIcons;
	
	//server comment
	private string hostInfo;
	private float startTime;
	private int commentArayLenght = 8;

	//timer gara Network
	public float countDownSeconds;
	private float restSeconds;
	private int roundedRestSeconds;
	private int displaySeconds;
    private int displayMinutes;
	
	
	//IAP shop
	private UM_BillingExample IAPshop;
	
	//traccia del livello scelta
	private string idTrack;

	
	//stringa tacche
	private string taccheString;
	private string noTacche;
	private string messagePopup;
	private string[] noMoney;
	
	//debug var
	private bool isRefreshing = false;
	private bool buttonIsPushed=false;
	
	//network var
	private bool playerSpawned = false;
	private string myComment;
	private int myWheel;
	private int myBullet;
	private NetworkPlayer[] playersArray;
	
	//multiplayer taccheScript
	private MultiplayerTaccheScript multiTaccheScript;
		
	//load Script
	public LoadScreen loadScript;
	
	//multiplayer pacchetto infinito
	private bool multiInfinito = false;
	private bool popupOpen = false;
	
	//script di gioco
	private gameController gameControllerScript;
	
	
	public int emptySP = 0;
	public int numJoined = 0;
	public int numGameLoaded = 0;
	public bool play = false;
	public int myMoney;
	
	//BOOLEANA PER FARE IN MODO CHE L'UPDATE VENGA INTERROTTA
	public bool acceso;
	public string moneyStr;
	
	private Rect boxNetDx,boxNetSx,guiHostListRect,backRect, rectStart;
	private Rect moneyPgRectS,moneyPgRectA,moneyPgRectB,iconMoney;
	private Rect labelGrayA1,labelGrayB1,labelGrayA2,labelGrayB2;
	private Rect buttonQuickPlay,buttonNewRoom;
	private Rect selectPg,selectPgBox,selectTrack,selectTrackBox;
	private Rect moreTaccheRect,boxAllert,buttonCloseAllert,buttonCloseAllert2,buttonShopAllert,boxLeader;
	
	private string[] hashTransalte;
	//multiplayer vincita
	public int[] vincita = new int[5];

	//achievements script
	private achievementsGUI achievementsScript;
	private bool achievamentCreateFirstTime;
	private bool once;
	
	//language string translation
	private LanguageController langScript;
	private bool bestemmia;
	
	private void Awake(){
		//azzero cache della masterserver, in modo da avere la sua lista pulita
		//e evitare entries da server passati
		MasterServer.ClearHostList();
		MasterServer.updateRate=0;
		
		//prendo le prefernze dallo script delle prefs
		prefScript = transform.GetComponent<PrefController>();
		langScript=transform.GetComponent<LanguageController>();
		
		//prendo la stringa rappresentante il mio username e la assegno
		username = prefScript.GetString("user_name");
		//prendo il pg scelto dalle prefs
		carPG = prefScript.GetString("car_selected");
		//creo la stringa del comment server
		serverName=username+"-"+prefScript.GetString("player_email");
		//prendo la stringa dei miei soldi
		myMoney = prefScript.GetInt("my_money");
		
		//prendo la stringa che identifica le tacche disponibili
		taccheString = prefScript.GetString("multiplayer_bars");
		//controllo s eho preso il pacchetto infinito
		multiInfinito = prefScript.GetBool("multiplayer");
		
		//se ho comprato pacchetto infinito tacche piene
		if(multiInfinito){
			taccheString="2222222222";
			HandleTaccheString(taccheString);
		}
		else{ //altro tacche prese
			HandleTaccheString(taccheString);
			//prendo lo script che gestisce le tacche
			multiTaccheScript= GetComponent<MultiplayerTaccheScript>();
			//leggo-aggiorno tacche
			multiTaccheScript.LeggoAggiornoTacche();
		}
		
		//load dinamico delle texture
		tracksIcons= Resources.LoadAll<Texture>("TracksTextures/");
		personaggiIcons=Resources.LoadAll<Texture>("Personaggini/");
		
		//calcolo la traccia di gioco e la carico
		string trackIdNumber = prefScript.GetInt("track_selected").ToString();
		
		for(int i=4;i>trackIdNumber.Length;i--){
			idTrack=idTrack+"0";
		}
		idTrack=idTrack + trackIdNumber;
		GameObject selectedTrack = Resources.Load("Tracks/Track_"+idTrack,typeof(GameObject)) as GameObject;
		
		//prendo le info del livello di gioco
		Track_Load trackComponent = selectedTrack.GetComponent<Track_Load>();
		
		//invio le stringhe per il nome della traccia e per il nome del livello da caricare
		string[] splitLevel = trackComponent.trackName.Split('_');
		trackName=splitLevel[1];
		if(splitLevel.Length>=3) trackName=trackName+" "+splitLevel[2];
		trackLoadName=trackComponent.trackName;
		
		//carico la texture della traccia di gioco
		trackIcon=trackComponent.bkgTex;
		
		//imposto la stringa dei soldi
		moneyStr=myMoney.ToString();
		soldiStrAdp=moneyStr.Length;

		
		//carico il pg scelto dalle prefs
		playerObject= Resources.Load("RacingCars/"+carPG,typeof(GameObject)) as GameObject;
		//carico la texture dell'icona del pg scelto
		pgIcon=playerObject.GetComponent<AIkagnDrive>().iconTexture;
		//azzero il numero di giocatori connessi
		numJoined=0;
		
		//carico il numero di arma e ruota scelta dalle prefs
		myWheel=prefScript.CarsChosenWheelRead(playerObject.name);
		myBullet=prefScript.CarsBulletRead(playerObject.name);
		
		
		//alloco l'array delle network player con la lungezza tot 
		//del numero di spawn nel cludua
		playersArray=new NetworkPlayer[spawnZones.Length];
		
		//calcolo le dimensioni percentuali
		percWidth = Screen.width*0.01f;
		percHeight = Screen.height*0.01f;
		
		//calcolo il fontsize
		font=Mathf.RoundToInt(Screen.width*0.01875f);
		
		//calcolo il rapporto di schermo
		rapporto=(float)Screen.width/(float)Screen.height;
		
		rapporto=Mathf.Round(rapporto*1000)/1000;
		
		//inizializzo rect
		moneyPgRectS = new Rect(percWidth*92,2*percHeight,percWidth*7,percWidth*7);
		moneyPgRectA = new Rect(percWidth*(84-(soldiStrAdp*2)),percHeight*3,2*percWidth,4*percWidth);
		moneyPgRectB = new Rect(percWidth*(86-(soldiStrAdp*2)),percHeight*3,((soldiStrAdp*2)+8)*percWidth,4*percWidth);
		iconMoney = new Rect(percWidth*(85-(soldiStrAdp*2)),percHeight*3,4*percWidth,4*percWidth);
		
		//back button
		backRect = new Rect(percWidth*1,86*percHeight,percWidth*9,percWidth*9);
		
		//pulsante start
		rectStart = new Rect(percWidth*90,percHeight*86,percWidth*9,percWidth*9);
		
		float altezza = Mathf.Abs(rectStart.y-moneyPgRectS.yMax);
		
		boxNetDx = new Rect(percWidth*71,moneyPgRectS.yMax+(altezza*0.02f),percWidth*28.5f,altezza*0.97f);
		boxNetSx = new Rect((0.5f*percWidth),moneyPgRectS.yMax+(altezza*0.02f),percWidth*70,altezza*0.97f);
		
		guiHostListRect = new Rect(Screen.width/2-percWidth*49,
									Screen.height/2-percHeight*36.25f,
									boxNetSx.width,boxNetSx.height);
		
		//start game button
		buttonQuickPlay=new Rect(boxNetDx.center.x+percWidth*2.75f,
								boxNetDx.y+(boxNetDx.height*0.2f)-percWidth*4.5f,
								percWidth*9,percWidth*9);
		
		//box grigia
		labelGrayB1=new Rect(buttonQuickPlay.x-(percWidth*12),
							buttonQuickPlay.center.y-percWidth*2,
							percWidth*13,percWidth*4);
		labelGrayA1=new Rect(labelGrayB1.x-(percWidth*2.5f),
							labelGrayB1.y,
							percWidth*2.5f,percWidth*4);

		//select player button
		selectPg=new Rect(boxNetDx.x+(boxNetDx.width*0.25f)-percWidth*3.5f,
							boxNetDx.center.y-percWidth*3.5f,
							percWidth*7,percWidth*7);
		
		selectPgBox=new Rect(boxNetDx.x+(boxNetDx.width*0.25f)-percWidth*4,
							boxNetDx.center.y-percWidth*4,
							percWidth*8,percWidth*8);
		
		//select track button
		selectTrack=new Rect(boxNetDx.x+(boxNetDx.width*0.75f)-percWidth*3.75f,
							boxNetDx.center.y-percWidth*3.75f,
							percWidth*7.5f,percWidth*7.5f);
		
		selectTrackBox=new Rect(boxNetDx.x+(boxNetDx.width*0.75f)-percWidth*4,
							boxNetDx.center.y-percWidth*4,
							percWidth*8,percWidth*8);
		
		//create new host button
		buttonNewRoom=new Rect(boxNetDx.center.x+percWidth*2.75f,
								boxNetDx.y+boxNetDx.height*0.8f-percWidth*4.5f,
								percWidth*9,percWidth*9);
		
		//box grigia
		labelGrayB2=new Rect(buttonNewRoom.x-(percWidth*12),
							buttonNewRoom.center.y-percWidth*2,
							percWidth*13,percWidth*4);
		labelGrayA2=new Rect(labelGrayB2.x-(percWidth*2.5f),
							labelGrayB2.y,
							percWidth*2.5f,percWidth*4);
		
		//more tacche button
		moreTaccheRect=new Rect(percWidth*(taccheTot+1.5f)*5,
								moneyPgRectB.y-(buttonQuickPlay.height*0.25f),
								buttonQuickPlay.width,buttonQuickPlay.height);
		
		boxAllert=new Rect((50*percWidth)-(22.5f*percWidth),
							(50*percHeight)-(12.5f*percWidth),
							percWidth*45,percWidth*25);
		
		
		float dist=(percWidth*1.5f);
		
		//react button
		buttonShopAllert=new Rect(boxAllert.x+(boxAllert.width*0.5f)-(percWidth*9*0.5f),
									boxAllert.y+boxAllert.height-(percWidth*7.2f)
									-dist,
									percWidth*9,percWidth*9);
		
		//close button
		buttonCloseAllert=new Rect(boxAllert.x+boxAllert.width-(percWidth*5.4f)
									-dist,
									boxAllert.y+dist,
									percWidth*5.4f,percWidth*5.4f);
		
		//leaderboard rect
		boxLeader=new Rect((50*percWidth)-(percWidth*30),
							(50*percHeight)-(percWidth*20),
							percWidth*60,percWidth*40);
		//close2 button
		buttonCloseAllert2=new Rect(boxLeader.x+boxLeader.width-(percWidth*5.4f)
									-dist,
									boxLeader.y+dist,
									percWidth*5.4f,percWidth*5.4f);
		

		//carico le stringhe prefebbricate del messaggio di errore tacca/soldi
		
		noMoney=new string[2];
		noMoney[0]=langScript.Translate("no_money");
		noMoney[1]=langScript.Translate("no_money_end");
		noTacche=langScript.Translate("no_tacche");
		
	}
	private void Start(){
		hashTransalte=new string[4];
		hashTransalte[0]=langScript.Translate("connecting");
		hashTransalte[1]=langScript.Translate("refreshing");	
		hashTransalte[2]=langScript.Translate("play");	
		hashTransalte[3]=langScript.Translate("create");
		
		achievamentCreateFirstTime=prefScript.GetBool("diy");
	}
	
	[RPC]
	public void LoadLevel (string level, int lvlprefix){

			//INIZIO DEL GIOCO
			if(Application.loadedLevelName=="NetworkRoom" || Application.loadedLevelName=="_Loader"){
				inGame = true;
				if(!multiInfinito){
					prefScript.SetString("multiplayer_bars",taccheString,true);
				}
			}
			//assegno lo script di caricamento
			loadScript.enabled=true;
			StartCoroutine(loadScript.LoadLevel(level,true));
	}
	
	[RPC]
	private void ReadyToPlay(){
		play=true;
	}
	[RPC]
	private void UpdateArrayVincita(int numPlayers){
		
		numJoined=numPlayers;

		Vector3 valoriScritte = UpdateGuiVincita(numPlayers);
		
		vincita[0]=(int)valoriScritte.x;
		vincita[1]=(int)valoriScritte.y;
		vincita[2]=(int)valoriScritte.z;

		vincita[3]=0;
		vincita[4]=0;
	}
	[RPC]
	public void PlayerGameLoaded(){
		numGameLoaded++;
	}
	
	[RPC]
	public void SendNumJoined(int numj,int eSP){
		numJoined=numj;
		emptySP=eSP;
		
		//spawno il personaggionon appena finisco di entrare nel server
		if(!playerSpawned && emptySP>=0 && emptySP<spawnZones.Length){
			//cotrollo la posizione dallo script di selzione
			SelezioneScript.multiPlayerPos=numJoined;
			SpawnPlayer();
			playerSpawned=true;
		}
	}
	[RPC]
	private void SendCommentToServer(string comment){
		MasterServer.UnregisterHost();
		MasterServer.RegisterHost(gameName,serverName,comment);
		myComment=comment;
	}
	
	[RPC]
	private void SetupNetworkRoom(int numJ,string name,string bn){
		
			if(numJ<0 || numJ>=namesMesh.Length || numJ>=bulletNamesMesh.Length || name==null) return;
		
			namesMesh[numJ].text=(name.Length>5?name.Substring(0,5):name)+"...";
			bulletNamesMesh[numJ].text=bn;
		
	}
	
	[RPC]
	private void QuitAllClients(bool moneyBack){
		
		if(moneyBack){
			GetMyMoneyBack();
		}
		
		BackToRoom();
	}
	
	[RPC]
	private void EndRace(){
		
		//gamecontroller 
		if(!gameControllerScript.currDriveScript.finished){
			
			gameControllerScript.currDriveScript.EndRace(true);
		}
		
	}
	
	public bool doneTesting = false;
	private bool probingPublicIP = false;
	private bool useNat = false;
	private string testStatus = "Testing network connection capabilities.";
	private string testMessage = "Test in progress.";
	private string shouldEnableNatMessage = string.Empty;
	private ConnectionTesterStatus connectionTestResult = ConnectionTesterStatus.Undetermined;
	private float timer;
	
	void TestConnection (){
		// Start/Poll the connection test, report the results in a label and react to the results accordingly
		connectionTestResult = Network.TestConnection();
		switch (connectionTestResult)
		{ 
			case ConnectionTesterStatus.Error: 
				testMessage = "Problem determining NAT capabilities";
				doneTesting = true;
				break;
				
			case ConnectionTesterStatus.Undetermined: 
				testMessage = "Undetermined NAT capabilities";
				doneTesting = false;
				break;
				
			case ConnectionTesterStatus.PublicIPIsConnectable:
				testMessage = "Directly connectable public IP address.";
				useNat = false;
				doneTesting = true;
				break;
				
			// This case is a bit special as we now need to check if we can 
			// circumvent the blocking by using NAT punchthrough
	        	case ConnectionTesterStatus.PublicIPPortBlocked:
	        		testMessage = "Non-connectable public IP address (port " + serverPort + " blocked), running a server is impossible.";
	        		useNat = false;
	        		// If no NAT punchthrough test has been performed on this public 
	        		// IP, force a test
	        		if (!probingPublicIP)
	        		{
					connectionTestResult = Network.TestConnectionNAT();
	        			probingPublicIP = true;
	        			testStatus = "Testing if blocked public IP can be circumvented";
        				timer = Time.time + 10;
	        		}
	        		// NAT punchthrough test was performed but we still get blocked
	        		else if (Time.time > timer)
	        		{
			          	probingPublicIP = false; 		// reset
			          	useNat = true;
			          	doneTesting = true;
	        		}	
	        		break;
	        		
	        	case ConnectionTesterStatus.PublicIPNoServerStarted:
	        		testMessage = "Public IP address but server not initialized, it must be started to check server accessibility. Restart "
	        			+ "connection test when ready.";
	        		break;
	   
			case ConnectionTesterStatus.LimitedNATPunchthroughPortRestricted: 		
				testMessage = "Limited NAT punchthrough capabilities. Cannot "
					+ "connect to all types of NAT servers. Running a server "
					+ "is ill advised as not everyone can connect.";
				useNat = true;
				doneTesting = true;
				break;
				
			case ConnectionTesterStatus.LimitedNATPunchthroughSymmetric: 
				testMessage = "Limited NAT punchthrough capabilities. Cannot "
						+ "connect to all types of NAT servers. Running a server "
						+ "is ill advised as not everyone can connect.";
				useNat = true;
				doneTesting = true;
				break;		
				
			case ConnectionTesterStatus.NATpunchthroughAddressRestrictedCone: 	
			case ConnectionTesterStatus.NATpunchthroughFullCone: 					
				testMessage = "NAT punchthrough capable. Can connect to all "
						+ "servers and receive connections from all clients. Enabling "
						+ "NAT punchthrough functionality.";
				useNat = true;
				doneTesting = true;
				break;
			
			default:
				testMessage = "Error in test routine, got " + connectionTestResult;
				break;
		}
		
		if (doneTesting)
		{
			if (useNat)
				shouldEnableNatMessage = "When starting a server the NAT punchthrough feature should be enabled (useNat parameter)";
			else
				shouldEnableNatMessage = "NAT punchthrough not needed";
			
			testStatus = "Done testing";
			if(!isRefreshing)
				StartCoroutine("RefreshHostCoroutine",refreshHostTime);
		}
	}
	
	void StartServer (){
		
		if (serverPort == string.Empty || int.Parse(serverPort) <= 0 || int.Parse(serverPort) > 65535){
			debug.text = "Invalid Port Number\n" + debug.text;
		} else if (maxPlayers == string.Empty || int.Parse(maxPlayers) <= 0) {
			debug.text = "Invalid Max Players Number\n" + debug.text;
		} else if (serverName == string.Empty) {
			debug.text = "Invalid Server Name\n" + debug.text;
		} else if (username == string.Empty) {
			debug.text = "Invalid Userame\n" + debug.text;
		} else if (serverPort == string.Empty) {
			debug.text = "Invalid Port Number\n" + debug.text;
		} else if (privateServer && password == string.Empty){
			debug.text = "Invalid Password\n" + debug.text;
		} else if (password != string.Empty && privateServer) {	
			Network.incomingPassword = password;
			Network.InitializeServer(int.Parse(maxPlayers)-1, int.Parse(serverPort), useNat);
			MasterServer.RegisterHost(gameName,"[P]"+serverName);
		} else if (password == string.Empty || !privateServer) {	
			Network.InitializeServer(int.Parse(maxPlayers)-1, int.Parse(serverPort), useNat);
			hostInfo=CreateCommentString();//metodo che mi crea la stringa del commento
			MasterServer.RegisterHost(gameName,serverName,hostInfo);
		}
	}
	
	void OnLevelWasLoaded() {

		finishTimer=20.0f;
		bestemmia=false;
		
		if(Application.loadedLevelName=="NetworkRoom" || Application.loadedLevelName=="_Loader"){
			
			IAPshop=GameObject.Find("Unibill").GetComponent<UM_BillingExample>();
			bestemmia=true;
		}
		//se sono nei livelli in singleplayer, uccidi il network manager
		if(Application.loadedLevelName=="garege_ascensore" || Application.loadedLevelName=="chooseTrack"){
			Destroy(gameObject);
		}
		
		//distruggo lo script di loading se è non nullo
		if(loadScript!=null) Destroy(loadScript.gameObject);
		//prendo lo script di loading su ogni livello diverso dal loader
		if(Application.loadedLevelName!="_Loader") {
			loadScript=GameObject.Find("Load").GetComponent<LoadScreen>();
		}
		
		
		if(Application.loadedLevelName=="NetworkRoom"){
			//prendo lo script delle achievements
			achievementsScript=GameObject.Find("AchievementBox").GetComponent<achievementsGUI>();
		}
		
		//da eseguire solo all'avvio di livelli diverso dal network room e da _loader
		if(Application.loadedLevelName!="NetworkRoom" && Application.loadedLevelName!="_Loader")  {
			
			gameControllerScript = GameObject.Find("zGameControl").GetComponent<gameController>();
			
			//disattivo tutti gli spawn point: scombussola la posizione dei giocatori
			SetSpawnPoints(false);

		}else{ //eseguire i metodi sotto nel network room
			
			SetSpawnPoints(true);
		}
		
	}
	
	void SetSpawnPoints(bool value){
		
		for(int i=0;i<spawnZones.Length;i++){
			spawnZones[i].gameObject.SetActive(value);
		}
	}
	void OnServerInitialized() {
		if (dedicated) {
			showAdminMenu = true;
		} else {
			//Spawn player locally
			SpawnPlayer();
			
			emptySP++;
			
			playerSpawned=true;
		}
	}
	void JoinServer(HostData hostdata) {
		/* aggiorno il commento del server IN QUESTA FUNZIONE
		 * SONO DA GIOCATORE; PRENDO QUI IL COMMENTO E LO MODIFICO
		 * NEL PARAMETRO DEL GIOCATORE, IN MODO DA MANTENERLO ANCHE NEL CASO 
		 * IN CUI IO NON FACCIO IL BACK DAL SERVER.
		 * ( QUESTA E' UNA VARIABILE LOCALE DEL MIO CLIENT => MANTIENE 
		 * IL VALORE FINO ALLA SUA DISTRUZIONE)
		 */
		
		int index = 3+hostdata.connectedPlayers;
		
		myComment=UpdateCommentString(hostdata.comment,index,pgIcon.name);
		
		//gestisco la connessione al server nel caso in cui il serve sia protetto 
		//oppure no con password
		if (hostdata.passwordProtected) {
			Network.Connect(hostdata, password);
		} else {
			Network.Connect(hostdata);
		}
	}
	
	void OnFailedToConnect(NetworkConnectionError error) {
		debug.text = "Error: " + error.ToString() + "\n" + debug.text;
		//non sono entrato: mi ridanno i soldi e i pulsanti rispondono di nuovo
		GetMyMoneyBack();
		buttonIsPushed=false;
	}
	
	void OnPlayerDisconnected(NetworkPlayer player) {
		
		//remove network Player
		Network.RemoveRPCs(player);
		//destroy del suo Network Player
		Network.DestroyPlayerObjects(player);
		//chiudo la connessione con il giocatore
		Network.CloseConnection(player,true);
		//cancello dal server
		MasterServer.UnregisterHost();
		//ricalcolo l'indice dell'inserimento, visto che il giocatore ad
		//all'interno del array commentString che ha perso la connessione
		//era nell'indice 3+numConnessioni ma oramai il server non è più pieno ed in player slot 
		//in lobbyhost che ha perso il giocatore è aperto, si deve scollare di un valore 
		int index=3+Network.connections.Length-1;
		
		//uso la variabile comment server, in quanto tiene conto del mio ultimo inserimento
		//nell'hostlist
		
		
		string comment=UpdateCommentString(myComment,index,
									arrayTexture[3].name);
		
		//inserisco un nuovo host in lista
		MasterServer.RegisterHost(gameName,serverName,comment);
		
		//cerco quale player si è dcnto per avere il suo indice d'inserimento con la network view
		int indice=SearchDisconnectedPlayer(player);
		
		//cancello la scritta del posto dove si trovava il giocatore dcnted
		namesMesh[indice].text=string.Empty;
		bulletNamesMesh[indice].text=string.Empty;//arma del giocatore in esecuzione
			
		//il prossimo che entri crea un nuovo network player nella posizione
		//di un giocatore che ha abbandonato la lobby
		emptySP=indice;
		numJoined--;
		
	}
	void OnPlayerConnected(NetworkPlayer player) {
		numJoined++;	
		playersArray[emptySP]=player;
		//imposta numJoined nel client, e di ogni network player
		networkView.RPC("SendNumJoined",RPCMode.Others,numJoined,emptySP);
		//il prossimo posto libero: il primo non tenuto da un giocatore connesso
		emptySP=1;
		while(emptySP<playersArray.Length && System.Array.IndexOf(Network.connections,playersArray[emptySP])>=0) emptySP++;
	}
	
	int SearchDisconnectedPlayer(NetworkPlayer player){
	
		for(int i=0;i<playersArray.Length;i++){
			if(playersArray[i]==player){
				return i;
			}
		}
		return 0;
	}
	
	void OnApplicationQuit(){
		if(Network.isServer){
			networkView.RPC("QuitAllClients",RPCMode.OthersBuffered,true);//messaggio che quit dal client
			
		}
		Network.Disconnect();
	}
	
	void OnDisconnectedFromServer(NetworkDisconnection info) {
		
		if(info==NetworkDisconnection.Disconnected){
			debug.text = "Disconnected\n" + debug.text;
		}else if(info==NetworkDisconnection.LostConnection){
			debug.text = "LostConnection\n" + debug.text;
		}
		
		//inviare messaggio che faccia tornare tutti alla room 
		//sia quello che sta eseguendo il quiting sia gli altri
		BackToRoom();

	}
	
	private int SearchHostToJoin(){
		
		for(int i=0;i<hostList.Length;i++){
			if(hostList[i].connectedPlayers<int.Parse(maxPlayers)){
				return i;
			}
		}
		return -1;
	}
	
	void OnConnectedToServer() {
		//invio al server la stringa del mio comment server
		//in modo che aggiorni la lista dei players
		networkView.RPC("SendCommentToServer",RPCMode.Server,myComment);
	}
	
	private string CreateCommentString(){
		
		return	string.Empty +
			serverName+"%"+trackName+"%"+trackIcon.name+"%"+pgIcon.name+
			"%"+arrayTexture[3].name+"%"+arrayTexture[3].name+"%"+arrayTexture[3].name+"%"+arrayTexture[3].name+string.Empty;
	}
	
	private string UpdateCommentString(string comment,int index,string value){
		
		//sostituisco il valore all'indice dato nella stringa divisa da %
		//STRINGA CON %
		string[] stringToEdit=comment.Split('%');
		//STRINGA RICOSTRUITA
		string newComment=string.Empty;

		for(int i=0;i<commentArayLenght;i++){
			
			string part=i<stringToEdit.Length?stringToEdit[i]:string.Empty;
			if(i==index){
				newComment=newComment+value+(i<commentArayLenght-1?"%":string.Empty);
			}else if(i==commentArayLenght-1){
				newComment=newComment+part+string.Empty;
			}else{
				newComment=newComment+part+"%";
			}
		}
	
		return newComment;
	}
	
	private Texture IconAt(Texture[] icons,string value){
		int idx;
		if(icons!=null && int.TryParse(value,out idx) && idx>=0 && idx<icons.Length){
			return icons[idx];
		}
		return null;
	}
	
	private void SpawnPlayer() {
		//spawno un network player nel punto di spawn con id sez linka al mio array delle zone
		GameObject player = Network.Instantiate(playerObject,
			spawnZones[emptySP].transform.position+new Vector3(0,0,0.37f),Quaternion.identity, 0) as GameObject;
		//imposto il name
		player.networkView.RPC("SetUsername",RPCMode.AllBuffered,username);
		//imposto le varie strutture
		player.networkView.RPC("NetGetWheels",RPCMode.AllBuffered,myWheel);
		player.networkView.RPC("NetGetBullets",RPCMode.AllBuffered,myBullet);
		
		//se sono nella room aggiorno le indicazioni di spawn gia occupate da altri player e da me
		if(Application.loadedLevelName=="NetworkRoom"){
			//comunico di spawnarmi in corrispondenza
			//di emptySP
			networkView.RPC("SetupNetworkRoom",RPCMode.AllBuffered,
				                emptySP,username,bulletname);
		}
		
	}
	
	private void RefreshHostList() {
		MasterServer.ClearHostList();
		MasterServer.RequestHostList(gameName);
		
	}
	
	//metodo per gestire la stringa delle tacche;
	//calcolo il numero di tacche piene prendibili, quelle di riserva 
	//e il numero di tacche rimaste;
	//infine imposto la stringa aggiornata con i valori

	public void HandleTaccheString(string tacche){
		
		tacchePiene=0;
		taccheDisponibili=0;
		taccheTot=tacche.Length;

		//for per prendere il numero di tacche piene e disponibili al momento, totali
		for(int i=0;i<taccheTot;i++){
			if(tacche[i]=='1'){
				taccheDisponibili++;
			}else if(tacche[i]=='2'){
				tacchePiene++;
			}
		}

		taccheString=tacche;//mi salvo la stringa in taccheString;
	}

	private void ClearTextMesh(TextMesh[] textArray){
		
		for(int i=0;i<textArray.Length;i++){
			textArray[i].text=string.Empty;
		}
	}
	
	IEnumerator RefreshHostCoroutine(float refreshTime) {
		testMessage=testMessage
		+"\n\nRefreshing hostlist...\n\n";

		isRefreshing=true;

		while(true){
			MasterServer.ClearHostList();
			MasterServer.RequestHostList(gameName);
			yield return new WaitForSeconds(refreshTime);
			
			hostList = MasterServer.PollHostList();
		}
	}
	
	void OnMasterServerEvent(MasterServerEvent msEvent) {
		if (msEvent == MasterServerEvent.HostListReceived)
			hostList = MasterServer.PollHostList();
	}
	
	private Vector3 UpdateGuiVincita(int numPlayers){
		float x=0;
		float y=0;
		float z=0;
		
		switch(numPlayers+1){
		case 5:
			x=250;
			y=100;
			z=50;
			
			break;
		case 4:
			x=200;
			y=100;
			z=50;
			
			
			break;
		case 3:
			x=250;
			y=50;
			z=0;
			
			break;
		case 2:
			x=250;
			y=0;
			z=0;
		
			break;
		default:
			x=250;
			y=0;
			z=0;
			break;
		}
		
		return new Vector3(x,y,z);
	}
	
	private void UpdateGuiHostList(){
		
		
		GUI.BeginGroup(guiHostListRect);
		//variabili per il posizionamento della scrollView
		//altezza della schermata in poena del bottone con label e pg icon
		float stepH = 30.5f*percHeight;
		//altezza dello scroll
		float scrollV=(-4*percHeight);
		
		
		
		//lunghezza della stringa hostlist
		int length = hostList.Length;
		
		//inizio della scrollview
		scrollPosition = GUI.BeginScrollView ( new Rect(percWidth, 
		                                                11, 
		                                                68.6f * percWidth, 
		                                                67.5f*percHeight),
		                                                scrollPosition, 
		                                                new Rect(0, 0,
		                                                percWidth*65, 
		                                                scrollV + ((stepH-15) 
		                                                *length))
		                                                );
		
		
		GUI.color = textNormalColor;
		
		
		//ciclo per fare vedere tutti gli host disponibili
		
			for(int i=0; i<length; i++){
				
				//divido la stringa dell'hostlist.comment in un vettore divisa '%'
				//salvo la stringa nel aarray
				string tempStr = hostList[i].comment;
				
				//[0] -> serverName : nome del server
				//[1] -> trackName : nome della traccia 
				//[2] -> trackName : numero nome traccia
				//[3] -> my_pgIcon	
				//[4]->[7] - > numeri interi della texture che rappresenta il personaggio con indice index
				
				string[] stringToRep=tempStr.Split('%');
				
				
				//se lo split va a buon fine
				if(stringToRep.Length==8){
					
					int num_player = hostList[i].playerLimit;
					int num_connect = hostList[i].connectedPlayers;
					
				
					//mostro nomi del host
					Texture hostIcon=IconAt(personaggiIcons,stringToRep[3]);
					if(hostIcon!=null)
						GUI.DrawTexture(new Rect(-1*percWidth,3.68f*percWidth+(14*i*percWidth),6.55f*percWidth,
						                         6.55f*percWidth),hostIcon);
					
					Texture hostTrackIcon=IconAt(tracksIcons,stringToRep[2]);
					if(hostTrackIcon!=null)
						GUI.DrawTexture(new Rect(percWidth*29,2.7f*percWidth+(14*i*percWidth),
						                         9.5f*percWidth,9.5f*percWidth),
						                hostTrackIcon);
					
					
					//stampo i vari nomi dei pg
					
					for(int j=4;j<commentArayLenght;j++){
						
						if(stringToRep[j]==arrayTexture[3].name){
							//nome generico del PG
							GUI.DrawTexture(new Rect(percWidth*(j-3)*5,3.68f*percWidth+(14*i*percWidth),
							                         6.55f*percWidth,6.55f*percWidth),arrayTexture[3]);
						}else{
							//carico le icone dei pg nei giocatori nel host server
							
							Texture playerIcon=IconAt(personaggiIcons,stringToRep[j]);
							if(playerIcon!=null)
								GUI.DrawTexture(new Rect(percWidth*(j-3)*5,3.68f*percWidth+(14*i*percWidth),
								                         6.55f*percWidth,6.55f*percWidth),
								                playerIcon);
								
						}	
					}

					//disegno lo sfondo dei players in gara
					GUI.DrawTexture(new Rect(-2*percWidth,
										-5*percWidth+(14*i*percWidth),
										43*percWidth,21.5f*percWidth),arrayTexture[0]);
					
					//disegno l'icona premio
					GUI.DrawTexture(new Rect(percWidth*(41.5f),percWidth*(0+(14*i)),
					                         percWidth*13,percWidth*13),
					                arrayTexture[2]);
					
					//disegno i numeri del premio
					Vector3 premio=UpdateGuiVincita(num_connect);
					
					//numero del primo
					GUI.Label(new Rect((percWidth*(45)),
									 	(percWidth*(1.4f)+(14*i*percWidth)),
									 	percWidth*6,percWidth*6),premio.x+string.Empty);
					
					//numero del secondo
					GUI.Label(new Rect((percWidth*(40.5f)),
									 	(percWidth*(4.3f)+(14*i*percWidth)),
									 	percWidth*6,percWidth*6),premio.y+string.Empty);
					
					//numero del terzo
					GUI.Label(new Rect((percWidth*(49.5f)),
									 	(percWidth*(4.3f)+(14*i*percWidth)),
									 	percWidth*6,percWidth*6),premio.z+string.Empty);
					
								
					//stampo la stringa del nome dell'host
					string nomeHost=stringToRep[0];
					if(nomeHost.Length>12)
						nomeHost=nomeHost.Substring(0,12)+"...";
					GUI.Label(new Rect(-(percWidth*5),
									 	(percWidth*(-18)+(14*i*percWidth)),
									 	40*percWidth,40*percWidth),nomeHost);
					
					//stampo la stringa del nome del circuito
					GUI.Label(new Rect((percWidth*(13)),
									 	(percWidth*(-8)+(14*i*percWidth)),
									 	40*percWidth,40*percWidth),stringToRep[1]);
					
					scrollV+=stepH-22;

					//qui centrare il numero con la variabile stringa.length
						GUI.skin.customStyles[32].contentOffset=new Vector2(costToPlay.ToString().Length*(-7)-costToCreate.ToString().Length,GUI.skin.customStyles[32].contentOffset.y);
					
						if(hostList[i].connectedPlayers<int.Parse(maxPlayers))
						{
							if(GUI.Button(new Rect(percWidth*57,
										2*percWidth+(14*i*percWidth),
										9.5f*percWidth,percWidth*9.5f),costToPlay+string.Empty,
											GUI.skin.customStyles[32])){
								
								//suono
								audio.Play();
								if(!buttonIsPushed){
									buttonIsPushed=true;
								
								//se ho abbastanza soldi ed ho tacche entro, se no mando un messaggio di alert grafico
									if(costToJoin<=myMoney){
										//se ho tacche entro in server, se nonho tacche, non entro, mando un messaggio
								
										//ho abbastanza tacche entor nel server
										if(tacchePiene>0){
											myMoney-=costToJoin;
											costPaid=costToJoin;
											prefScript.SetInt("my_money",myMoney,true);
											//mi connetto al server occupando 1 posto
											JoinServer(hostList[i]);
											
										}
										else{//non ho abbastanza tacche, perciò mostro messaggio e non connetto il server
											buttonIsPushed=false;
											popupOpen=true;
											messagePopup=noTacche;
										}
										
									
								}else{//non ho abbastanza soldi, mostro messaggio alert
									buttonIsPushed=false;
									popupOpen=true;

									messagePopup=noMoney[0]+Mathf.Abs(myMoney-costToJoin)+noMoney[1];
								
							}								
						}
					}
				}//fine if "Play"
				}//fine di if sulla lunghezza del array del comment
			}
		
		
		GUI.EndScrollView();
		
		
			GUI.EndGroup();
		
	}
	
	private void DrawTacche(){
		for(int i=0;i<taccheTot;i++){
			GUI.DrawTexture(new Rect(percWidth*(i+1)*5,
							moneyPgRectB.y-(moneyPgRectS.width*0.25f),
							moneyPgRectS.width,moneyPgRectS.height), Tacche[int.Parse(taccheString[i]+string.Empty)]);
		}
	}
	
	private void GetMyMoneyBack(){
		//ho entrato il server, ma non sono in gioco
				
				//gia mi hanno preso i soldi entrando nel server,
				//se io sono il server
		if(Network.isServer){
			myMoney+=costToCreate;
			prefScript.SetInt("my_money",myMoney,true);
		}else{ //se il server è un'altro giocatore
			myMoney+=costPaid;
			prefScript.SetInt("my_money",myMoney,true);
		}
			
	}
	
	private void ResetMainVariables(){
			buttonIsPushed=false;
			doneTesting=false;
			numJoined=0;
			numGameLoaded=0;

			RefreshHostList();
			hostList = MasterServer.PollHostList();
			isRefreshing=false;	
			
			ClearTextMesh(bulletNamesMesh);
			ClearTextMesh(namesMesh);
			
			numGameLoaded=0;
			emptySP=0;
			play=false;
	}
	
	private void BackToRoom(){
		loadScript.enabled=true;
		StartCoroutine(loadScript.LoadLevel("_Loader",true));
	}
	
	private void PlayTheGame(){
		
		prefScript.SetInt("my_money",myMoney,true);
		
		//aggiorno le tacche
		if(!multiInfinito)
			multiTaccheScript.UsoTacca();
		if(Network.isServer){
			
			//mando il numero di player correnti
			networkView.RPC("UpdateArrayVincita",RPCMode.AllBuffered,Network.connections.Length);
			//cancello il server dall'elenco della masterserver
			MasterServer.UnregisterHost();
			
		}
		
	
		inGame=true;//chiudo la possibilità di uscire dall'hostmenu e tornare nel garage
		
		networkView.RPC("LoadLevel",RPCMode.AllBuffered,trackLoadName,0);
	}
	
	void Update(){
		if(Application.loadedLevelName!="NetworkRoom"&& Application.loadedLevelName!="_Loader" && !once){
			Debug.Log("Voltumna il grande");
			once=true;
			SetSpawnPoints(false);
		}
		
		if(startFinishTimer){
			finishTimer-=Time.deltaTime;
			if(finishTimer<=0){
				
				networkView.RPC("EndRace",RPCMode.AllBuffered);
				startFinishTimer=false;
			}
			
		}
				
		//touch scroll
		if (Input.touchCount > 0){
			Touch touch = Input.touches[0];
				if(touch.phase==TouchPhase.Moved)
					scrollPosition.x -= touch.deltaPosition.x;
		}

		
	}
	
	private void OnGUI() {
		if (!inGame && !acceso && bestemmia) {
			//assegno lo skin comune di ogni pagina
			GUI.skin=myskin;
			//setto il fontSize come percWidth
			GUI.skin.label.fontSize=font;
			GUI.skin.customStyles[32].fontSize=font;
			GUI.skin.customStyles[10].fontSize=font;
			GUI.skin.customStyles[10].contentOffset=new Vector2(-2*percWidth,GUI.skin.customStyles[10].contentOffset.y);
			//non sono ne client ne server: sono nel menu degli host
			if (!Network.isClient && !Network.isServer) {
				//mouse assegnato visibile se se sono nella Room
				Screen.lockCursor=false;
				Screen.showCursor = true;
				
				showAdminMenu = false;
				//draw numero delle tacche scelte
				DrawTacche();
				//pulsante per prendere le tacche
				
				if(!multiInfinito){
					if(GUI.Button(moreTaccheRect,costTacca+string.Empty,
									GUI.skin.customStyles[32]) && !popupOpen ){
						//suono
						audio.Play();
						
						if(!buttonIsPushed){
							buttonIsPushed=true;
							
						//se ho abbastanza soldi, compro tacca e chiamo i metodi per
						//aggiornare la stringa
							if(myMoney-(costTacca)>=0){	
								//prendo script multi tacche e lui gestisce l'aggiunta della tacca, 
								multiTaccheScript.ComproTacca();
								//se ho comprato una tacca tolgo i soldi e scrivo nelle prefs
								if(multiTaccheScript.taccheComprate>0){
								myMoney-=costTacca;
								prefScript.SetInt("my_money",myMoney,true);
									multiTaccheScript.taccheComprate=0;
								}
								//scrivo nelle prefs la stringa delle tacche
								prefScript.SetString("multiplayer_bars",taccheString,true);
							
								buttonIsPushed=false;
							}else{//se non ho abbastanza soldi, mostro messaggio alert
								buttonIsPushed=false;
								popupOpen=true;
								messagePopup=noMoney[0]+Mathf.Abs(myMoney-costTacca)+noMoney[1];
							}		
						}
					}
				}
				GUI.skin.customStyles[7].contentOffset=new Vector2(8,GUI.skin.customStyles[7].contentOffset.y);
				GUI.skin.customStyles[7].fontSize=font;
			

				//draw money
				GUI.Label(moneyPgRectA,string.Empty , GUI.skin.customStyles[6]);
				
				GUI.Label(moneyPgRectB,prefScript.GetInt("my_money").ToString(),
					GUI.skin.customStyles[7]);
				//bottoni soldi
				if(GUI.Button(moneyPgRectS,string.Empty,GUI.skin.customStyles[8]) && !popupOpen){
					//suono
					audio.Play();
					//apro shop
					IAPshop.enabled=true;
					acceso=true;
					
				}
				
				GUI.DrawTexture(iconMoney,arrayTexture[1]);
				
				
					
				//scrollview disponibile del elenco degli host
				GUI.Box(boxNetSx,string.Empty);
				
				if((hostList !=null) && (hostList.Length!=0)){
					//log dell'hostlist in un server grafico comprensivo di pulsante connect
					UpdateGuiHostList();
				}else if(isRefreshing){
					
					GUI.Label(boxNetSx,hashTransalte[1]);
				}else{
					GUI.Label(boxNetSx,hashTransalte[0]);
				}
				
				
				
				GUI.Box(boxNetDx,string.Empty);
				
				GUI.Label(labelGrayA1,string.Empty,GUI.skin.customStyles[9]);
				GUI.Label(labelGrayB1,hashTransalte[2],GUI.skin.customStyles[10]);
				GUI.skin.customStyles[32].contentOffset=new Vector2(-buttonQuickPlay.width*0.2f,GUI.skin.customStyles[32].contentOffset.y);
				if(GUI.Button(buttonQuickPlay,costToPlay+string.Empty,GUI.skin.customStyles[32]) && !popupOpen ){
					//suono
					audio.Play();
					if(!buttonIsPushed){
						buttonIsPushed=true;
						
						
						if(costToPlay<=myMoney){
							if(tacchePiene>0){
								//ho preso la lista dal masterserver e se il massimo player non è 
								//superato mi connetto al server
								if((hostList !=null) && (hostList.Length!=0 && tacchePiene>0)){
									int hostToConnect=SearchHostToJoin();
									
									if(hostToConnect!=-1){
										myMoney-=costToPlay;
										costPaid=costToPlay;
										prefScript.SetInt("my_money",myMoney,true);
										JoinServer(hostList[hostToConnect]);
									}else{
										buttonIsPushed=false;
									}
								}else{
									buttonIsPushed=false;
								}
							}else{
								buttonIsPushed=false;
								popupOpen=true;
								messagePopup=noTacche;
							}	
						}
						else{
							buttonIsPushed=false;
							popupOpen=true;
							
							messagePopup=noMoney[0]+Mathf.Abs(myMoney-costToPlay)+noMoney[1];
						}
						
						
					}
					
				}
				
				
				//box media per il select pg
					GUI.DrawTexture(selectPg,pgIcon);
					//vai del garage
				if(GUI.Button(selectPgBox,string.Empty,GUI.skin.customStyles[17])&& !popupOpen){
					//suono
					audio.Play();
					if(!buttonIsPushed){
						buttonIsPushed=true;
						acceso=true;
						StopCoroutine("RefreshHostCoroutine");
						isRefreshing=false;

						MasterServer.UnregisterHost();
						Network.Disconnect();
						loadScript.enabled=true;
						StartCoroutine(loadScript.LoadLevel("garege_ascensore",true));
					}
				
				}
				
				
				
				//box media per il select track
					GUI.DrawTexture(selectTrack,trackIcon);
					//vai alla scelta della traccia
					if(GUI.Button(selectTrackBox,string.Empty,GUI.skin.customStyles[17])&& !popupOpen)
					{	//suono
						audio.Play();
						if(!buttonIsPushed){
							buttonIsPushed=true;
							acceso=true;
							StopCoroutine("RefreshHostCoroutine");
							isRefreshing=false;
							
							MasterServer.UnregisterHost();
							Network.Disconnect();
							loadScript.enabled=true;
							StartCoroutine(loadScript.LoadLevel("chooseTrack",true));
						}
				}
				
				//scritta crea server ecc
				GUI.Label(labelGrayA2,string.Empty,GUI.skin.customStyles[9]);
				GUI.Label(labelGrayB2,hashTransalte[3],GUI.skin.customStyles[10]);
				GUI.skin.customStyles[32].contentOffset=new Vector2(-buttonNewRoom.width*0.2f,GUI.skin.customStyles[32].contentOffset.y);
				if(GUI.Button(buttonNewRoom,costToCreate+string.Empty,GUI.skin.customStyles[32])&& !popupOpen ){
					//suono
					audio.Play();
					if(!buttonIsPushed){
						buttonIsPushed=true;
						//se ho abbastanza soldi ed ho tacche entro, se no mando un messaggio di alert grafico
						if(costToCreate<=myMoney){
							if(tacchePiene>0){
								//creo il server e mi connetto
							
								//achievement alla prima creazione di un server
								if(!achievamentCreateFirstTime){
									achievamentCreateFirstTime=true;
									achievementsScript.NewAchievement("diy");
								}
								
								//prendo il tempo
								startTime=Time.time;
								//fermo il refresh della hostlist
								StopCoroutine("RefreshHostCoroutine");
								isRefreshing=false;
							
								//tolgo i soldi
								myMoney-=costToCreate;
								prefScript.SetInt("my_money",myMoney,true);
								StartServer();
							}else{
								buttonIsPushed=false;
								popupOpen=true;
								messagePopup=noTacche;
							}
						}
						else{
							buttonIsPushed=false;
							popupOpen=true;
							
							messagePopup=noMoney[0]+Mathf.Abs(myMoney-costToCreate)+noMoney[1];
						}
						
					}
					
				}		
				
				
				//back to garage button
				if(GUI.Button(backRect,string.Empty,GUI.skin.customStyles[5])&& !popupOpen ){
					//suono
					audio.Play();
					if(!buttonIsPushed){
						buttonIsPushed=true;
						acceso=true;
						SelezioneScript.selLivello=0;
						MasterServer.UnregisterHost();
						Network.Disconnect();
						StopCoroutine("RefreshHostCoroutine");
						isRefreshing=false;
						
						loadScript.enabled=true;
						StartCoroutine(loadScript.LoadLevel("garege_ascensore",true));
					}
					
				}
				
				//rect per il leaderboard
				if(GUI.Button(rectStart,string.Empty,GUI.skin.customStyles[13]) && !popupOpen){
					//suono
					audio.Play();
					if(!buttonIsPushed){
						buttonIsPushed=true;
						
						//api leaderboard
						StartCoroutine(prefScript.GCLeaderboard());
						
						buttonIsPushed=false;
					}
					
				}
				

				
				
				
				//se ci sono buchi nel testing => ritesto
				if(!doneTesting){
					TestConnection();
				}

				
			}//if of client or server
					
			else{
				
				buttonIsPushed=false;
				//caso in cui sono all'interno del server come host
				if(Network.isServer)
				{
					//countdown prima dell'avvio della gara
				
					float UpdateValue = Time.time-startTime;
					restSeconds = countDownSeconds-UpdateValue;
					roundedRestSeconds = Mathf.CeilToInt(restSeconds);
					displaySeconds = roundedRestSeconds % 60;
					displayMinutes = roundedRestSeconds / 60;
					string count = displayMinutes.ToString("00:") + displaySeconds.ToString("00");
					GUI.Label(new Rect(44*percWidth,7*percHeight,11*percWidth,3*percHeight), count);
					//bottone start mostrato soltanto se ho almeno un giocatore che mi ha raggiunto
					if(Network.connections.Length>0 && GUI.Button(rectStart,string.Empty,GUI.skin.customStyles[4]) && !popupOpen ){
						
						//suono
						audio.Play();
						if(!buttonIsPushed){
							buttonIsPushed=true;
							MasterServer.UnregisterHost();
							PlayTheGame();
						}
					}
					
					if(GUI.Button(backRect,string.Empty,GUI.skin.customStyles[5]) && !popupOpen ){
						//suono
						audio.Play();
						
						//se torno alla room resttituisco i soldi
						GetMyMoneyBack();
						
						if(!buttonIsPushed){
							buttonIsPushed=true;
							acceso=true;
							MasterServer.UnregisterHost();
							Network.Disconnect();
						}
					}
					
					//timer countdown
					if(restSeconds<=0){
						
						if(Network.connections.Length>0){
							PlayTheGame();
						}else{
							GetMyMoneyBack();

							MasterServer.UnregisterHost();
							Network.Disconnect();
						}
						
					}
				}
				
				//caso nel quale sono in qualità di client in attesa 
				//della partita tra i giocatori
				if(Network.isClient &&GUI.Button(backRect,string.Empty,GUI.skin.customStyles[5]) && !popupOpen ){
					//suono
					audio.Play();
					
					GetMyMoneyBack();
				
					if(!buttonIsPushed){
						buttonIsPushed=true;
						acceso=true;
						Network.Disconnect();
							
						BackToRoom();
					}
				}
				
				debug.text = string.Empty;	
				
				
			}//end else nel caso in cui ho gia cliccato play
			
			//popup di avviso soldi/tacche
			if(popupOpen){
				
				
				GUI.skin.customStyles[33].fontSize=font;
				GUI.skin.button.fontSize=font;
				GUI.Box(boxAllert,messagePopup,GUI.skin.customStyles[33]);
				
				//chiusura popup
				if(GUI.Button(buttonCloseAllert,string.Empty,GUI.skin.customStyles[34])){
					
					//suono
					audio.Play();
					popupOpen=false;
				}
				
				//vai alla shop
				if(GUI.Button(buttonShopAllert,string.Empty,GUI.skin.customStyles[35])){
					
					//suono
					audio.Play();
					
					popupOpen=false;
					
					//apro la shop
					IAPshop.enabled=true;
					acceso=true;
				}
					
				
			}
			
			//popup per il leaderboard
			//controllo se ho ricevuto una lista dal dispositivo
			if(prefScript.leaderboardText.Length>0){
				
				GUI.skin.customStyles[33].fontSize=font;
				GUI.skin.customStyles[33].alignment=TextAnchor.MiddleLeft;
				GUI.skin.customStyles[33].padding.left=20;
				GUI.Box(boxLeader,"LEADERBOARD\n\n"+prefScript.leaderboardText,GUI.skin.customStyles[33]);
				
				GUI.skin.customStyles[33].fontSize=font;
				GUI.skin.customStyles[33].alignment=TextAnchor.MiddleCenter;
				GUI.skin.customStyles[33].padding.left=10;
				
				//chiusura popup
				if(GUI.Button(buttonCloseAllert2,string.Empty,GUI.skin.customStyles[34])){
					
					//suono
					audio.Play();
					prefScript.leaderboardText=string.Empty;
				}
			
			}
			
		       		
		}
	}
	
}
