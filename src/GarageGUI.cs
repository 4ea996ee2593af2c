/*
 * Runs the garage screen. It draws the immediate-mode HUD, moves the main camera between the car
 * view, the bullet shop and the wheel shop, and handles buying cars and equipment. idPosizione
 * drives the flow: Update eases cameraList[0] toward posizioni[idPosizione], and while a shop is
 * open ShopsUpdate copies that shop's values into shared fields that OnGUI draws; a value of -1
 * runs the elevator exit. Ownership of bullets and wheels is a string with one digit per item (0
 * must be paid for, 1 equips free, 2 is equipped), edited by SettaEquip and committed by
 * ShopsDisable through rootCamera.prefScript. Awake builds the item pools before Start reads saved
 * money and applies discounts to their prices.
 */
using UnityEngine;
using System;

public class GarageGUI : MonoBehaviour {
	
	
	
	public GUITexture[] textureButton;  //i GuiTexture utilizzati nelle zone in cui dare tap = Pulsante personalizzato
	public Camera[] cameraList; // La lista delle camere che aprono le schermate = camera attiva quando clicco un tasto
	/// <summary>
	/// Taken from camAsceObj in Awake; GUIControl enables it together with camProva when the back
	/// button leaves the car view toward the elevator.
	/// </summary>
	private Camera camAsce; //camera principale degli ascensori = camera attiva quando entro in garage
	public GameObject camAsceObj;
	public GameObject[] shops; //Parenti utilizzati per le finestre di shop
	public Transform[] posizioni; //Le posizioni della camera da shops a main view e viceversa
	/// <summary>
	/// Nonzero when the car currently shown is unlocked; GUIControl and TestLocked read it, and a
	/// successful car purchase sets it to 1.
	/// </summary>
	public int locked;
	public int myMoney; // Soldi del giocatore, salvati localmente in PlayerPref e visualizzati nella GUI
	/// <summary>
	/// Set in Awake to 1.875% of screen width, e.g. 24 on a 1280-pixel-wide screen; it is floored
	/// into fontGrand and used as the unit that shifts the price label.
	/// </summary>
	private float cosaElvis;
	public String soldi;
	/// <summary>
	/// Digit count of myMoney; each digit moves the money box 2% of screen width to the left, see
	/// the end of Update.
	/// </summary>
	public int soldiStrAdp;
	
	private ascensoreScript ascScrpt;
	private Camera camProva;
	private bool debugGarage;
	public bool debug;
	public bool ominoeaster;
	private AudioSource guiClick;

	private string stelle;
	public int nStelle;

	private bool backBtn;
	private bool playBtn;

	/// <summary>
	/// Field-of-view targets that Update eases cameraList[0] toward: vistaMain on the car view and
	/// vistaBullet in the bullet shop; the wheel shop leaves the field of view unchanged.
	/// </summary>
	float vistaMain = 45f;
	float vistaBullet = 26.9f;

	
	

	private int labelAdapt;
	private int stelleStrAdp;
	private float posTacche;
	/// <summary>
	/// Seconds since the last reset, used as a timeline: shop cameras switch on between 0.65 and
	/// 0.9, the shop panel appears from 0.9, and the elevator exit finishes after 1.
	/// </summary>
	public float lerpFactor;

	private UM_BillingExample IAPshop;
	/// <summary>
	/// startHit is set when a shop opens and cleared on return. playStat holds playBtn as captured
	/// in OnEnable and is restored into playBtn on leaving a shop or buying a car. Both must be
	/// true for the equipped item's continue button to act.
	/// </summary>
	public bool startHit;
	public bool playStat;
	private GA_TelbeTor_Events gaEvent;

	/// <summary>
	/// Counts frames, not seconds, for the start button bounce in Update.
	/// </summary>
	private float timerPg;
	private int contiSalti;
	
	
	public GUISkin pulsanti; //Il GUISkin per personalizzare le GUI
	
	public GameObject omino;
	
	/// <summary>
	/// A value of -1 means the elevator exit is in progress.
	/// </summary>
	public int idPosizione; // ID della camera attiva = id per le posizioni + 1, ovvero 0 = Main Menu, 1 = Bullet Shop ec.
	
	
	public GUIText money;
	public Texture[] icone;
	
	
	public bool acceso;
	
	public SelectGarage rootCamera;
	
	public Transform wheelRoot;
	public Transform rocketRoot;
	public bool razzi;
	
	/// <summary>
	/// Index of the item shown in the open shop, kept within 0..maxTrasl by the arrow buttons.
	/// Items are placed one unit apart on x, so the shop camera's x is trasl plus a per-shop
	/// offset.
	/// </summary>
	private int trasl;
	private int maxTraslW;
	private int idWheel;
	
	/// <summary>
	/// Speed, acceleration and grip of the selected wheel, filled by ValoriItem.
	/// </summary>
	private float[] statWheel;
	
	/// <summary>
	/// One digit per wheel type. originWheel is the copy taken in WheelShopEnable, compared on exit
	/// to decide whether anything must be saved.
	/// </summary>
	private String allWheels;
	private String originWheel;
	
	/// <summary>
	/// Four hidden copies per wheel type, in the block trasl*4 to trasl*4+3. They are moved onto
	/// the car to preview the selected wheels and parked at y -150 otherwise.
	/// </summary>
	private Transform[] wheelsPullShop;
	private Transform[] wheelsRoundShop;
	private Transform[] rocketsPull;
	
	private Transform[] wheelPos;
	
	private Wheel_Stats[] newStats;
	private CarControl tmpCarCntrl;
	private AudioSource assetto;
	
	
	public Transform bulletRoot;
	
	public AudioClip[] ricarica;
	public LoadScreen loadScript;
	
	private int maxTraslB;
	private int nBullets;
	private int idBull;
	/// <summary>
	/// Damage, rate of fire, heat time and bullet speed of the selected bullet, filled by
	/// ValoriItem.
	/// </summary>
	private float[] statProiettili;
	/// <summary>
	/// One digit per bullet, in the same scheme as allWheels; oldBulletStat is its copy taken in
	/// BulletShopEnable.
	/// </summary>
	private String bulletStat;
	private Transform[] goBullet;
	
	private bulletInfo[] bullStats;
	
	public Texture taccaPiena;
	public Texture taccaMezza;
	public Texture taccaVuota;
	
	public Texture sfondo;
	
	
	public GameObject[] padre;
	public GUIStyle customStyle;
	
	
	
	/// <summary>
	/// Refers to the statProiettili or statWheel array itself, so values written by ValoriItem show
	/// on the next draw. Each entry is counted in half notches out of 10.
	/// </summary>
	public float[] stats;
	
	
	
	/// <summary>
	/// Base orthographic size per shop camera, at camera index minus 1. ShopsAwake indexes it for
	/// every camera after the first, so cameraList may hold at most three cameras.
	/// </summary>
	private float[] fixOrtographic = new float[]{0.3f,0.19f};
	
	
	/// <summary>
	/// Grows only while schermo is false; once it passes 3 seconds, OnGUI toggles the screen as if
	/// it had been tapped.
	/// </summary>
	private float timer; //TIMER PER VEDERE SCHERMO
	
	private float percWidth;
	private float percHeight;
	
	
	/// <summary>
	/// True when the last shop opened was the bullet shop; it tells Update's return branch which
	/// equipment string to commit.
	/// </summary>
	private bool spegniShop;
	
	private bool bullet;
	
	private Rect rectStart;
	private Rect boxBullets;
	private Rect boxWheels;
	private Rect arrowDx;
	private Rect arrowSx;
	private float[] posX;
	private float[] posY;
	private float[] posZ;
	
	
	private Rect box;
	
	private String[] statistiche = new string[4];
	
	private Rect boxAllert;
	private Rect buttonShopAllert;
	
	private Rect buttonCloseAllert;
	
	/// <summary>
	/// The selected item's digit from its ownership string; it picks which of three button states
	/// OnGUI draws.
	/// </summary>
	private int status;
	private int price;
	
	private int maxTrasl;
	
	private int shopIndex;
	
	private String GAstring;
	
	private GUIStyle guiStyle;
	
	private Rect moneyPgRectA;
	private Rect moneyPgRectB;
	private Rect moneyPgRectS;
	
	private Rect stelleRectA;
	private Rect stelleRectB;
	private Rect stelleRectS;
	
	private Rect costoRectA;
	private Rect costoRectB;
	
	private Rect costoRectS;
	
	private Rect iconaRectA;
	
	private Rect nomeLabel;
	
	private Rect schermoRect;
	private Rect backRect;
	
	private float rapporto;
	private float stelleFloatA;
	
	private float sconto;
	
	private int fontGrand;
	
	private String nomeEquip;
	public bool easterExp = true;
	
	private int easterTocchi;
	
	
	private bool schermo;
	
	/// <summary>
	/// While true, the alert shows diff, the missing amount, and the back, arrow and screen buttons
	/// do nothing.
	/// </summary>
	public bool poraccio; //Utilizzato quando finisco i soldi
	private int diff;
	public int lvlScelto;
	
	public int valScontoC;
	private bool scontiTot;
	private String[] translateText;
	private bool[] scontiW;
	private bool[] scontiB;
	public bool[] scontiC;
	
	float scontoBull;
	float scontoWheel;
	int[] scontati;
	
	
	
	
	[HideInInspector]
	public achievementsGUI achievementsScript;
	private bool maxPower;
	private bool cloneAddict;
	private bool bazinga;
	private bool serialCloneAddict;
	private bool tuttiSbloccati;
	
	private bool moneyToBurn;
	private bool moneyToBurnAgain;
	private bool downAndOut;
	private bool aFistfulOfDollars;
	private bool showMeTheMoney;
	private bool moneyMachine;
	
	private int nEquipaggiamenti;
	
	private int soldiSpesi;
	private int soldiGuadagnati;
	
	
	String[] noMoney;
	
	Rect[] scrollLabelInfo = new Rect[3];
	
	
	public float z;
	
	
	private LanguageController langScript;
	
	/// <summary>
	/// True while on the car view. GUIControl clears it when a shop opens and Update's return
	/// branch sets it back, so that cleanup runs once and repeated shop requests are ignored until
	/// it has run.
	/// </summary>
	private bool testOther = true;
	
	String oldBulletStat = String.Empty;
	
	
	void Awake(){ //Dichiarazione delle variabili che non hanno null o valore di default

		
		// OnGUI places everything with fixed Rects, so the GUILayout pass is switched off.
		base.useGUILayout = false;
		// All rectangles below are built in units of 1% of screen width or height.
		percWidth = Screen.width * 0.01f;
		percHeight = Screen.height * 0.01f;
		// Aspect ratio rounded to three decimals, e.g. 1024x768 gives 1.333. It scales the shop
		// cameras in ShopsAwake and shifts the price labels vertically.
		rapporto = (float)Screen.width/(float)Screen.height;
		rapporto = Mathf.Round(rapporto * 1000f)/1000f;
		
		achievementsScript = GameObject.Find("AchievementBox").GetComponent<achievementsGUI>();
		
		IAPshop = GameObject.Find("Unibill").GetComponent<UM_BillingExample>();

		camAsce = camAsceObj.GetComponent<Camera>();
		guiClick = camAsceObj.GetComponent<AudioSource>();
		ascScrpt = camAsceObj.GetComponent<ascensoreScript>();
		
		camProva = GameObject.Find("Camera_Prova").GetComponent<Camera>();
		
		rootCamera = GameObject.Find("CameraCenter").GetComponent<SelectGarage>();
		
		// Three tap zones: [0] opens the wheel shop, [1] opens the bullet shop, and [2] is the
		// hidden tap target. Their offsets from the screen centre are in height units. OnGUI
		// reuses these pixelInsets as invisible buttons.
		textureButton[0].pixelInset = new Rect (percWidth*50f + percHeight*28f, percHeight*54f, percWidth*10.5f, percHeight*26f);
		
		textureButton[1].pixelInset = new Rect (percWidth*50f - percHeight*48f, percHeight*54f, percWidth*10.5f, percHeight*26f);
		
		textureButton[2].pixelInset = new Rect (percWidth*50f + percHeight*49, percHeight*60f, percWidth*9f, percHeight*23f);
		
		cosaElvis = Screen.width*0.01875f;
		fontGrand = Mathf.FloorToInt(cosaElvis);
		rectStart = new Rect (percWidth*90f, percHeight*86f,percWidth*9f , percWidth*9f);
		stelleRectS = new Rect (1f*percWidth, percHeight*3f, 2f*percWidth, 4f*percWidth);
		moneyPgRectS = new Rect (percWidth*92f, 2*percHeight, percWidth*7f, percWidth*7f);
		
		schermoRect = new Rect(48.5f*percWidth - 30f*percHeight, 25*percHeight, 63.5f*percHeight, 36f*percHeight);
		
		// The alert is 45% of width and centred; its height is also in width units, so vertical
		// centring subtracts 12.5% of width.
		boxAllert = new Rect(50f*percWidth-22.5f*percWidth, 50f*percHeight-(12.5f*percWidth), 45f*percWidth, 25f*percWidth);
		float tmpF = percWidth * 1.5f;
		buttonShopAllert = new Rect(boxAllert.x+boxAllert.width*0.5f-percWidth*9f*0.5f, boxAllert.y+boxAllert.height-percWidth*7.2f-tmpF, percWidth*9f, percWidth*9f);
		
		buttonCloseAllert = new Rect(boxAllert.x+boxAllert.width-percWidth*5.4f-tmpF, boxAllert.y+tmpF, percWidth*5.4f, percWidth*5.4f);
		
		scrollLabelInfo[0] = new Rect(percWidth*50f - percWidth*5f-percWidth*2f, percHeight*(88.5f+rapporto), percWidth*2f, percWidth*4f);
		scrollLabelInfo[1] = new Rect(percWidth*50f - percWidth*5f, percHeight*(88.5f+rapporto), percWidth*10f, percWidth*4f);
		scrollLabelInfo[2] = new Rect(percWidth*50f + percWidth*5f, percHeight*(88.5f+rapporto), percWidth*2f, percWidth*4f);
		
		boxBullets = new Rect(percWidth*8f, percHeight*15f, percWidth*84f, percHeight*68f);
		boxWheels = new Rect(percWidth*7f, percHeight*15f, percWidth*86f, percHeight*55f);
		
		arrowSx = new Rect(-1.5f*percWidth, 36f*percHeight, 10f*percWidth, 10f*percWidth);
		arrowDx = new Rect(91.5f*percWidth, 36f*percHeight, 10f*percWidth, 10f*percWidth);
		
		backRect = new Rect(percWidth*1f, percHeight*86f, percWidth*9f, percWidth*9f);
		
		gaEvent = GameObject.Find("zGameControl").GetComponent<GA_TelbeTor_Events>();
		
		langScript = GameObject.Find("zGameControl").GetComponent<LanguageController>();
		
		gaEvent.GA_OpenApp("Opened");
		// Order matters here. ShopsAwake sizes the stat arrays and hides padre first. The pools
		// must exist before WheelShopEnable indexes wheelsRoundShop, rocketsPull and
		// wheelsPullShop. ShopsDisable with two equal strings saves nothing and only puts the
		// car's wheels back.
		ShopsAwake();
		PullBullets();
		PullWheels();
		PullRockets();
		WheelShopEnable();
		ShopsDisable(false, allWheels, allWheels);

		//Disattivazione di parenti e camere di shop
		
		for (int i = 1; i < shops.Length; i++) {
			// Index 0 is the main view; every shop parent and camera after it starts hidden until
			// Update reaches a shop.
			shops[i].SetActive(false);
		}
		
		for (int i = 1; i < cameraList.Length; i++) {
			cameraList[i].enabled = false;
		}
		
		

	}
	
	void Start (){ //Inizializzazione prima dell'uso

		RileggiPlayerPref();
		// Start runs after Awake, so bullStats and newStats already hold the prices that
		// ControlloSconto reduces.
		ControlloSconto();
	}
	void OnEnable () {

		// Runs again after the elevator exit disables this component. It resets the timeline,
		// captures playBtn into playStat, and sets debugGarage so the first car-view pass in OnGUI
		// takes the start-button branch.
		lerpFactor = 0;
		playStat = playBtn;
		debugGarage = true;
		backBtn = true;
		lvlScelto = SelezioneScript.selLivello;
		
	}
	void Update () {
		// Start button bounce, counted in frames. At 49 and 50 the rect grows 20 pixels upward; at
		// 52 and 53 it shrinks back; at 55 it resets and the count returns to 48. After six
		// bounces contiSalti passes 5 and the count restarts at 0, which gives a pause of about 48
		// frames.
		timerPg++;
		if(timerPg > 48 && timerPg < 51f) {
			rectStart = new Rect(percWidth*90f, rectStart.y-20f, percWidth*9f , rectStart.height+20f);
		}
		else if(timerPg > 51f && timerPg < 54f){
			rectStart = new Rect(percWidth*90f, rectStart.y+20f, percWidth*9f , rectStart.height-20f);
		}
		
		
		if(timerPg > 54f) {
			rectStart = new Rect (percWidth*90f, percHeight*86f,percWidth*9f , percWidth*9f);
			contiSalti++;
			timerPg = 48f;
			if(contiSalti > 5) {
				timerPg = 0f;
				contiSalti = 0;
			}
		}
		
		
		
		if(!schermo){
			timer += Time.deltaTime;
		}
		
		if(ominoeaster) {
			omino.transform.RotateAround(Vector3.zero, Vector3.up, 10f * Time.deltaTime);
			omino.transform.Rotate (0f, 0f, 10f*Time.deltaTime);
		}
		
		// Shop branch: ShopsUpdate refreshes the fields OnGUI reads, then the main camera eases
		// toward the shop's pose at a rate of 5 per second.
		if(idPosizione > 0) {
			ShopsUpdate();
			
			
			
			cameraList[0].transform.localPosition = Vector3.Lerp(cameraList[0].transform.localPosition, posizioni[idPosizione].localPosition, Time.deltaTime * 5f);
			
			if(idPosizione == 1) {
				cameraList[0].fieldOfView = Mathf.Lerp(cameraList[0].fieldOfView, vistaBullet, Time.deltaTime * 2f);
			}
			cameraList[0].transform.rotation = Quaternion.Slerp(cameraList[0].transform.rotation, posizioni[idPosizione].rotation, Time.deltaTime * 5f);
			
			lerpFactor += Time.deltaTime;
			
			rootCamera.RoundCar();
			// Between 0.65 and 0.9 seconds the shop camera and parent are switched on. The shop is
			// re-initialised on every frame of that window, which also resets trasl to the
			// equipped item.
			if(lerpFactor > 0.65f && lerpFactor < 0.9f) {
				cameraList[idPosizione].enabled = true;
				shops[idPosizione].SetActive(true);
				if(idPosizione == 2) {
					WheelShopEnable();
					spegniShop = false;
				}
				else {
					BulletShopEnable();
					spegniShop = true;
				}
			}
			
			
		}
		else if (idPosizione == 0) {
			// Car view: labelAdapt takes the digit count of the shown car's price, which
			// AdattaPrezzo uses to place the price label.
			labelAdapt = rootCamera.prezziCar[rootCamera.FormatInt()].ToString().Length;
			
			AdattaPrezzo();
			

			cameraList[0].transform.localPosition = Vector3.Lerp(cameraList[0].transform.localPosition, posizioni[idPosizione].localPosition, Time.deltaTime * 5f);
			cameraList[0].fieldOfView = Mathf.Lerp(cameraList[0].fieldOfView, vistaMain, Time.deltaTime * 2f);
			cameraList[0].transform.rotation = Quaternion.Slerp(cameraList[0].transform.rotation, posizioni[idPosizione].rotation, Time.deltaTime * 5f);
			// Return from a shop, run once because testOther is set back to true. It hides the
			// shop cameras and parents, restores playBtn and car control, and commits the edited
			// string through ShopsDisable.
			if(testOther == false) {
				
				for (int i = 1; i < cameraList.Length; i++) {
					cameraList[i].enabled = false;
				}
				
				for (int i = 1; i < shops.Length; i++) {
					shops[i].SetActive(false);
				}
				playBtn = playStat;
				
				lerpFactor = 0;
				
				testOther = true;
				
				rootCamera.statoshop = false;
				rootCamera.enabled = true;
				startHit = false;
				
				if(spegniShop) {
					ShopsDisable(true, bulletStat, oldBulletStat);
				}
				else {
					ShopsDisable(false, allWheels, originWheel);
				}
			}
			
		}
		else {
			// idPosizione below 0: the elevator camera eases to (0, 1.5, 0). After one second the
			// elevator script takes over, idPosizione returns to 0, and this component disables
			// itself until OnEnable.
			camAsceObj.transform.position = Vector3.Lerp(camAsceObj.transform.position, new Vector3(0f, 1.5f, 0f), Time.deltaTime * 3f);

			lerpFactor += Time.deltaTime;
			if(lerpFactor > 1f) {
				ascScrpt.enabled = true;
				ascScrpt.risali = true;
				idPosizione = 0;
				enabled = false;
			}
		}
		// The money box shifts 2% of width to the left per digit. For example, 12345 has 5 digits,
		// which puts A at 74% and B at 76%, with B 18% wide.
		moneyPgRectA = new Rect (percWidth*(84-soldiStrAdp*2), percHeight*3f, 2f*percWidth, 4f*percWidth);
		moneyPgRectB = new Rect (percWidth*(86-soldiStrAdp*2), percHeight*3f, (soldiStrAdp*2+8)*percWidth, 4f*percWidth);
		
		// The star box widens by 2% of width per digit, and the icon on its right moves with it.
		stelleRectA = new Rect(3f*percWidth, percHeight*3f, (stelleStrAdp*2+3)*percWidth, 4f*percWidth);
		stelleRectB = new Rect ((stelleStrAdp+6+stelleStrAdp)*percWidth, percHeight*3f, 2f*percWidth, 4f*percWidth);
		// Fires once, and only when the equip count is exactly 10; RileggiPlayerPref reloads the
		// flag from prefs.
		if(nEquipaggiamenti == 10 && !maxPower) {
			maxPower = true;
			achievementsScript.NewAchievement("max_power");
		}
	}
	
	private void GUIControl (int btn) { //Porta al selettore pista, oppure al main menu
		guiClick.PlayOneShot(ascScrpt.clicc[0]);
		if(btn == 0) 
		{
			
			// btn 0 is back. From a shop it only sets idPosizione to 0 and leaves the cleanup to
			// Update. From the car view it starts the elevator exit, or loads _Loader when
			// lvlScelto is 3.
			if (idPosizione != 0) {
				idPosizione = 0;
			}
			else {
				
				if(lvlScelto != 3) {
					idPosizione = -1;
					
					// Hands rendering over to the elevator and test cameras, and blocks the back
					// button until the next OnEnable.
					cameraList[0].enabled = false;
					ascScrpt.su = false;
					ascScrpt.avanti = false;
					ascScrpt.enabled = false;
					
					camAsce.enabled = true;
					camProva.enabled = true;
					
					GetComponent<Camera>().enabled = false;
					rootCamera.fineAscensore = false;
					backBtn = false;
				}
				else {
					loadScript.enabled = true;
					StartCoroutine(loadScript.LoadLevel("_Loader", true));
				}
			}
			
		}
		
		// On an unlocked car, or in debug, other buttons save the car, unlock list, money and
		// spending, then open a shop: btn 2 opens wheels, and 1 or 3 opens bullets.
		if (locked != 0 || debug) 
		{
			if(btn >= 1 && testOther == true) {
				rootCamera.prefScript.SetString("car_selected", rootCamera.CurrentCarName(), false);
				
				rootCamera.prefScript.UnlockCar(rootCamera.carUnlokedList);
				rootCamera.prefScript.SetInt("my_money", myMoney, false);
				rootCamera.prefScript.SetInt("monete_spese", soldiSpesi, false);
				
				if(btn == 2) { 
					idPosizione = 2;
					
					statistiche[0] = translateText[0];
					statistiche[1] = translateText[1];
					statistiche[2] = translateText[2];
					
					// Vertical start of the stat rows, in percent of height; the two shops differ
					// by one point.
					posTacche = 31f;
				}
				else {
					idPosizione = 1;
					BulletShopEnable();
					
					statistiche[0] = translateText[3];
					statistiche[1] = translateText[4];
					statistiche[2] = translateText[5];
					statistiche[3] = translateText[6];
					
					posTacche = 32f;
				}
				// The name label sits 29% of height above the first stat row.
				nomeLabel = new Rect(5*percWidth, -29*percHeight + posTacche*percHeight, percWidth*88f, percHeight*35f);
				
				rootCamera.enabled = false;
				playBtn = false;
				startHit = true;
				testOther = false;
			}
		}
		else {
			// On a locked car, btn 1 buys it if there is enough money; the price is also added to
			// soldiSpesi for the spending achievements.
			if(btn == 1 && testOther == true) {
				if(myMoney >= rootCamera.prezziCar[rootCamera.currentCar]) {
					myMoney -= rootCamera.prezziCar[rootCamera.currentCar];
					ControlloSoldi(false, rootCamera.prezziCar[rootCamera.currentCar]);
					soldi = myMoney.ToString();
					soldiStrAdp = myMoney.ToString().Length;
					rootCamera.carUnlokedList[rootCamera.currentCar] = 1;
					
					
					if(!cloneAddict) {
						cloneAddict = true;
						achievementsScript.NewAchievement("clone_addict");
					}
					
					// Checks every entry of the unlock list; any value below 1 stops
					// serial_clone_addict from firing.
					if(!serialCloneAddict) {
						tuttiSbloccati = true;
						for (int i = 0; i < rootCamera.carUnlokedList.Length; i++) {
							if (rootCamera.carUnlokedList[i] < 1) {
								tuttiSbloccati = false;
							}
						}
						if(tuttiSbloccati == true) {
							serialCloneAddict = true;
							achievementsScript.NewAchievement("serial_clone_addict");
						}
					}
					
					
					
					playBtn = playStat;
					locked = 1;
					rootCamera.agganciare = true;
					
					rootCamera.PlayAnimazione("LookAtPlayer",rootCamera.currentCar);
					gaEvent.GA_Shop("Cars", rootCamera.currentCar + "", rootCamera.prezziCar[rootCamera.currentCar]+"");
					
				}
				else {
					// Not enough money: diff is the shortfall shown in the alert, e.g. a price of
					// 5000 with 3200 saved gives 1800.
					poraccio = true;
					diff = rootCamera.prezziCar[rootCamera.currentCar] - myMoney;
					
				}
			}
		}
		
		
		
	}
	public void TestLocked () { //Controlla se l'auto è sbloccata, altrimenti va a mostrare la possibilità di acquisto
		if (locked != 0 || debug) {
			playBtn = true;
		}
		else {
			playBtn = false;
		}
		// Clearing debugGarage puts the car view back on its normal locked or unlocked branch.
		debugGarage = false;
	}
	
	public void OnGUI () {
		GUI.skin = pulsanti;
		
		// acceso hides the whole HUD while the in-app shop is open; the money alert further down
		// is drawn regardless.
		if(acceso) {
			
			pulsanti.label.fontSize = fontGrand;
			
			GUI.skin.customStyles[7].contentOffset = new Vector2(8, GUI.skin.customStyles[7].contentOffset.y);
			GUI.skin.customStyles[7].fontSize = fontGrand;
			GUI.Label (moneyPgRectA, String.Empty, GUI.skin.customStyles[6]);
			GUI.Label (moneyPgRectB, soldi, GUI.skin.customStyles[7]);
			
			// The money button opens the in-app purchase screen and hides this HUD until acceso is
			// set again.
			if(GUI.Button(moneyPgRectS, String.Empty, GUI.skin.customStyles[8])) {
				assetto.PlayOneShot(ricarica[3]);
				IAPshop.enabled = true;
				acceso = false;
			}
			
			GUI.skin.customStyles[10].contentOffset = new Vector2(stelleFloatA, GUI.skin.customStyles[10].contentOffset.y);
			GUI.skin.customStyles[10].fontSize = fontGrand;
			GUI.Label (stelleRectS, String.Empty, GUI.skin.customStyles[9]);
			
			GUI.Label (stelleRectA, nStelle.ToString(), GUI.skin.customStyles[10]);
			GUI.Label (stelleRectB, String.Empty, GUI.skin.customStyles[12]);
			
			if(GUI.Button(backRect, String.Empty, pulsanti.customStyles[5])) {
				// Back is ignored while the alert is open, after the elevator exit has started, or
				// during it.
				if(!poraccio && backBtn && idPosizione >= 0) {
					GUIControl(0);
				}
			}
			
			
			 
			
			if (idPosizione > 0) {
				
				// The shop panel waits until the camera move passes 0.9 seconds.
				if(lerpFactor >= 0.9f) {
					GUI.Box(box, GUIContent.none, pulsanti.box);
					if (GUI.Button(arrowSx, String.Empty, pulsanti.customStyles[0])) {
						// The arrows step trasl by one and stop at 0 and maxTrasl, so ValoriItem
						// never indexes outside the item arrays.
						if(!poraccio && trasl != 0) {
							ValoriItem(-1, bullet);
						}
					}
					if (GUI.Button(arrowDx, String.Empty, pulsanti.customStyles[1])) {
						if(!poraccio && trasl < maxTrasl) {
							ValoriItem(1, bullet);
						}
						
					}
					
					pulsanti.label.normal.textColor = Color.green;
					
					GUI.Label (nomeLabel, nomeEquip);
					
					for (int i = 0; i < stats.Length; i++) {
						
						// Five notches per stat, counted in halves. For example, a stat of 7 gives
						// 1 half notch and 3 full ones: notches 0 to 2 are full, 3 is half and 4
						// is empty.
						int taccheMezze = Mathf.RoundToInt(stats[i])%2;
						int tacchePiene = (Mathf.RoundToInt(stats[i]-taccheMezze)/2);
						for (int j = 0; j < 5; j++) {
							Rect rectangolo = new Rect(63*percWidth + (3.2f*percWidth)*j, (posTacche+12.75f*i)*percHeight, 5.25f*percWidth, 10.55f*percHeight);
							Texture pngTmp = taccaVuota;
							
							if(j < tacchePiene + taccheMezze) {
								pngTmp = taccaMezza;
								if (j < tacchePiene) {
									pngTmp = taccaPiena;
								}
							}
							GUI.DrawTexture(rectangolo, pngTmp);
						}
						
						pulsanti.label.normal.textColor = Color.white;
						GUI.Label(new Rect(5f*percWidth, (posTacche+12.75f*i)*percHeight, percWidth*87f, percHeight*10.55f), statistiche[i]);
					}
					
					
					// Status 0: the price, or FREE when it is 0, is shown, and the button charges
					// the price.
					if(status == 0) { //EQUIPAGGIABILE
						
						GUI.skin.customStyles[10].contentOffset = new Vector2(-(labelAdapt)*cosaElvis*0.22f - 0.46f*cosaElvis, GUI.skin.customStyles[10].contentOffset.y);
						guiStyle = GUI.skin.customStyles[10];
						if(price > 0) {
							GUI.Label (costoRectB, price.ToString(), guiStyle);
							GUI.Label (costoRectA, String.Empty, GUI.skin.customStyles[31]);
							
							// scontiTot comes from scontiB or scontiW for the selected item, as
							// marked by ControlloSconto.
							if(scontiTot == true) {
								GUI.Label(new Rect(costoRectB.x - percWidth*8f, 85f*percHeight, percWidth*8f, percWidth*8f), "SALE\n" + sconto + "%\nOFF", GUI.skin.customStyles[36]);
							}
							
						}else
						{
							GUI.Label (costoRectB, "FREE", guiStyle);
							GUI.Label (costoRectA, String.Empty, GUI.skin.customStyles[31]);
							GUI.Label(new Rect(costoRectB.x - percWidth*8f, 85f*percHeight, percWidth*8f, percWidth*8f), "FREE", GUI.skin.customStyles[37]);
						}
						
						if(GUI.Button(rectStart, String.Empty, GUI.skin.customStyles[2])) {
							
							// Buying deducts the price, counts it as spending, and marks the item
							// equipped in the current shop's string; nothing is saved until
							// ShopsDisable.
							if(myMoney >= price) {
								guiStyle = GUI.skin.customStyles[2];
								myMoney = myMoney - price;
								ControlloSoldi(false, price);
								soldi = myMoney.ToString();
								soldiStrAdp = myMoney.ToString().Length;
								
								assetto.PlayOneShot(ricarica[0]);
								
								if(bullet) {
									SettaEquip(bulletStat);
								}
								else {
									SettaEquip(allWheels);
								}
								gaEvent.GA_Shop(GAstring, trasl + "", price + "");
								
								nEquipaggiamenti++;
								
							}
							else {
								diff = price - myMoney;
								poraccio = true;
							}
							
							
						}
					}
					else if (status == 2) { //EQUIPAGGIATO
						// Status 2 is the equipped item; its button style depends on the shop.
						switch(idPosizione) {
							case 1:
								guiStyle = GUI.skin.customStyles[4];
							break;
							case 2:
								guiStyle = GUI.skin.customStyles[3];
							break;
						}
						// The continue button acts only when a shop was entered from the car view
						// with play allowed; otherwise an inert button is drawn.
						if(startHit && playStat) {
							if(GUI.Button(rectStart, String.Empty, guiStyle)) {
								if(bullet) {
									
									// From the bullet shop, continue commits the bullets, saves
									// money and counters, and loads _Loader in multiselect or
									// level 3, otherwise chooseTrack.
									loadScript.enabled = true;
									ShopsDisable(true, bulletStat, oldBulletStat);
									rootCamera.prefScript.SetInt("monete_guadagnate", soldiGuadagnati, false);
									rootCamera.prefScript.SetInt("monete_spese", soldiSpesi, false);
									rootCamera.prefScript.SetInt("numero_equip", nEquipaggiamenti, false);
									rootCamera.prefScript.SetInt("my_money", myMoney, false);
									if(ascScrpt.multiselect || lvlScelto == 3) {
										SelezioneScript.selLivello = 3;
										StartCoroutine(loadScript.LoadLevel("_Loader", true));
									}
									else {
										StartCoroutine(loadScript.LoadLevel("chooseTrack", true));
									}
									
								}
								else {
									// From the wheel shop, continue commits the wheels and opens
									// the bullet shop directly. testOther must be true first or
									// GUIControl(3) would be ignored, and lerpFactor 0 replays the
									// camera move.
									ShopsDisable(false, allWheels, originWheel);
									lerpFactor = 0;
									
									testOther = true;
									GUIControl(3);
									cameraList[2].enabled = false;
									BulletShopEnable();
									ValoriItem(0, true);
								}
								
							}
						}
						
						
						else {
							if(GUI.Button(rectStart, String.Empty, GUI.skin.customStyles[3])) {
								
							}
						}
					}
					else { // NECESSITA SBLOCCO
						
						// Any other status, i.e. 1: the item is equipped without charge.
						if(GUI.Button(rectStart, String.Empty, pulsanti.customStyles[14])) {
							assetto.PlayOneShot(ricarica[idPosizione]);
							if(bullet) {
								SettaEquip(bulletStat);
							}
							else {
								SettaEquip(allWheels);
							}
						}
					}
					// The shop camera renders only in the Repaint event, not in every layout or
					// input event that calls OnGUI.
					if(Event.current.type == EventType.Repaint) {
						if(cameraList[idPosizione].enabled) {
							cameraList[idPosizione].Render();	
						}
					}
					
				}
				
				
				
			}
			else {
				
				
				// Car view: a counter such as 3/12 shows the car's position among all priced cars.
				GUI.Label (scrollLabelInfo[0], String.Empty, pulsanti.customStyles[9]);
				
				GUI.Label (scrollLabelInfo[1], (rootCamera.currentCar+1).ToString() + "/" + rootCamera.prezziCar.Length.ToString(), pulsanti.customStyles[15]);
				
				GUI.Label (scrollLabelInfo[2], String.Empty, pulsanti.customStyles[12]);
				
				// An unlocked car, or the first pass after OnEnable: with lvlScelto above 0, the
				// start button opens the wheel shop.
				if (playBtn || debugGarage) {
					if (lvlScelto > 0) { 
						

						if(GUI.Button(rectStart, String.Empty, GUI.skin.customStyles[3])) {
							GUIControl(2);
							WheelShopEnable();
							ValoriItem(0, false);
						}
						
						debugGarage = false;
					}
				}
				else {
					// Locked car: TestLocked refreshes playBtn on each pass, then the price or
					// FREE label and the buy button are drawn.
					TestLocked();
					
					GUI.skin.customStyles[10].contentOffset = new Vector2( -(labelAdapt)*cosaElvis*0.22f - 0.46f*cosaElvis, GUI.skin.customStyles[10].contentOffset.y);
					guiStyle = GUI.skin.customStyles[10];
					
					if(playBtn == false) {
						
						if(rootCamera.prezziCar[rootCamera.FormatInt()] > 0) {
							GUI.Label (costoRectB, rootCamera.prezziCar[rootCamera.FormatInt()].ToString(), guiStyle);
							GUI.Label (costoRectA, String.Empty, pulsanti.customStyles[31]);
							if(scontiC[rootCamera.FormatInt()] == true) {
								GUI.Label(new Rect(costoRectB.x - percWidth*8f, 85f*percHeight, percWidth*8f, percWidth*8f), "SALE\n" + valScontoC + "%\nOFF", GUI.skin.customStyles[36]);
								
							}
						}else {
							GUI.Label (costoRectB, "FREE", guiStyle);
							GUI.Label (costoRectA, String.Empty, GUI.skin.customStyles[31]);
							
							GUI.Label(new Rect(costoRectB.x - percWidth*8f, 85f*percHeight, percWidth*8f, percWidth*8f), "FREE", GUI.skin.customStyles[37]);
						}
						
						 
						if(GUI.Button(rectStart, String.Empty, pulsanti.customStyles[2])) {
							GUIControl(1);
							lerpFactor = 0;
						}
					}
				}
				// Alpha 0 makes the following buttons invisible over the GUITexture tap zones;
				// alpha goes back to 1 after them.
				GUI.color = new Color(1f,1f,1f,0f);
				
				if(playBtn == true) {
				
					if(GUI.Button(textureButton[0].pixelInset, String.Empty)) {
						GUIControl(2);
						WheelShopEnable();
						ValoriItem(0, false);
					}
					
					if(GUI.Button(textureButton[1].pixelInset, String.Empty)) {
						GUIControl(3);
						BulletShopEnable();
						ValoriItem(0, true);
					}
					
				}
				
				
				
				// The hidden zone counts taps while easterExp is true and the car is playable.
				// Taps 1 to 20 raise easterTocchi from 0 to 20; the 21st finds 20, plays the
				// explosion, and turns the zone off.
				if(GUI.Button(textureButton[2].pixelInset, String.Empty) && easterExp) {
					if(playBtn == true) {
						if (easterTocchi == 20f) {
							guiClick.PlayOneShot(ricarica[6]);
							rootCamera.EasterExplosion();
							easterExp = false;
							easterTocchi = 0;
							if(!bazinga) {
								bazinga = true;
								achievementsScript.NewAchievement("bazinga");
							}
						}
						
						else {
							guiClick.PlayOneShot(ricarica[4]);
							easterTocchi++;
						}
					}
					
					else {
						guiClick.PlayOneShot(ricarica[5]);
					}
				}
				
				
				GUI.color = new Color(1f,1f,1f,1f);
			}
			
			// The star icon and the money icon; the money icon moves with soldiStrAdp like the
			// money box.
			GUI.DrawTexture (new Rect (percWidth*2.5f, percHeight*3.8f, 3f*percWidth, 3f*percWidth), icone[0]);
			GUI.DrawTexture (new Rect (percWidth*(85-soldiStrAdp*2), percHeight*3f, 4f*percWidth, 4f*percWidth), icone[1]);
			
			//Timer = se sono gia entrato, puoi entrare per forza
			if (GUI.Button (schermoRect, GUIContent.none, pulsanti.customStyles[16]) || timer > 3f) {
				// Reached on a tap or once timer passes 3 seconds. It toggles the screen through
				// rootCamera unless the money alert is open.
				if(poraccio == false) {
					schermo = !schermo;
					rootCamera.CambiaSchermo(schermo);
					timer = 0f;
				}
			}
		}
		// The alert draws even when acceso is false. Closing it only clears poraccio; the shop
		// button also opens in-app purchases and hides the HUD.
		if(poraccio) {
			GUI.skin.customStyles[33].fontSize = fontGrand;
			
			GUI.Box(boxAllert, noMoney[0] + diff + noMoney[1], GUI.skin.customStyles[33]);
			if(GUI.Button(buttonCloseAllert, String.Empty, GUI.skin.customStyles[34])) {
				poraccio = false;
				
			}
			
			if(GUI.Button(buttonShopAllert, String.Empty, GUI.skin.customStyles[35])) {
				
				IAPshop.enabled = true;
				poraccio = false;
				acceso = false;
				
			}
			
		}
		
	}
	
	private void ShopsAwake() { //Settaggi per Shops, stile adattamento schermo
		
		assetto = GetComponent<AudioSource>();
		
		statProiettili = new float[4];
		statWheel = new float[3];
		
				
		// The shop field of view shrinks in inverse proportion to aspect, e.g. 1.333 gives about
		// 41.3 degrees. Orthographic size follows the same rule: 1.777 * 0.3 / 1.333 is about 0.40
		// for camera 1.
		float fovinato = 55.086997f/rapporto;
		
		
		
		
		
		if(rapporto != 1.777f) {
			for (int i = 1; i < cameraList.Length; i++) {
				cameraList[i].fieldOfView = fovinato;
				cameraList[i].orthographicSize = 1.777f*fixOrtographic[i-1]/rapporto;
			}
		}
		
		// Per-shop camera offsets: index 0 is the bullet shop and 1 the wheel shop, matching
		// shopIndex = idPosizione - 1. The x offset is added to trasl.
		posX = new float[2];
		posX[0] = 0.63f;
		posX[1] = -0.1f;
		
		posY = new float[2];
		posY[0] = -0.17f;
		posY[1] = 0.08f*rapporto;
		
		posZ = new float[2];
		posZ[0] = -3.45f;
		posZ[1] = -3.38f;
		
		
		// Every padre parent starts hidden; ShopsDisable hides the current one again on leaving
		// the wheel shop.
		for (int i = 0; i < padre.Length; i++) {
			padre[i].SetActive(false);
		}
		
		gaEvent = GameObject.Find("zGameControl").GetComponent<GA_TelbeTor_Events>();
		
	}
	
	private void ShopsUpdate() {
		
		// Runs every frame while a shop is open. It moves the shop camera to the selected item,
		// spins that item, and copies the shop's box, stats, status, price, discount, name and
		// analytics label into shared fields.
		shopIndex = idPosizione - 1;
		
		cameraList[idPosizione].transform.position = new Vector3(trasl + posX[shopIndex], posY[shopIndex], posZ[shopIndex]);
		
		if(idPosizione == 1) {
			goBullet[trasl].Rotate(Vector3.down * Time.deltaTime * 100f);
			box = boxBullets;
			bullet = true;
			
			maxTrasl = maxTraslB;
			
			stats = statProiettili;
			status = idBull;
			
			// This price already includes any reduction applied by ControlloSconto in Start.
			price = bullStats[trasl].prezzo;
			scontiTot = scontiB[trasl];
			sconto = scontoBull;
			GAstring = "Bullets";
			nomeEquip = bullStats[trasl].nome;
		}
		else {
			
			box = boxWheels;
			bullet = false;
			
			maxTrasl = maxTraslW;
			
			stats = statWheel;
			
			status = idWheel;
			
			
			
			price = newStats[trasl].prezzo;
			scontiTot = scontiW[trasl];
			sconto = scontoWheel;
			GAstring = "Wheels";
			nomeEquip = newStats[trasl].nome;
			// Between 0.8 and 1 second into the move, the car's own wheels are switched off on
			// every frame of that window.
			if(lerpFactor > 0.8f && lerpFactor < 1f) {
				tmpCarCntrl = rootCamera.AccendiSpegniRuote(false);
			}
			
			
			// Rocket cars show rocketsPull[trasl] with nomeRazzo, so rocketsPull needs at least as
			// many entries as there are wheel types.
			if(!razzi) {
				
				wheelsRoundShop[trasl].Rotate(Vector3.forward * Time.deltaTime * 100f);
				nomeEquip = newStats[trasl].nome;
			}
			else {
				rocketsPull[trasl].Rotate(Vector3.up * Time.deltaTime * 100f);
				nomeEquip = newStats[trasl].nomeRazzo;
			}

		}
		// The price's digit count sizes the price labels.
		labelAdapt = price.ToString().Length;
		AdattaPrezzo();
		
	}
	
	private void AdattaPrezzo() {
		
		// At least four digits' width is reserved, so short prices keep the same box.
		if (labelAdapt < 4) {
			labelAdapt = 4;
		}
		
		// The price box ends at the start button and widens by 2% of width per digit. For example,
		// 12500 gives x at 80% with a width of 12.5%, when rectStart sits at 90%.
		costoRectB = new Rect(rectStart.x - labelAdapt * 2f * percWidth, percHeight * (91 + rapporto - 2.5f), 2.5f*labelAdapt*percWidth, 4f* percWidth);
		
		costoRectA = new Rect(costoRectB.x - 4 * percWidth, percHeight*(88.5f+rapporto), 5f * percWidth, 4 * percWidth);
	}
	
	private void ValoriItem(int i, bool bull) { //Gestione di tutte le variabili del turbine shop
		
		// i is -1, 0 or +1; the sound plays only on a real step.
		if(i != 0) {
			assetto.PlayOneShot(ricarica[3]);
		}
		if(!bull) {
			// The next display wheel takes the current one's spin before trasl moves, so the
			// rotation carries over.
			wheelsRoundShop[trasl + i].rotation = wheelsRoundShop[trasl].rotation;
			trasl = trasl + i;
			
			
			statWheel[0] = newStats[trasl].vel;
			statWheel[1] = newStats[trasl].acc;
			statWheel[2] = newStats[trasl].ten;
			
			// The character at trasl must be a digit, or int.Parse throws.
			idWheel = int.Parse(allWheels[trasl].ToString());
			
			
			// Only on a real step with round wheels: the new type's pool copies take the car wheel
			// poses and the previous type's copies are parked at y -150. wheelPos may hold at most
			// four entries, the size of each block.
			if(!razzi && i != 0) {
				for (int j = 0; j < wheelPos.Length; j++) {
					wheelsPullShop[trasl*4 + j].position = wheelPos[j].position;
					wheelsPullShop[trasl*4 + j].localScale = wheelPos[j].lossyScale;
					wheelsPullShop[trasl*4 + j].rotation = wheelPos[j].rotation;
					wheelsPullShop[(trasl-i)*4 + j].position = new Vector3(0f, -150f, 0f);
				}
				
				
			}
			
			
		}
		else {
			
			// Bullets only refresh stats and status; they have no car preview.
			trasl = trasl + i;
			statProiettili[0] = bullStats[trasl].damage;
			statProiettili[1] = bullStats[trasl].rateOfFire;
			statProiettili[2] = bullStats[trasl].heatTime;
			statProiettili[3] = bullStats[trasl].bulletSpeed;
			
			idBull = int.Parse(bulletStat[trasl].ToString());
		}
	}
	
	
	private void SettaEquip (String equipStat) { //manda gli stat alle varibili di shop
		// Rebuilds the string with trasl as 2 and any other 2 turned into 1. For example, "0120"
		// with trasl 0 becomes "2110". Every character must be a digit.
		String cose = String.Empty;
		
		for (int i = 0; i < equipStat.Length; i++) {
			if(i == trasl) {
				cose = cose + "2";
			}
			else {
				if(int.Parse(equipStat[i].ToString()) == 2) {
					cose = cose + "1";
				}
				else {
					cose = cose + equipStat[i];
				}
			}
		}
		
		// Setting the status id to 2 makes OnGUI show the equipped state on the next pass.
		if(idPosizione == 1) {//assegnamento diretto
			bulletStat = cose;
			idBull = 2;
		}
		else {
			allWheels = cose;
			idWheel = 2;
		}
	}
	
	private void ShopsDisable (bool equip, String newEquip, String oldEquip) { //Brutto nome per una funzione che da poche informazioni
		
		// The strings are compared by value; money, spending and the new equipment are saved only
		// if they changed.
		if(newEquip != oldEquip) {
			// ciò che è stato comprato si salva col suo prezzo
			rootCamera.prefScript.SetInt("my_money", myMoney, false);
			rootCamera.prefScript.SetInt("monete_spese", soldiSpesi, false);
			rootCamera.NewEquip(equip, newEquip);
		}
		
		// Leaving the wheel shop parks the preview copies, hides its parent, and reloads and
		// re-shows the car's own wheels.
		if(!equip) {
			for (int i = 0; i < wheelPos.Length; i++) {
				wheelsPullShop[trasl*4 + i].position = new Vector3(0f, -150f, 0f);
			}
			if(idPosizione > 0) {
				padre[idPosizione - 1].SetActive(false);
			}
			
			rootCamera.ReloadSettingWheels();
			rootCamera.AccendiSpegniRuote(true);
		}
		rootCamera.PlayAnimazione("LookAtCar",rootCamera.currentCar);
		
	}
	
	
	/// <summary>
	/// prefScript.chi selects the discount: 1 bullets, 2 wheels, 3 both; any other value leaves
	/// prices unchanged. quanto is a percentage.
	/// </summary>
	public void ControlloSconto() { //Se è in promozione qualcosa setta il prezzo
		
		
		PrefController prefScript = rootCamera.prefScript;
		
		if(prefScript.chi > 0 && prefScript.chi < 4) {

			scontati = prefScript.quali;
			
			
			switch (prefScript.chi) {
			case 1:
				scontoBull = prefScript.quanto;
				scontoWheel = 0;
				break;
			case 2:
				scontoBull = 0;
				scontoWheel = prefScript.quanto;
				break;
			case 3:
				scontoBull = prefScript.quanto;
				scontoWheel = prefScript.quanto;
				break;
			}
			
			
			
			// With tutti set, both loops run for every item, each at its own rate.
			if(prefScript.tutti) {
				for (int i = 0; i < bullStats.Length; i++) {
					// Prices drop by the percentage, rounded: 1250 at 20% gives 1000, and 999 at
					// 15% gives 849.
					bullStats[i].prezzo = Mathf.RoundToInt(bullStats[i].prezzo - bullStats[i].prezzo * scontoBull*0.01f);
					scontiB[i] = true;
				}
				for (int i = 0; i < newStats.Length; i++) {
					newStats[i].prezzo = Mathf.RoundToInt(newStats[i].prezzo - newStats[i].prezzo * scontoWheel*0.01f);
					scontiW[i] = true;
				}
			}
			else {
				// Without tutti, only the indexes listed in quali are reduced and marked.
				switch (prefScript.chi) {
					case 1:
						for (int j = 0; j < prefScript.quali.Length; j++) {
							bullStats[prefScript.quali[j]].prezzo = Mathf.RoundToInt(bullStats[prefScript.quali[j]].prezzo - bullStats[prefScript.quali[j]].prezzo*scontoBull*0.01f);
							scontiB[prefScript.quali[j]] = true;
						}
						break;
					case 2:
						for (int j = 0; j < prefScript.quali.Length; j++) {
							newStats[prefScript.quali[j]].prezzo = Mathf.RoundToInt(newStats[prefScript.quali[j]].prezzo - newStats[prefScript.quali[j]].prezzo* scontoWheel*0.01f);
							scontiW[prefScript.quali[j]] = true;
						}
						break;
					case 3:
						// Case 3 uses the same indexes for both arrays, so each one must be valid
						// in both.
						for (int j = 0; j < prefScript.quali.Length; j++) {
							bullStats[prefScript.quali[j]].prezzo = Mathf.RoundToInt(bullStats[prefScript.quali[j]].prezzo - bullStats[prefScript.quali[j]].prezzo*scontoBull*0.01f);
							newStats[prefScript.quali[j]].prezzo = Mathf.RoundToInt(newStats[prefScript.quali[j]].prezzo - newStats[prefScript.quali[j]].prezzo* scontoWheel*0.01f);
							scontiW[prefScript.quali[j]] = true;
							scontiB[prefScript.quali[j]] = true;
						}
						break;
				}
			}
			
			
			
		}
	}
	
	public void ControlloSoldi(bool cosa, int quanto) { //Tiene traccia dei soldi
		
		// cosa true adds to earnings and false to spending. One large amount can pass several
		// thresholds at once: spending 20000 from 9000 unlocks both money_to_burn and
		// money_to_burn_again.
		if(cosa) {
			soldiGuadagnati += quanto;
			if(soldiGuadagnati >= 100000 && !moneyMachine) {
				moneyMachine = true;
				achievementsScript.NewAchievement("money_machine");
			}
			if(soldiGuadagnati >= 25000 && !showMeTheMoney) {
				showMeTheMoney = true;
				achievementsScript.NewAchievement("show_me_the_money");
			}
			if(soldiGuadagnati >= 10000 && !aFistfulOfDollars) {
				aFistfulOfDollars = true;
				achievementsScript.NewAchievement("a_fistful_of_dollars");
			}
		}
		else {
			soldiSpesi += quanto;
			if(soldiSpesi >= 100000 && !downAndOut) {
				downAndOut = true;
				achievementsScript.NewAchievement("down_and_out");
			}
			if(soldiSpesi >= 25000 && !moneyToBurnAgain) {
				moneyToBurnAgain = true;
				achievementsScript.NewAchievement("money_to_burn_again");
			}
			if(soldiSpesi >= 10000 && !moneyToBurn) {
				moneyToBurn = true;
				achievementsScript.NewAchievement("money_to_burn");
			}
		}
		
		
	}
	
	/// <summary>
	/// Reloads money, stars, translated labels, counters and achievement flags from prefs and
	/// resets nStelle first, so it can be called again.
	/// </summary>
	public void RileggiPlayerPref() {
		nStelle = 0;
		myMoney = rootCamera.prefScript.GetInt("my_money");
		stelle = rootCamera.prefScript.GetString("Coppe");
		
		// Coppe is read as digits and summed, e.g. "3102" gives 6 stars.
		for (int i = 0; i < stelle.Length; i++) {
			nStelle += int.Parse(stelle[i].ToString());
		}
		stelleStrAdp = nStelle.ToString().Length;
		// The star text shifts left 6 pixels per digit.
		stelleFloatA = -stelleStrAdp*6;
		
		soldi = myMoney.ToString();
		soldiStrAdp = myMoney.ToString().Length;
		// Indexes 0 to 2 label wheel stats and 3 to 6 bullet stats, as GUIControl reads them.
		translateText = new String[7];
		translateText[0] = rootCamera.langScript.Translate("speed");
		translateText[1] = rootCamera.langScript.Translate("acceleration");
		translateText[2] = rootCamera.langScript.Translate("grip");
		translateText[3] = rootCamera.langScript.Translate("damage");
		translateText[4] = rootCamera.langScript.Translate("rate_of_fire");
		translateText[5] = rootCamera.langScript.Translate("heating");
		translateText[6] = rootCamera.langScript.Translate("velocity");
		
		
		// Restoring the flags keeps achievements already earned from being announced again.
		nEquipaggiamenti = rootCamera.prefScript.GetInt("numero_equip");
		bazinga = rootCamera.prefScript.GetBool("bazinga");
		maxPower = rootCamera.prefScript.GetBool("max_power");
		cloneAddict = rootCamera.prefScript.GetBool("clone_addict");
		serialCloneAddict = rootCamera.prefScript.GetBool("serial_clone_addict");
		
		moneyToBurn = rootCamera.prefScript.GetBool("money_to_burn");
		moneyToBurnAgain = rootCamera.prefScript.GetBool("money_to_burn_again");
		downAndOut = rootCamera.prefScript.GetBool("down_and_out");
		aFistfulOfDollars = rootCamera.prefScript.GetBool("a_fistful_of_dollars");
		showMeTheMoney = rootCamera.prefScript.GetBool("show_me_the_money");
		moneyMachine = rootCamera.prefScript.GetBool("money_machine");
		
		soldiSpesi = rootCamera.prefScript.GetInt("monete_spese");
		soldiGuadagnati = rootCamera.prefScript.GetInt("monete_guadagnate");
		
		noMoney = new String[2];
		noMoney[0] = langScript.Translate("no_money");
		noMoney[1] = langScript.Translate("no_money_end");
	}
	
	
	private void WheelShopEnable () {
		// Switches the car's wheels off to read its CarControl, then shows either the round
		// display wheels or the rockets, depending on razzi.
		tmpCarCntrl = rootCamera.AccendiSpegniRuote(false);
		wheelPos = new Transform[tmpCarCntrl.wheelsModels.Length];
		allWheels = rootCamera.EquipStatus(false);
		razzi = tmpCarCntrl.razzi;
		
		for (int i = 0; i < wheelsRoundShop.Length; i++) {
			wheelsRoundShop[i].renderer.enabled = !razzi;
		}
		for (int i = 0; i < rocketsPull.Length; i++) {
			rocketsPull[i].renderer.enabled = razzi;
		}
		
		// The last 2 in the string wins; if there is none, trasl keeps its previous value.
		for (int i = 0; i < allWheels.Length; i++) {
			if(allWheels[i].ToString() == "2") {
				trasl = i;
			}
		}
		
		// Round wheels only: the equipped type's pool copies take the poses of the car wheel
		// models' first children.
		if(!razzi) {
			for (int i = 0; i < tmpCarCntrl.wheelsModels.Length; i++) {
				
				wheelPos[i] = tmpCarCntrl.wheelsModels[i].GetChild(0).gameObject.transform;
				
				wheelsPullShop[trasl*4 + i].position = wheelPos[i].position;
				wheelsPullShop[trasl*4 + i].localScale = wheelPos[i].lossyScale;
				wheelsPullShop[trasl*4 + i].rotation = wheelPos[i].rotation;
			}
			
			cameraList[idPosizione].transform.position = new Vector3(trasl + posX[1], posY[1], posZ[1]);
		}
		idWheel = 2;
		// Snapshot that ShopsDisable compares against to decide whether to save.
		originWheel = allWheels;
		tmpCarCntrl = rootCamera.AccendiSpegniRuote(true);
	
	}
	private void PullWheels() {
		
		GameObject[] tmpObj = rootCamera.prefScript.loadWheels;
		
		newStats = new Wheel_Stats[tmpObj.Length];
		scontiW = new bool[newStats.Length];
		
		wheelsRoundShop = new Transform[tmpObj.Length];
		GameObject go;
		
		// Display wheels are one unit apart on x, matching the shop camera's x of trasl plus an
		// offset.
		for (int i = 0; i < tmpObj.Length; i++) {
			go = Instantiate(tmpObj[i], new Vector3(i-0.3f, 0.2f, -2f), Quaternion.Euler(90f, 0f, 0f)) as GameObject;
			go.transform.localScale = new Vector3(0.5f,0.5f,0.5f);
			go.transform.parent = wheelRoot.transform;
			go.GetComponent<MeshRenderer>().enabled = true;
			go.transform.FindChild("wheel_low").gameObject.SetActive(false);
			
			newStats[i] = go.GetComponent<Wheel_Stats>();
			
			wheelsRoundShop[i] = go.transform;
		}
		
		
		wheelRoot.transform.localPosition = new Vector3(0,-0.03f,-0.69f);
		// maxTraslW is the last valid index, so a single wheel type gives 0 and the arrows stay
		// put.
		maxTraslW = tmpObj.Length -1;
		
		wheelsPullShop = new Transform[tmpObj.Length*4];
		
		// Four parked copies per type for the car preview, with their Wheel_Stats disabled.
		for (int i = 0; i < tmpObj.Length; i++) {
			for (int j = 0; j < 4; j++) {
				go = Instantiate(tmpObj[i], new Vector3(0f, -150f, 0f) , Quaternion.Euler(90f, 0f, 0f)) as GameObject;
				
				go.transform.parent = wheelRoot.transform;
				go.GetComponent<MeshRenderer>().enabled = true;
				go.GetComponent<Wheel_Stats>().enabled = false;
				go.transform.FindChild("wheel_low").gameObject.SetActive(false);
				
				wheelsPullShop[i*4 + j] = go.transform;
			}
			
			
		}
		tmpObj = null;
		go = null;
	}
	
	private void PullRockets() {
		GameObject[] tmpObj = rootCamera.prefScript.loadRockets;
		
		rocketsPull = new Transform[tmpObj.Length];
		GameObject go;
		
		// One rocket per prefab, also one unit apart, scaled to 0.14.
		for (int i = 0; i < tmpObj.Length; i++) {
			go = Instantiate(tmpObj[i], new Vector3(i-0.3f, 0.18f, -2.68f), Quaternion.Euler(0f, 0f, 0f)) as GameObject;
			
			go.transform.parent = rocketRoot.transform;
			
			rocketsPull[i] = go.transform;
			rocketsPull[i].localScale = new Vector3(0.14f,0.14f,0.14f);
		}
		tmpObj = null;
		go = null;
		
	}
	
	private void BulletShopEnable () {
		
		// Reads the bullet string, keeps a copy for ShopsDisable, and selects the equipped bullet
		// among the first nBullets entries; the last 2 wins.
		bulletStat = rootCamera.EquipStatus(true);
		oldBulletStat = bulletStat;
		
		for (int i = 0; i < nBullets; i++) {
			if(bulletStat[i].ToString() == "2") {
				trasl = i;
			}
		}
		
		idBull = int.Parse(bulletStat[trasl].ToString());
		
		
		// Puts the bullet camera on the selected item using offset index 0.
		cameraList[idPosizione].transform.position = new Vector3(trasl + posX[0], posY[0], posZ[0]);
		
	}
	private void PullBullets() {
		
		GameObject[] tmpGobj = rootCamera.prefScript.loadBullet;
		goBullet = new Transform[tmpGobj.Length];
		nBullets = tmpGobj.Length;
		
		bullStats = new bulletInfo[tmpGobj.Length];
		scontiB = new bool[bullStats.Length];
		
		// Each bullet is placed one unit apart with its Shooot child off; its bulletInfo supplies
		// the price, name and stats.
		for (int i = 0; i < tmpGobj.Length; i++) {
			GameObject go = Instantiate(tmpGobj[i], new Vector3(i + 0.36f, -0.27f, -2.28f), Quaternion.Euler(0f, 0f, 15f)) as GameObject;
			go.transform.localScale = new Vector3(0.5f,0.5f,0.5f);
			bullStats[i] = go.GetComponent<bulletInfo>();
			go.transform.parent = bulletRoot.transform;
			
			go.GetComponent<MeshRenderer>().enabled = true;
			go.transform.FindChild("Shooot").gameObject.SetActive(false);
			
			goBullet[i] = go.transform;
		}
		
		maxTraslB = tmpGobj.Length -1;
		
	}
}
