/*
 * Runs a track-selection screen. Awake loads every track prefab from Resources/Tracks, reads the
 * saved stars, unlocked tracks, money and records, and precomputes every GUI rectangle as a
 * percentage of the screen size. Update turns taps on the two TV arrows into a wrapping change of
 * currTrk and starts the static and figure-slide coroutines. OnGUI draws the money, star total and
 * track counter, then either a play button or a buy button with its price. Play or back saves the
 * money and the unlock string, starts a level load and disables the component. The arrays
 * coppePista, unlockTrack, traksData and locker are all indexed by the same track position, so the
 * saved digit strings must line up with the order that Resources.LoadAll returns.
 */
using UnityEngine;
using System.Collections;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class chooseLvl : MonoBehaviour
{
	public GUISkin customStyle;
	public Material star_Gold;
	public Material star_Shit;
	public AudioClip[] audioGame;
	public Texture[] iconTexture;
	
	/// <summary>
	/// Coin balance read from "my_money" and lowered by purchases; it is written back to prefs only
	/// when play or back is pressed.
	/// </summary>
	public int myMoney;
	
	private UM_BillingExample IAPshop;
	/// <summary>
	/// While false, OnGUI draws nothing and Update ignores taps; it becomes false when the IAPshop
	/// component is enabled.
	/// </summary>
	public bool acceso= true;
	private Rect[] boxInfoLabel= new Rect[3];
	private Rect[] scrollLabelInfo= new Rect[3];
	private GUIStyle[] styleButton= new GUIStyle[2];
	
	private bool rocStarTest;	
	private achievementsGUI achievementsScript;
	
	private string[] recordStr;
	private string currTrkStr;
	private string nStareStr;
	private string labelCostStr;
	private string labelStarStr;	
	public string moneyStr;
	
	private MeshRenderer[] allStar;
	private Camera thisCamera;
	private MeshRenderer schermoTV;
	private MeshRenderer staticTv;
	private Transform B_DX;
	private Transform B_SX;

	private Transform omino;
	private Transform exitTubo;

	private Vector3 screenClick;
	
	private Track_Load[] traksData;
	private Object[] traks;
	private int coppeTot;
	private int currTrk;
	private int labelLength;
	/// <summary>
	/// True while the not-enough-coins alert is shown; it blocks arrow taps, the back button and
	/// the coin button.
	/// </summary>
	private bool poraccio= false;
	private int font;
	private int fontBox;
	private int diff;
	/// <summary>
	/// Digit count of the star total, used to widen and shift the star label.
	/// </summary>
	private int stelleStrAdp;
	
	private int direction;	
	/// <summary>
	/// Track whose figure must slide out, captured before currTrk changes so PilotCloneSlipOut
	/// moves the old figure and not the new one.
	/// </summary>
	private int tmpCurrTrack;
	/// <summary>
	/// Stars per track, 0 to 3, one saved digit per track.
	/// </summary>
	private int[] coppePista;
	private PrefController prefScript;
	private float percWidth;
	private float percHeight;
	private float diffScreen;
	private float stelleFloatA;
	/// <summary>
	/// Time accumulated since the last accepted button press; presses count only once it exceeds
	/// half a frame's deltaTime.
	/// </summary>
	private float delayTime;
	private float rapporto;
	private bool[] unlockTrack;
	private Transform[] locker;
	
	private Rect backRect;
	private Rect rectStart;
	private Rect moneyPgRectA;
	private Rect moneyPgRectB;
	private Rect moneyPgRectS;	
	private Rect stelleRectA;
	private Rect stelleRectB;
	private Rect stelleRectS;
	private Rect costoRectA;
	private Rect costoRectB;
	private Rect iconaRectB;
	private Rect iconaRectC;
	private Rect boxInfo;
	
	private Rect boxAllert;
	private Rect buttonShopAllert;
	private Rect buttonCloseAllert;
	
	private AudioSource audio2D;
	private LoadScreen loadScript;
	private int lvlScelto;
	private GA_TelbeTor_Events gaEvent;
	private Texture guiPodio;
	private string[] noMoney;
	//MONEY RELATED POINTS
	private int exitPoint;
	/// <summary>
	/// Frame counter (not seconds) that drives the play-button bounce in Update.
	/// </summary>
	private float timerPg;
	private int contiSalti;
	private bool moneyToBurn;
	private bool moneyToBurnAgain;
	private bool downAndOut;
	private bool aFistfulOfDollars;
	private bool showMeTheMoney;
	private bool moneyMachine;
	private int soldiSpesi;
	private int soldiGuadagnati;
	
	/// <summary>
	/// Volumes of every AudioSource as found in Awake, so AudioSet can restore them after muting.
	/// </summary>
	private float[] audioRobaVolume;
	private AudioSource[] audioRoba;
	private AudioSource audioMain;
	private float audioMainVolume;
	/// <summary>
	/// Index 0 is music and index 1 is sound; StaticEffect reads index 1.
	/// </summary>
	public bool[] currentAudio;
	private LanguageController langScript;
	
	private void Awake()
	{
		// Resets the time scale here, because anything leaving it lower would otherwise freeze the
		// coroutines' frame-based motion.
		Time.timeScale= 1f;
				
		IAPshop= GameObject.Find("Unibill").GetComponent<UM_BillingExample>();
	
		lvlScelto= SelezioneScript.selLivello;
		
		prefScript= GameObject.Find("zGameControl").GetComponent<PrefController>();
		langScript= GameObject.Find("zGameControl").GetComponent<LanguageController>();
		loadScript= GameObject.Find("Load").GetComponent<LoadScreen>();
		// The order returned here defines the track index used everywhere else, including
		// positions in the saved strings.
		traks= Resources.LoadAll("Tracks/",typeof(GameObject));
		
		traksData= new Track_Load[traks.Length];
		for(int bk=0 ; bk< traks.Length ; bk++)
		{
			// Each track prefab is cloned at the origin, and its Track_Load data (name, price,
			// pilot, stars needed) is read from the clone.
			GameObject go= Instantiate(traks[bk], Vector3.zero, Quaternion.identity) as GameObject;
			traksData[bk]= go.GetComponent<Track_Load>();

		}
		
		exitTubo= GameObject.Find("ExitTubo").transform;
		
		Transform originLocker= GameObject.Find("lucchetto").transform;
		locker= new Transform[traks.Length];
		for(int i=0 ; i< traks.Length ; i++)
		{
			// One padlock clone per track; PilotCloneSlip shows it in place of the pilot while
			// that track is locked.
			locker[i]= (Transform) Instantiate(originLocker);
		}
		
		thisCamera= this.camera;
		
		omino= GameObject.Find("omino").transform;
		
		GameObject tv= GameObject.Find("Tv");
		audio2D= tv.GetComponent<AudioSource>();
		schermoTV= tv.transform.Find("schermo").GetComponent<MeshRenderer>();
		B_DX= tv.transform.Find("B_DX");
		B_SX= tv.transform.Find("B_SX");
		allStar= new MeshRenderer[3];
		allStar[0]= tv.transform.Find("Star_1").GetComponent<MeshRenderer>();
		allStar[1]= tv.transform.Find("Star_2").GetComponent<MeshRenderer>();
		allStar[2]= tv.transform.Find("Star_3").GetComponent<MeshRenderer>();
		
		staticTv= tv.transform.Find("staticTv").GetComponent<MeshRenderer>();
		// The static screen stays silent until StaticEffect raises its volume.
		staticTv.audio.volume= 0f;
		
		guiPodio= iconTexture[2];
		
		recordStr= new string[traksData.Length];
		for(int n=0 ; n< traksData.Length; n++)
		{
			// A time with no saved record is read as the float default, which formats as a zero
			// time.
			recordStr[n]= FormatSeconds(PlayerPrefs.GetFloat(traksData[n].trackName + "_Career_Record"));
		}
		
		myMoney= prefScript.GetInt("my_money");
		moneyStr= myMoney.ToString();		
		
		noMoney= new string[2];
		noMoney[0]= langScript.Translate("no_money");
		noMoney[1]= langScript.Translate("no_money_end");
		
		achievementsScript= GameObject.Find("AchievementBox").GetComponent<achievementsGUI>();
		
		rocStarTest= true;
		
		// One digit per track: "3102" gives coppePista {3,1,0,2} and coppeTot 6, and rocStarTest
		// becomes false because of the 0; any non-digit character makes int.Parse throw.
		string coppeTrack= prefScript.GetString("Coppe");
		coppePista= new int[coppeTrack.Length];
		
		for(int i= 0; i< coppeTrack.Length ; i++)
		{
			coppePista[i]= int.Parse(coppeTrack[i].ToString());	
			coppeTot+= coppePista[i];
			
			if(coppePista[i]== 0)
			{
				rocStarTest= false;
			}
		}
		
		nStareStr= coppeTot.ToString();
		
		string unlockTrackStr= prefScript.GetString("Piste_Sbloccate");
		unlockTrack= new bool[unlockTrackStr.Length];
		for(int j=0 ; j< unlockTrackStr.Length ; j++)
		{
			unlockTrack[j]= false;
			// A track counts as unlocked if its saved digit is above zero or the star total
			// reaches its nCoppe; tracks unlocked by stars alone are saved as "1" the next time
			// FormatUnlockTrack runs.
			if( int.Parse(unlockTrackStr[j].ToString())>0 || (coppeTot>= traksData[j].nCoppe))
			{
				unlockTrack[j]= true;
			}
		}
		
		///IMPOSTAZIONE TRACK E RELATIVE SCRITTE		
		currTrk= prefScript.GetInt("track_selected");
		// For example, currTrk 0 with 5 tracks shows "1/5".
		currTrkStr= (currTrk +1) + "/" + traks.Length;
		// Both the TV picture and the stars must match the saved track before the first frame
		// draws.
		schermoTV.material.mainTexture= traksData[currTrk].bkgTex;
		
		SetStar(coppePista[currTrk]);
		
		gaEvent= GameObject.Find("zGameControl").GetComponent<GA_TelbeTor_Events>();
		
		//GRAFICA//
		
		stelleStrAdp= nStareStr.Length;
		
		//new RESOLUTION SETTINGS-----------------------------------------------------
		percWidth= Screen.width* 0.01f;
		percHeight= Screen.height* 0.01f;
		
		
		// 4:3 gives 1.333, so exitPoint is 2; 16:9 gives 1.778, so exitPoint is 3.
		float rat= (float) Screen.width/ (float) Screen.height;
		if(rat< 1.4f)
		{
			exitPoint= 2;
		}
		else
		{
			exitPoint= 3;
		}
		
		////-------------------------------------------
		
		diffScreen= Screen.width* 0.01875f;
		
		// Font size is 1.875% of the width, so a 1280-pixel screen gets 24.
		font= Mathf.FloorToInt(diffScreen);
		fontBox= Mathf.FloorToInt(Screen.height* 0.01875f* 1.35f);
		
		// The aspect ratio rounded to three decimals, for example 1.778; calcCost adds it to the
		// price labels' height percentages.
		rapporto= Mathf.Round(((float) Screen.width/ (float) Screen.height)*1000f)/ 1000f;

		
		moneyPgRectS= new Rect((percWidth* 92f), (2f* percHeight), (percWidth* 7f), (percWidth* 7f));
		stelleRectS= new Rect((1f* percWidth),  (percHeight* 3f), (2f* percWidth), (4f* percWidth));
		// The star label widens by 2% of the width per digit, so a two-digit total gives 7%;
		// stelleFloatA is then -12, shifting the text left.
		stelleRectA= new Rect((3f* percWidth),  (percHeight* 3f), ((stelleStrAdp* 2+3)* percWidth), (4f* percWidth));
		stelleRectB= new Rect(((stelleStrAdp + 6 + stelleStrAdp)* percWidth),  (percHeight* 3f), (2f* percWidth), (4f* percWidth));
		stelleFloatA= -stelleStrAdp* 6;
		
		backRect= new Rect((percWidth* 1f), (percHeight* 86f), (percWidth* 9f), (percWidth* 9f));
		rectStart= new Rect((percWidth* 90f), (percHeight* 86f), (percWidth* 9f), (percWidth* 9f));
		// The money labels move 2% left per digit: "1500" puts A at 76% and B at 78%, 16% wide;
		// this layout is rebuilt after each purchase.
		moneyPgRectA= new Rect((percWidth* (84- (moneyStr.Length* 2))), (percHeight* 3f), (2f* percWidth), (4f* percWidth));
		moneyPgRectB= new Rect((percWidth* (86- (moneyStr.Length* 2))), (percHeight* 3f), ((moneyStr.Length* 2+8)* percWidth), (4f* percWidth));
		////
		iconaRectB= new Rect((percWidth* 2.5f),  (percHeight* 3.8f), (3f* percWidth), (3f* percWidth));
		iconaRectC= new Rect((percWidth* (85- (moneyStr.Length* 2))), (percHeight* 3f), (4f* percWidth), (4f* percWidth));	
		
		// Must run before scrollLabelInfo below, because those rectangles copy costoRectA.y.
		calcCost();
		
		//12/11/13
		if(lvlScelto== 2)
		{
			styleButton[0]= customStyle.customStyles[4];
			styleButton[1]= customStyle.customStyles[5];
		}
		else
		{
			styleButton[0]= customStyle.customStyles[14];
			styleButton[1]= customStyle.customStyles[5];
		}
		
		//vincite
		boxInfo= new Rect((100f* percWidth)-(42f* percHeight), (15f* percHeight), (40f* percHeight), (25f* percHeight));
		boxInfoLabel[0]= new Rect(boxInfo.x,boxInfo.y+(boxInfo.height* 0.2f), boxInfo.width, (boxInfo.height* 0.25f));
		boxInfoLabel[1]= new Rect(boxInfo.x,boxInfo.y+(boxInfo.height* 0.45f), boxInfo.width*0.5f, (boxInfo.height* 0.25f));
		boxInfoLabel[2]= new Rect(boxInfo.x+(boxInfo.width*0.5f),boxInfo.y+(boxInfo.height* 0.45f), boxInfo.width*0.5f, (boxInfo.height* 0.25f));
		
		scrollLabelInfo[0]= new Rect(((percWidth* 50f))- (percWidth*5f)- (percWidth*2f), costoRectA.y, (percWidth*2f), (percWidth*4f));
		scrollLabelInfo[1]= new Rect(((percWidth* 50f))- (percWidth*5f), costoRectA.y, (percWidth*10f), (percWidth*4f));
		scrollLabelInfo[2]= new Rect(((percWidth* 50f))+ (percWidth*5f), costoRectA.y, (percWidth*2f), (percWidth*4f));
		
		//13/11/13
		boxAllert= new Rect((50f* percWidth)-(22.5f* percWidth), (50f* percHeight)-(12.5f* percWidth), (45f* percWidth), (25f* percWidth));
		float tmpDiff= (percWidth* 1.5f);
		buttonShopAllert= new Rect((boxAllert.x+ (boxAllert.width* 0.5f)- ((percWidth* 9f)* 0.5f)), (boxAllert.y+ (boxAllert.height)- (percWidth* 7.2f)- tmpDiff), (percWidth* 9f),( percWidth* 9f));
		buttonCloseAllert= new Rect((boxAllert.x+ (boxAllert.width)- (percWidth* 5.4f)- tmpDiff), (boxAllert.y+ tmpDiff), (percWidth* 5.4f), (percWidth* 5.4f));
		
		//19/12/13
		audioRoba= (AudioSource[]) Object.FindObjectsOfType(typeof(AudioSource));
		audioRobaVolume= new float[audioRoba.Length];
		for(int i=0 ; i< audioRoba.Length ; i++)
		{
			audioRobaVolume[i]= audioRoba[i].volume;
		}
		
		audioMain= this.GetComponent<AudioSource>();
		audioMainVolume= audioMain.volume;
		currentAudio= new bool[2] {prefScript.GetBool("music"), prefScript.GetBool("sound")};
		
		// firstSet is still false here, which forces AudioSet to apply even though its arguments
		// equal currentAudio.
		AudioSet(currentAudio[0], currentAudio[1]);
		firstSet= true;
	}
	
	public bool firstSet;
	
	private void Start()
	{		
		acceso=true;
		
		// Grants the achievement when no track has zero stars and it was not recorded before.
		if(rocStarTest == true && prefScript.GetBool("rocstar")==false)
		{
			achievementsScript.NewAchievement("rocstar");
		}
		
		// These flags and totals are loaded so that ControlloSoldi grants each money achievement
		// only once.
		moneyToBurn= prefScript.GetBool("money_to_burn");
		moneyToBurnAgain= prefScript.GetBool("money_to_burn_again");
		downAndOut= prefScript.GetBool("down_and_out");
		aFistfulOfDollars= prefScript.GetBool("a_fistful_of_dollars");
		showMeTheMoney= prefScript.GetBool("show_me_the_money");
		moneyMachine= prefScript.GetBool("money_machine");
		
		soldiSpesi= prefScript.GetInt("monete_spese");
		soldiGuadagnati= prefScript.GetInt("monete_guadagnate");

		
		audio.Play();
		staticTv.audio.Play();
		// Starts the falling figure and slides in the current track's pilot or padlock.
		StartCoroutine(BlankCloneFall());
		StartCoroutine(PilotCloneSlip());
	}
	
	private void Update()
	{
		timerPg++;
		
		//Btn Play assestamento
		if(timerPg>48)
		{
			if(timerPg <51)
			{
				rectStart= new Rect((percWidth* 90f), (rectStart.y - 20f), (percWidth* 9f), (rectStart.height + 20f));	
			}
			else if(timerPg>51 && timerPg<54)
			{
				rectStart= new Rect((percWidth* 90f), (rectStart.y + 20f), (percWidth* 9f), (rectStart.height - 20f));	
			}
		}
		if(timerPg>54)
		{
			rectStart= new Rect((percWidth* 90f), (percHeight* 86f), (percWidth* 9f), (percWidth* 9f));
			contiSalti++;
			timerPg= 48;
			if(contiSalti>5)
			{
				timerPg= 0;
				contiSalti= 0;
			}
		}
		
		
		// Keeps the last pointer position; on the mouse-release frame the button is no longer
		// held, so the release raycast uses the last held position.
		if(Input.GetMouseButton(0))
		{
			screenClick= Input.mousePosition;
		}
		else if(Input.touchCount>0)
		{
			screenClick= Input.GetTouch(0).position;
		}
		
		if(poraccio == false && acceso== true)
		{
			// A press on an arrow squashes it to half width; the release below restores both
			// arrows whether or not an arrow was hit.
			if(Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Began))
			{
				Ray select= thisCamera.ScreenPointToRay(screenClick);
				RaycastHit hit;
				
				if(Physics.Raycast( select, out hit, 100))
				{	
					if(hit.transform.name== "B_DX" || hit.transform.name== "B_SX")
					{
						hit.transform.localScale= new Vector3( 0.5f, 1f, 1f);
					}
				}
			}
			else if(Input.GetMouseButtonUp(0) || (Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Ended))
			{
				Ray select= thisCamera.ScreenPointToRay(screenClick);
				B_DX.localScale= Vector3.one;
				B_SX.localScale= Vector3.one;
		
				RaycastHit hit;
				{
					if(Physics.Raycast( select, out hit, 100))
					{	
						if(hit.transform.name== "B_DX" || hit.transform.name== "B_SX")
						{	
							// The old figure slides out only when no static effect is running,
							// because StaticEffect itself starts the slide-in at its end.
							if(staticTv.enabled== false)
							{
								tmpCurrTrack= currTrk;
								StartCoroutine(BlankCloneFall());
								StartCoroutine(PilotCloneSlipOut());
							}

								if(hit.transform.name== "B_DX")
								{
									direction= 1;
								}
								else
								{
									direction= -1;
								}
	
								// Wraps both ways: with 5 tracks, 4+1 becomes 0 and 0-1 becomes 4.
								currTrk= currTrk+ direction;
								if(currTrk+1 > traks.Length)
								{
									currTrk=0;
								}
								if(currTrk<0)
								{
									currTrk= traks.Length-1;
								}
								
								currTrkStr= (currTrk+1) + "/" + traks.Length;
								calcCost();
								if(unlockTrack[currTrk]== false)
								{
									// For example, a track needing 12 stars with 9 owned gives 3,
									// so the plural word is used.
									int diffStar= traksData[currTrk].nCoppe- coppeTot;
									string starS= langScript.Translate("star");
									if(diffStar>1)
									{
										starS= langScript.Translate("stars");
									}
									
									labelStarStr= langScript.Translate("preStar") + (traksData[currTrk].nCoppe- coppeTot) + starS + langScript.Translate("or_buy");
								}
								if(unlockTrack[currTrk]== true)
								{
									guiPodio= iconTexture[2];
								}
								else
								{
									guiPodio= null;
								}
							
								audio2D.PlayOneShot(audioGame[0]);
								SetStar(coppePista[currTrk]);
							
								// Stopping by name works because the coroutine is always started
								// by name, so a fast second tap restarts the static.
								StopCoroutine("StaticEffect");
								StartCoroutine("StaticEffect");
								schermoTV.material.mainTexture= traksData[currTrk].bkgTex;
						}
					}
				}
			}
		}
	}
	
	private void OnGUI()
	{	
		if(acceso)
		{
			GUI.skin= customStyle;
			customStyle.label.fontSize= font;
			
			customStyle.customStyles[7].contentOffset= new Vector2(8f, customStyle.customStyles[7].contentOffset.y);
			customStyle.customStyles[7].fontSize= font;
			GUI.Label(moneyPgRectA, string.Empty, customStyle.customStyles[6]);
			GUI.Label(moneyPgRectB, moneyStr, customStyle.customStyles[7]);
			// Opens the shop unless the alert is up; clearing acceso hides this whole GUI.
			if(GUI.Button(moneyPgRectS, string.Empty, customStyle.customStyles[8]))
			{
				if(poraccio== false)
				{
					IAPshop.enabled= true;
					acceso= false;
				}
			}
			
			customStyle.customStyles[10].contentOffset=  new Vector2( stelleFloatA, customStyle.customStyles[10].contentOffset.y);
			customStyle.customStyles[10].fontSize= font;
			GUI.Label(stelleRectS, string.Empty, customStyle.customStyles[9]);
			GUI.Label(stelleRectA, nStareStr, customStyle.customStyles[10]);
			GUI.Label(stelleRectB, string.Empty, customStyle.customStyles[12]);
			
			GUI.DrawTexture(iconaRectB, iconTexture[0]);
			GUI.DrawTexture(iconaRectC, iconTexture[1]);
			
			GUI.skin.box.contentOffset= Vector2.zero;
			GUI.Box(boxInfo, guiPodio, customStyle.box);			
			
			// pisteDebug shows the play button even on locked tracks.
			if(unlockTrack[currTrk] == true || pisteDebug== true)
			{
				if(GUI.Button(rectStart, string.Empty, styleButton[0]))			
				{				
					if(delayTime > 0.5f * Time.deltaTime)
					{
						delayTime=0f;
						audio2D.PlayOneShot(audioGame[0]);
						// Money and the unlock string are saved before loading, because the
						// purchases made here exist only in memory until then.
						prefScript.SetInt("my_money", myMoney,false);
						FormatUnlockTrack();
						loadScript.enabled= true;

						// Modes above 2 save the selection and go to "_Loader"; other modes log an
						// analytics event and load the track scene by its name.
						if(lvlScelto> 2)
						{
							prefScript.SetInt("track_selected", currTrk, true);
							StartCoroutine(loadScript.LoadLevel("_Loader", true));
						}
						else
						{
							gaEvent.GA_PlayStart(currTrk.ToString(), prefScript.GetString("car_selected"),nStareStr);

							StartCoroutine(loadScript.LoadLevel(traksData[currTrk].trackName, true));
						}
						// Stops further Update and OnGUI calls while the level loads.
						this.enabled= false;

					}
				}
				if(SelezioneScript.selLivello!= 3)
				{
					GUI.Label(boxInfoLabel[0], traksData[currTrk].vincita[0].ToString());
					GUI.Label(boxInfoLabel[1], traksData[currTrk].vincita[1].ToString());
					GUI.Label(boxInfoLabel[2], traksData[currTrk].vincita[2].ToString());
				}


			}
			//Flag
			else
			{
				// Shifts the price text left according to labelLength: with 4 and diffScreen 24
				// the offset is -21.12 - 11.04 = -32.16.
				customStyle.customStyles[10].contentOffset=  new Vector2( -labelLength* diffScreen* 0.22f-(diffScreen* 0.46f), GUI.skin.customStyles[10].contentOffset.y);
				GUI.Label(costoRectB, labelCostStr, customStyle.customStyles[10]);
				GUI.Label(costoRectA, string.Empty, customStyle.customStyles[31]);
				if(GUI.Button(rectStart, string.Empty, customStyle.customStyles[2]))			
				{				
					if(delayTime > 0.5f * Time.deltaTime)
					{
						// The padlock slides out because PilotCloneSlipOut picks its target before
						// reaching its first yield, while the track is still locked;
						// PilotCloneSlip then runs after the unlock and picks the pilot.
						if(traksData[currTrk].prezzo <= myMoney)
						{
							audio2D.PlayOneShot(audioGame[1]);							
							//Texture
							guiPodio= iconTexture[2];
							
							myMoney-= traksData[currTrk].prezzo;
							ControlloSoldi(false, traksData[currTrk].prezzo);
							prefScript.SetInt("monete_spese", soldiSpesi, false);
							moneyStr= myMoney.ToString();
							// The coin count can lose digits, so the money layout is recomputed
							// the same way as in Awake.
							moneyPgRectA= new Rect((percWidth* (84- (moneyStr.Length* 2))), (percHeight* 3f), (2f* percWidth), (4f* percWidth));
							moneyPgRectB= new Rect((percWidth* (86- (moneyStr.Length* 2))), (percHeight* 3f), ((moneyStr.Length* 2+8)* percWidth), (4f* percWidth));
							iconaRectC= new Rect((percWidth* (85- (moneyStr.Length* 2))), (percHeight* 3f), (4f* percWidth), (4f* percWidth));	
							
							tmpCurrTrack= currTrk;
							StartCoroutine(BlankCloneFall());
							StartCoroutine(PilotCloneSlipOut());
							
							unlockTrack[currTrk]= true;
							StartCoroutine(PilotCloneSlip());
							
							gaEvent.GA_Shop("Tracks", currTrk.ToString(), traksData[currTrk].prezzo.ToString());
						}
						else
						{
							audio2D.PlayOneShot(audioGame[0]);
							poraccio= true;
							// For example, a price of 2000 with 1500 coins shows 500 in the alert.
							diff= traksData[currTrk].prezzo- myMoney;
							Debug.Log("Compra altre monete!");
						}
						// Reset whether or not the purchase succeeded, so the next press must wait
						// again.
						delayTime= 0f;
					}
				}
				
				// Larger font for the stars-needed text inside the info box.
				customStyle.label.fontSize= fontBox;
				GUI.Label(boxInfo, labelStarStr);
			}
															
			if(GUI.Button(backRect, string.Empty, styleButton[1]))
			{
				
				if(delayTime > 0.5f * Time.deltaTime && poraccio== false)
				{
					delayTime= 0f;
					audio2D.PlayOneShot(audioGame[0]);
					prefScript.SetInt("my_money", myMoney,false);
					FormatUnlockTrack();
					loadScript.enabled= true;

					if(lvlScelto> 2)
					{
						StartCoroutine(loadScript.LoadLevel("_Loader", true));
					}
					else
					{
						// Outside the higher modes, back returns to the garage scene.
						StartCoroutine(loadScript.LoadLevel("garege_ascensore", true));
					}
					this.enabled= false;
				}
			}
			
			customStyle.label.fontSize= font;

			// The track counter is hidden while an achievement popup is showing.
			if(achievementsScript.popUp == false)
			{
				GUI.Label(scrollLabelInfo[0], string.Empty, customStyle.customStyles[9]);
				GUI.Label(scrollLabelInfo[1], currTrkStr, customStyle.customStyles[15]);
				GUI.Label(scrollLabelInfo[2], string.Empty, customStyle.customStyles[12]);
			}
			
			customStyle.customStyles[15].fontSize= font;
			
			// OnGUI can run more than once per frame, so this total can grow by more than one
			// deltaTime per frame.
			delayTime += Time.deltaTime;
			
			///ALLERT///
			if(poraccio == true)
			{
				GUI.skin.customStyles[33].fontSize= font;
				GUI.Box(boxAllert, noMoney[0]+ diff+ noMoney[1], GUI.skin.customStyles[33]);
				if(GUI.Button(buttonCloseAllert, string.Empty, GUI.skin.customStyles[34]))
				{
					poraccio= false;
				}
				if(GUI.Button(buttonShopAllert, string.Empty, GUI.skin.customStyles[35]))
				{
					IAPshop.enabled= true;
					poraccio= false;
					acceso= false;
				}
			}
		}
	}
	
	private IEnumerator StaticEffect()
	{
		staticTv.enabled= true;
		// The static noise is audible only when sound is on.
		if(currentAudio[1] == true)
		{
			staticTv.audio.volume= 1f;
		}
		yield return new WaitForEndOfFrame();
		// Four random horizontal texture offsets, 0.08 s apart, give about a third of a second of
		// noise.
		for(int fo=0 ; fo< 4 ; fo++)
		{
			staticTv.material.mainTextureOffset= new Vector2(Random.Range(0,1f),0);
			yield return new WaitForSeconds(0.08f);
		}
		staticTv.enabled= false;
		staticTv.audio.volume= 0f;
		StartCoroutine(PilotCloneSlip());
	}
	
	private string FormatSeconds(float elapsed)
	{
		// 83.456 s gives 8345 hundredths, which is 1 minute, 23 seconds and 4 tenths, formatted as
		// "1:23:40" with the tenths followed by a fixed "0".
		int hundredths= (int)(elapsed* 100f);
		int minutes = (hundredths/ 6000);
        int seconds = ((hundredths%6000)/100);
        int fraction = (hundredths%100)/10;
		
		string secondStr= string.Empty + seconds;
		if(seconds<10)
		{
			secondStr= "0" + secondStr;
		}
		return string.Empty + minutes + ":" + secondStr + ":" +  fraction + "0";
	}
	
	private void FormatUnlockTrack()
	{
		// {true,false,true} is saved as "101"; starting from null works because concatenating null
		// acts as empty.
		string formatStr= null;
		foreach(bool track in unlockTrack)
		{
			if(track)
			{
				formatStr+= "1";
			}
			else
			{
				formatStr+= "0";
			}
		}
		prefScript.SetString("Piste_Sbloccate", formatStr,false);
	}
	
	private void SetStar(int nStar)
	{
		// Values outside 0 to 3 leave the star materials unchanged.
		switch(nStar)
		{
			case 0:
				allStar[0].material= star_Shit;
				allStar[1].material= star_Shit;
				allStar[2].material= star_Shit;
			break;
			
			case 1:
				allStar[0].material= star_Gold;
				allStar[1].material= star_Shit;
				allStar[2].material= star_Shit;
			break;
			
			case 2:
				allStar[0].material= star_Gold;
				allStar[1].material= star_Gold;
				allStar[2].material= star_Shit;
			break;
			
			case 3:
				allStar[0].material= star_Gold;
				allStar[1].material= star_Gold;
				allStar[2].material= star_Gold;
			break;
		}
	}
	
	private void calcCost()
	{
		labelLength= traksData[currTrk].prezzo.ToString().Length;
		labelCostStr= traksData[currTrk].prezzo.ToString();
		// The width is sized for at least four digits: a price of 250 gives a label 10% of the
		// width wide, starting 8% left of the play button.
		if(labelLength < 4)
		{
			labelLength= 4;
		}
		costoRectB= new Rect(rectStart.x-(labelLength* 2f* percWidth), (percHeight* (91f + rapporto- 2.5f)), (labelLength* 2.5f* percWidth), (4f* percWidth));
		costoRectA= new Rect(costoRectB.x - (4f*percWidth), (percHeight* (88.5f + rapporto)), (5f* percWidth), (4f* percWidth));
	}
	
	private IEnumerator BlankCloneFall()
	{
		// The figure eases toward y=3, so it falls past 4 within a few frames and is then reset to
		// y=8; if it already sits at 4 or below, it jumps straight to 8.
		while(omino.localPosition.y > 4f)
		{
			omino.localPosition= Vector3.Lerp(omino.localPosition, (Vector3.up* 3), Time.deltaTime* 3f);
			yield return new WaitForEndOfFrame();
		}
		omino.localPosition= Vector3.up* 8f;
	}
	
	private IEnumerator PilotCloneSlip()
	{
		
		// Reads currTrk when the coroutine starts, and moves the padlock instead of the pilot
		// while the track is locked.
		Transform pilot= traksData[currTrk].pilot.transform;
		if(unlockTrack[currTrk]== false)
		{
			pilot= locker[currTrk];
		}
		
		pilot.position= exitTubo.position;
		// The target lies one unit beyond the stop point, so the easing actually crosses exitPoint
		// instead of slowing forever; the target vector also pulls y and z toward 0.
		while(pilot.position.x < exitPoint)
		{
			pilot.position= Vector3.Lerp(pilot.position, Vector3.right* (exitPoint+1), Time.deltaTime* 1.5f);
			yield return new WaitForEndOfFrame();
		}
	}
	
	private IEnumerator PilotCloneSlipOut()
	{
		
		// Uses tmpCurrTrack so the figure that was on screen before the change is the one moved.
		Transform pilot= traksData[tmpCurrTrack].pilot.transform;
		if(unlockTrack[tmpCurrTrack]== false)
		{
			pilot= locker[tmpCurrTrack];
		}
		// Eases out twice as fast toward twice the stop distance, then parks the figure back at
		// the tube.
		while(pilot.position.x < exitPoint*2)
		{
			pilot.position= Vector3.Lerp(pilot.position, Vector3.right* (exitPoint*2+1), Time.deltaTime* 3f);
			yield return new WaitForEndOfFrame();
		}
		pilot.position= exitTubo.position;
	}
	
	public bool pisteDebug;
	
	/// <summary>
	/// Public entry for coin tallies; the only call here passes false with a track price.
	/// </summary>
	public void ControlloSoldi(bool cosa, int quanto)
	{
		//TRUE = GUADAGNO
		if(cosa == true)
		{
			soldiGuadagnati+= quanto;
			// Each threshold fires once; one large amount can cross several in one call, so a
			// spent total jumping from 9000 to 30000 grants both money_to_burn_again and
			// money_to_burn.
			if(soldiGuadagnati>= 100000 && moneyMachine == false)
			{
				moneyMachine= true;
				achievementsScript.NewAchievement("money_machine");
			}
			if(soldiGuadagnati>= 25000 && showMeTheMoney == false)
			{
				showMeTheMoney= true;
				achievementsScript.NewAchievement("show_me_the_money");
			}
			if(soldiGuadagnati>= 10000 && aFistfulOfDollars == false)
			{
				aFistfulOfDollars= true;
				achievementsScript.NewAchievement("a_fistful_of_dollars");
			}
		}
		else
		{
			soldiSpesi+= quanto;
			if(soldiSpesi>= 100000 && downAndOut == false)
			{
				downAndOut= true;
				achievementsScript.NewAchievement("down_and_out");
			}
			if(soldiSpesi>= 25000 && moneyToBurnAgain == false)
			{
				moneyToBurnAgain= true;
				achievementsScript.NewAchievement("money_to_burn_again");
			}
			if(soldiSpesi>= 10000 && moneyToBurn == false)
			{
				moneyToBurn= true;
				achievementsScript.NewAchievement("money_to_burn");
			}
			
		}
	}
	
	private void AudioSet(bool music, bool sound)
	{
		// Applies only when a setting changes or before the first setup; sound restores the
		// snapshot volumes, music toggles the main source, and both choices are saved.
		if(music != currentAudio[0] || sound != currentAudio[1] || firstSet == false)
		{
			if(sound == true)
			{
				for(int i= 0; i< audioRoba.Length ; i++)
				{
					audioRoba[i].volume= audioRobaVolume[i];
				}
			}
			else
			{
				foreach(AudioSource obj in audioRoba)
				{
					obj.volume= 0;
				}
			}
			if(music == true)
			{
				audioMain.volume= audioMainVolume;
			}
			else
			{
				audioMain.volume= 0;
			}
			
			currentAudio[0]= music;
			currentAudio[1]= sound;
			
			prefScript.SetBool("music", music, false);
			prefScript.SetBool("sound", sound, false);
			
		}
	}
}
