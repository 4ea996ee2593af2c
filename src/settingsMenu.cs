/*
 * Draws an immediate-mode settings panel and a scrolling credits roll, and the crediti flag picks
 * which one OnGUI shows. Awake finds the scene and sibling components, reads the saved audio
 * flags, email and language, and lays out the panel Rects from the screen size. Start applies the
 * language and reads the achievement flags. ExitSettings writes back only the audio flags that
 * changed, plus the language, then clears SelezioneScript.selLivello and starts loading the next
 * scene.
 */
using UnityEngine;
using System.Collections;
using System;

public class settingsMenu : MonoBehaviour {
	
	//Testi
	
	private string[] creditiStr;
	private string[] vociCredit;
	string[] translateText;
	public string[] translateTextLogin;
	/// <summary>
	/// Play-button state: true means the next press starts the current song, false means it stops
	/// it. PlayCanzone forces it to false whenever it starts a clip.
	/// </summary>
	private bool daPlayare = true;
	private int[] idAudio = new int[2];
	//posizionali
	float percWidth;
	/// <summary>
	/// One percent of the screen width and height in pixels, set in Awake. Almost every Rect is a
	/// multiple of these, so the layout scales with resolution; a 1920x1080 screen gives 19.2 and
	/// 10.8.
	/// </summary>
	float percHeight;
	float diffTop;
	/// <summary>
	/// a is the credits scroll speed and b the scroll offset. OnGUI multiplies positions built from
	/// b by percHeight, so both are in percent-of-height units. Tapping the roll toggles a between
	/// 5 and 0.
	/// </summary>
	public float a;
	public float b;
	public float c;
	public float d;
	public float e;
	public float f;
	
	System.Collections.ArrayList creds;
	int fons;
	
	float vertfloat;
	float cachedvertfloat;
	float hwin;
	float teamwid;
	float maxvolume;
	
	/// <summary>
	/// Saved flags read in Awake: index 0 is music and index 1 is sound. ExitSettings compares
	/// against them so it writes back only the values that changed.
	/// </summary>
	bool[] currentAudio;
	
	//Inspector
	public Texture sfondo;
	public Texture logoK;
	public Texture logoP;
	public GUISkin pulsanti;
	public AudioClip click;
	public Texture langSelect;
	public PrefController prefScript;
	public Texture bianco;
	public Texture sfondoVittoria;
	
	public string myemail;

	/// <summary>
	/// Achievement flags loaded in Start. Once set true, they stop PlayCanzone and CreditLetti from
	/// awarding the same achievement again on this screen.
	/// </summary>
	private bool groupie;
	private bool sherlockclones;
	private UM_BillingExample iapRestoreScript;
	
	//ints
	private int canzCorrente;
	/// <summary>
	/// Base font size, floor(width * 0.014), which is 26 on a 1920-wide screen. Labels use twice
	/// this size.
	/// </summary>
	private int font;
	//floats
	private float soundFX;
	private float soundBGM;
	//bools
	private bool music;
	private bool sound;
	/// <summary>
	/// Awake also sets this when a level selection is pending.
	/// </summary>
	private bool crediti; //abilita i crediti del gioco
	//SCRIPTS
	private LanguageController langScript;
	//AudioSource
	private AudioSource audioS;
	//AudioClip array
	private AudioClip[] canzoni;
	//STRINGS
	private string[] langs;
	/// <summary>
	/// Play-button style, swapped between two custom styles as playback starts or stops.
	/// </summary>
	private GUIStyle buttonSongs;
	//GUIStyle
	private GUIStyle[] langsStyle;
	
	//posizionamento ed aria
	Rect suoniRect;
	Rect suoniBtnRect;
	Rect musicaBrnRect;
	Rect linguaRect;
	Rect itaRect;
	Rect engRect;
	Rect genLangRect;
	Rect prevLangRect;
	Rect nextLangRect;
	Rect boxRect;
	Rect boxRectTransparent;
	Rect avantiRect;
	Rect indietroRect;
	Rect playRect;
	Rect acquistiBtnRect;
	Rect creditRect;
	Rect logOutRect;
	Rect nickNameRect;
	Rect arrowRect;
	Rect groupLogin;
	Rect rectStart;
	Rect buySongs;
	public Rect sfondoRect;
	//custom color
	Color32 greenColor = new Color32(64, 154, 63, 255);
	

	LoadScreen loadScript;
	Achievements achievementsListScript;
	[HideInInspector]
	public achievementsGUI achievementsScript;
	LoginSettings logSet;
	//variabile che stabilisce la lingua corrente in uso settingsMenu
	int currentLang = 0;
	
	/// <summary>
	/// GetComponent is called straight on each Find result, so a missing named object throws here.
	/// prefScript must be assigned before the currentAudio and myemail reads below.
	/// </summary>
	void Awake(){
		logSet = GetComponent<LoginSettings> ();
		achievementsScript = GameObject.Find ("AchievementBox").GetComponent<achievementsGUI> ();
		prefScript = GameObject.Find ("zGameControl").GetComponent<PrefController> ();
		langScript = GameObject.Find ("zGameControl").GetComponent<LanguageController> ();
		iapRestoreScript = GameObject.Find ("Unibill").GetComponent<UM_BillingExample> ();
		achievementsListScript = GetComponent<Achievements> ();

		audioS = GetComponent<AudioSource> ();
		currentAudio = new bool[] {
			prefScript.GetBool ("music"),
			prefScript.GetBool("sound")
		};
		myemail = prefScript.GetString ("player_email");

		// langs and langsStyle are parallel arrays: index i gives both the code passed to
		// SetLanguage and the button style drawn for it. Both must keep the same length and order.
		langs = new string[] {"en","it","zh","jp","es","pt"};

		langsStyle = new GUIStyle[6]{
			// 0
			pulsanti.customStyles[21],
			pulsanti.customStyles[20],
			pulsanti.customStyles[54],
			pulsanti.customStyles[55],
			pulsanti.customStyles[56],
			pulsanti.customStyles[57]
		};

		// Finds the index of the active language. If nothing matches, currentLang stays 0.
		for (int i = 0; i < langs.Length; i++) {
			if(langs[i] == langScript.lang){
				currentLang = i;
			}
		}
		
		sound = currentAudio [1];
		music = currentAudio [0];
		buttonSongs = pulsanti.customStyles [53];
		percWidth = Screen.width * 0.01f;
		percHeight = Screen.height * 0.01f;
		// Half the gap between a 4:3 height and the real height. For 1024x768 this is (768 - 768)
		// / 2 = 0.
		diffTop = (Screen.width * 0.75f - Screen.height) / 2;
		sfondoRect = new Rect (0, -(Screen.width - Screen.height) / 2, Screen.width , Screen.width);
		// A vertically centred band 35% of the width tall. At 1920x1080 it is 672 high at y = 540
		// - 336 = 204. Rects drawn inside it are relative to its top-left corner.
		groupLogin = new Rect (0, Screen.height/2 - 17.5f*percWidth, Screen.width, 35 * percWidth);
		suoniRect = new Rect (7 * percWidth, 0f, percWidth * 15, percWidth * 3.7f);
		// The two audio buttons sit side by side below the audio label, each offset from the
		// label's centre by 20% of its width, with half a label height of space above them.
		suoniBtnRect = new Rect (suoniRect.center.x - percWidth * 7 - suoniRect.width * 0.2f, suoniRect.y + suoniRect.height + suoniRect.height * 0.5f, percWidth * 7f, percWidth * 7f);
		musicaBrnRect = new Rect (suoniRect.center.x + suoniRect.width * 0.2f, suoniBtnRect.y, percWidth * 7, percWidth * 7);
		linguaRect = new Rect (percWidth * 45, 0f, percWidth * 15, percWidth * 3.7f);
		itaRect = new Rect (linguaRect.center.x - percWidth * 10 - linguaRect.width*0.25f, suoniBtnRect.center.y - percWidth * 5f, percWidth * 10, percWidth * 10);
		engRect = new Rect (linguaRect.center.x + linguaRect.width*0.25f, itaRect.y, percWidth * 10, percWidth * 10);

		//GeneralLang
		genLangRect = new Rect(linguaRect.center.x - percWidth * 5f, suoniBtnRect.center.y - percWidth * 5f, percWidth * 10f, percWidth * 10f);
		// The arrows are half the size of the language button and moved down a quarter of its
		// height, so all three share one centre line.
		prevLangRect = new Rect(linguaRect.center.x - percWidth * 10f, genLangRect.y + percWidth * 2.5f, percWidth * 5f, percWidth * 5f);
		nextLangRect = new Rect(linguaRect.center.x + percWidth * 5f, genLangRect.y + percWidth * 2.5f, percWidth * 5f, percWidth * 5f);

		// Right-hand column at 87% of the width. Each slot is stacked a quarter of a button height
		// below the previous one.
		logOutRect = new Rect (percWidth * 87, 0f, percWidth * 10, percWidth * 10);
		acquistiBtnRect = new Rect (percWidth * 87f, logOutRect.y +logOutRect.height + logOutRect.height * 0.25f, percWidth * 10f, percWidth * 10f);
		nickNameRect = new Rect (percWidth * 87f, acquistiBtnRect.y + acquistiBtnRect.height + acquistiBtnRect.height * 0.25f, percWidth * 10, percWidth * 10);
		creditRect = new Rect (suoniBtnRect.x, acquistiBtnRect.y + acquistiBtnRect.height + acquistiBtnRect.height * 0.25f - percWidth * 3.5f, percWidth * 7f, percWidth * 7f);
		// Song-name box centred under the language column. The strip below it holds the back, play
		// and forward buttons, which are centred on its middle.
		boxRect = new Rect (linguaRect.center.x - percWidth * 17.5f, suoniBtnRect.y + suoniBtnRect.height + suoniBtnRect.height * 0.5f, percWidth * 35, percWidth * 10);
		boxRectTransparent = new Rect (boxRect.x, boxRect.max.y, percWidth * 35, percWidth * 7.5f);
		playRect = new Rect(linguaRect.center.x - percWidth * 3, boxRectTransparent.center.y - percWidth * 3, percWidth * 6, percWidth * 6);
		avantiRect = new Rect (engRect.max.x - percWidth * 6f, playRect.center.y - percWidth * 2.5f, percWidth * 5, percWidth * 5);
		indietroRect = new Rect (itaRect.x , playRect.center.y - percWidth * 2.5f, percWidth * 5 , percWidth * 5);
		rectStart = new Rect (musicaBrnRect.x, creditRect.y, percWidth * 7f, percWidth * 7f);
		
		buySongs = new Rect (linguaRect.center.x - percWidth * 3, playRect.center.y - percWidth * 10, percWidth * 35, percWidth * 10f);
		font = Mathf.FloorToInt (Screen.width * 0.014f);
		loadScript = GameObject.Find ("Load").GetComponent<LoadScreen>();
		
		// Clip order sets the canzCorrente indices. OnGUI indexes canzoni directly, so at least
		// one clip must load.
		canzoni = Resources.LoadAll<AudioClip> ("Music/");

		creds = Credits();
		a = 5f;
		// For example, b = 183.6 on a 1080-high screen. It only decreases after this, as the
		// credits scroll.
		b= percHeight * 17;
		// With a level selected, the screen opens straight on the credits, and the exit button
		// there goes through ExitSettings instead of back to the panel.
		if (SelezioneScript.selLivello > 0) {
			crediti = true;
		}
	}
	
	void Start(){
		// With no argument this applies langs[currentLang] and builds the translateText that OnGUI
		// reads.
		ChangeLang();
		groupie = prefScript.GetBool ("groupie");
		sherlockclones = prefScript.GetBool ("sherlock_clones");
		
		vertfloat = Screen.height;
		cachedvertfloat = vertfloat;
		
		// The list stays off until the trophy button in OnGUI enables it and disables this
		// component.
		achievementsListScript.enabled = false;
	}

	/// <summary>
	/// Runs several times per frame, once per GUI event. Clicks are handled in the event that
	/// carries them, while the scroll step and the camera render are limited to Repaint so they
	/// happen once per frame.
	/// </summary>
	void OnGUI(){
		GUI.skin = pulsanti;
		if (!crediti) {
		
			// While LoginSettings is enabled, this branch draws nothing and leaves the screen to
			// it.
			if (!logSet.enabled) {
				GUI.DrawTexture (sfondoRect, sfondo);
				GUI.BeginGroup (groupLogin);
				GUI.skin.customStyles [30].alignment = pulsanti.customStyles [30].alignment;
				// GUI.skin is the pulsanti object itself, so these font and colour edits change
				// that skin and stay in place for later calls.
				GUI.skin.button.fontSize = font;
				GUI.skin.button.normal.textColor = greenColor;
				GUI.skin.button.active.textColor = greenColor;
				GUI.skin.label.fontSize = font * 2;
				GUI.skin.label.normal.textColor = greenColor;
				GUI.skin.customStyles [28].fontSize = font * 2;
				GUI.skin.customStyles [28].normal.textColor = greenColor;
			
				GUI.Label (suoniRect, translateText [1]);
				// Each toggle draws a different style for on and off. A press only flips the local
				// flag; nothing is saved until ExitSettings. The button at suoniBtnRect flips
				// music.
				if (music) {
					if (GUI.Button (suoniBtnRect, "", pulsanti.customStyles [19])) {
						music = !music;
						audioS.PlayOneShot (click);
					}
				} else {
					if (GUI.Button (suoniBtnRect, "", pulsanti.customStyles [22])) {
						music = !music;
						audioS.PlayOneShot (click);
					}
				}
			
				if (sound) {
					if (GUI.Button (musicaBrnRect, "", pulsanti.customStyles [18])) {
						sound = !sound;
						audioS.PlayOneShot (click);
					}
				} else {
					if (GUI.Button (musicaBrnRect, "", pulsanti.customStyles [29])) {
						sound = !sound;
						audioS.PlayOneShot (click);
					}
				}

				//LANG GENE
				GUI.Label(linguaRect, translateText[2]);
				
				// These three buttons step currentLang without bounds checks; the middle one steps
				// forward like the next arrow. ChangeLang wraps the value: with six languages, 5 +
				// 1 becomes 0 and 0 - 1 becomes 5.
				if (GUI.Button(prevLangRect, "", pulsanti.customStyles[0])) {
					currentLang--;
					ChangeLang();
					audioS.PlayOneShot (click);
				}

				if(GUI.Button(genLangRect, "", langsStyle[currentLang])){
					currentLang++;
					ChangeLang();
					audioS.PlayOneShot (click);
				}

				if(GUI.Button(nextLangRect, "", pulsanti.customStyles[1])){
					currentLang++;
					ChangeLang();
					audioS.PlayOneShot (click);
				}
				//END LANG GENE
			
				#region check_questo
				if(myemail!=string.Empty){
				// Shown only when myemail is not empty. Enabling LoginSettings also makes the next
				// OnGUI skip this whole panel.
				if (GUI.Button(nickNameRect, translateText[0])){
					logSet.enabled = true;
					logSet.inserito = true;
					audioS.PlayOneShot (click);
				}
				}
			#endregion check_questo
				// Restore purchases is offered only on the iPhone player.
				if (Application.platform == RuntimePlatform.IPhonePlayer) {
					if (GUI.Button (acquistiBtnRect, translateText[3])) {
						Debug.Log ("Ripristina Acquisti");
						audioS.PlayOneShot (click);
						iapRestoreScript.IosRestorePurchases ();
					}
				}

				// Switches to the credits roll from the next GUI event. b is not reset here, so
				// the roll resumes where it last stopped.
				if (GUI.Button (creditRect, "", pulsanti.customStyles [24])) {
					crediti = true;
					audioS.PlayOneShot (click);
				}

				// This component is disabled, so its OnGUI stops until something enables it again.
				if(GUI.Button(rectStart, "", GUI.skin.customStyles[48])){
					achievementsListScript.enabled = true;
					this.enabled = false;
				}

				GUI.Box (boxRect, canzoni[canzCorrente].name, pulsanti.customStyles[28]);
				GUI.Box (boxRectTransparent, "", pulsanti.customStyles[47]);
				if (GUI.Button (indietroRect, "", pulsanti.customStyles [27])) {
					audioS.PlayOneShot (click);
					PlayCanzone (false, -1);
				}
			
				if (GUI.Button (avantiRect, "", pulsanti.customStyles [26])) {
					audioS.PlayOneShot (click);
					PlayCanzone (false, 1);
				}
				
				// Starting from daPlayare = true, a press sets it to false, so PlayCanzone(false,
				// 0) plays the current clip and picks the pause style. The next press sets it to
				// true, so the clip stops and the play style returns.
				if (GUI.Button (playRect, "", buttonSongs)) {
					audioS.PlayOneShot (click);
					daPlayare = !daPlayare;
					PlayCanzone (daPlayare, 0);
					if (!daPlayare) {
						buttonSongs = pulsanti.customStyles [25];
					} else {
						buttonSongs = pulsanti.customStyles [53];
					}
				}
				// The two buttons after this use full-screen coordinates.
				GUI.EndGroup ();

				// Opens the store page in the system browser.
				if (GUI.Button (new Rect (percWidth * 44, percHeight * 76, percWidth * 16, percWidth * 10), "BUY MUSIC")) {
					Application.OpenURL ("https://itunes.apple.com/it/album/beldedor-race-of-clones-ep/id897142855");
				}

				if (GUI.Button (new Rect (percWidth * 1, 86 * percHeight, percWidth * 9, percWidth * 9), "", pulsanti.customStyles [5])) {
					ExitSettings ();
				}
			}
		}else{
			// The credits use style 30 centred at the top, and the alignment is reset to
			// MiddleCenter near the end of this branch.
			GUI.skin.customStyles [30].alignment = TextAnchor.UpperCenter;
			// Make a background box
			GUI.DrawTexture (new Rect (0, 0, Screen.width, Screen.height), bianco);
			// On level 3 a victory image and text are added. While b is above 100 they are drawn
			// at fixed positions. Once b reaches 100 or less, they move with the roll, 114 and 20
			// units above the first line.
			if (SelezioneScript.selLivello == 3) {
				if(b > 100){
					GUI.DrawTexture (new Rect (23*percWidth, -15*percHeight, 57*percWidth, 57*percWidth), sfondoVittoria);
					GUI.Label (new Rect (0, 80 * percHeight, 100 * percWidth, 100 * percWidth), langScript.Translate ("career_complete"), GUI.skin.customStyles [30]);
				}else{
					GUI.DrawTexture (new Rect (23*percWidth, (b + fons*1.25f - 114)*percHeight, 57*percWidth, 57*percWidth), sfondoVittoria);
					GUI.Label (new Rect (0, (b + fons*1.25f - 20) * percHeight, 100 * percWidth, 100 * percWidth), langScript.Translate ("career_complete"), GUI.skin.customStyles [30]);
				}
			}
			// Each line is 5% of the screen height below the previous one: line i is at (b +
			// fons*1.25 + 5i)% of the height.
			for(int i = 0; i < creds.Count; i++){
				GUI.Label (new Rect (0, (b + fons*1.25f + (i*5)) * percHeight, 100 * percWidth, 100 * percWidth), creds[i].ToString(), GUI.skin.customStyles [30]);
			}
			// The logos sit two line slots after the last credit. logoK is drawn twice into the
			// same rect, sampling the lower and then the upper half of the texture.
			GUI.DrawTextureWithTexCoords (new Rect (100 * percWidth - 12.5f * percWidth - 30*percWidth, (b + fons*1.25f+(creds.Count+2) *5) * percHeight, 25 * percWidth, 25 * percWidth), logoK, new Rect (0, 0, 1, 0.5f));
			GUI.DrawTextureWithTexCoords (new Rect (100 * percWidth - 12.5f * percWidth - 30*percWidth, (b + fons*1.25f+(creds.Count+2) *5) * percHeight, 25 * percWidth, 25 * percWidth), logoK, new Rect (0, 0.5f, 1, 0.5f));
			GUI.DrawTexture (new Rect (30 * percWidth - 12.5f * percWidth, (b + fons*1.25f+(creds.Count+2) *5) * percHeight, 25 * percWidth, 25 * percWidth), logoP);


			// A tap on the top 90% of the screen pauses or resumes the roll. The b >= -780 guard
			// blocks this once the roll has ended.
			if (GUI.Button(new Rect(0, 0, Screen.width, 90 * percHeight), "", pulsanti.customStyles[30]) && b >= -780f) {
				if(a < 2)
				{
					a = 5;
				}else{
					a = 0;
				}
			}
			if (Event.current.type == EventType.Repaint) {
				// With a = 5 the roll moves 5 units per second, which is one line per second. At a
				// 0.016 s frame, b drops by 0.08.
				b -= Time.deltaTime*a;
			}

			// At the end the scroll is frozen. CreditLetti runs on every later call but awards its
			// achievement only once.
			if(b <= -780f){
				a=0;
				CreditLetti();
			}
			GUI.skin.customStyles [30].alignment = TextAnchor.MiddleCenter;
			
			if (GUI.Button(new Rect(percWidth*1, 86*percHeight, percWidth*9, percWidth*9), "", pulsanti.customStyles[5])) {
				// Opened from a level, this exits the screen; otherwise it returns to the settings
				// panel.
				if ( SelezioneScript.selLivello > 0 ){
					ExitSettings();
				}else{
					crediti = false;
				}
			}
			
		}
		
		if (Event.current.type.Equals(EventType.Repaint))
		{
            // Renders the main camera by hand once per frame. Camera.main must exist.
            Camera.main.Render();
		}
	}

	/// <summary>
	/// The coroutine is started on this component just before it disables itself. Disabling a
	/// MonoBehaviour does not stop its running coroutines, so the load goes on.
	/// </summary>
	private void ExitSettings () {
		audioS.PlayOneShot (click);
		if (music != currentAudio [0]) {
			prefScript.SetBool ("music", music, false);
		}
		if (sound != currentAudio [1]) {
			prefScript.SetBool ("sound", sound, false);
		}
		prefScript.SetString ("language", langScript.lang, true);
		
		loadScript.enabled = true;
		SelezioneScript.selLivello = 0;
		StartCoroutine (loadScript.LoadLevel ("garege_ascensore", true));

		this.enabled = false;
	}
	
	void ChangeLang(string lang = ""){

		// Wraps out-of-range indices left by the step buttons to the other end of langs.
		if (currentLang >= langs.Length) {
			currentLang=0;
		} else if (currentLang < 0) {
			currentLang=langs.Length-1;
		}

		// A non-empty lang is applied directly and currentLang is left unchanged.
		if (lang == string.Empty) {
			langScript.SetLanguage (langs [currentLang]);
		} else {
			langScript.SetLanguage(lang);
		}
		
		// OnGUI reads these by index: 0 username, 1 audio, 2 language, 3 restore purchases.
		translateText = new string[] {
			langScript.Translate ("username"),
			langScript.Translate ("audio"),
			langScript.Translate ("language"),
			langScript.Translate ("restore_purchases"),
			langScript.Translate ("logout")
		};

		// Rebuilt with translateText on every language change, so it always matches the active
		// language.
		translateTextLogin = new string[] {
			langScript.Translate ("skip"), //0
			langScript.Translate ("next"), //1
			langScript.Translate ("confirm"), //2
			langScript.Translate ("send"), //3
			langScript.Translate ("login_or_sign"), //4
			langScript.Translate ("or_email"), //5
			langScript.Translate ("skip"), //6
			langScript.Translate ("forgot_password"),//7
			langScript.Translate ("username"),
			langScript.Translate ("no_internet"),
			langScript.Translate ("update_for_multiplayer"),
		};
	}

	/// <summary>
	/// stop true only stops playback, while stop false (re)starts canzCorrente. direzione -1 or 1
	/// moves one clip with wraparound, and 0 keeps the current one. With 4 clips, -1 from index 0
	/// gives 3 and +1 from 3 gives 0.
	/// </summary>
	void PlayCanzone(bool stop, int direzione){
				if (direzione == -1) {
						if (canzCorrente - 1 < 0) {
								canzCorrente = canzoni.Length - 1;
						} else {
							canzCorrente--;
						}
				} else if(direzione == 1){
						if (canzCorrente + 1 > canzoni.Length - 1) {
								canzCorrente = 0;
					} else {
						canzCorrente++;
					}
				}

				// Any playing clip is stopped first, so a song change never overlaps the old one.
				if(audioS.isPlaying){
						audioS.Stop ();
				}
				if (!stop) {
						audioS.clip = canzoni [canzCorrente];
						audioS.Play ();
						daPlayare = false;
						buttonSongs = pulsanti.customStyles [25];
				}

		// Reaching the last clip index awards the achievement once, even when stop is true.
		if (groupie == false && canzCorrente == canzoni.Length - 1) {
			groupie = true;
			achievementsScript.NewAchievement("groupie");
		}
	}

	public void CreditLetti(){
		// The cached flag keeps repeated calls from awarding the achievement more than once.
		if (!sherlockclones) {
			sherlockclones = true;		
			achievementsScript.NewAchievement("sherlock_clones");
		}
	}

	/// <summary>
	/// Builds the roll line by line. Empty strings are blank spacer lines and headings are
	/// upper-cased. The list length sets where the logos are drawn.
	/// </summary>
	private System.Collections.ArrayList Credits(){
		System.Collections.ArrayList creds = new System.Collections.ArrayList();

		// Name pool indexed by the role lines below; some entries appear under more than one
		// heading.
		string[] artDdevs = new string[17];
		artDdevs[0] = "Teo Dorvanex";
		artDdevs[1] = "Max Dorvanex";
		artDdevs[2] = "Franco Neri";
		artDdevs[3] = "Gino Russo";
		artDdevs[4] = "Ivo Conti";
		artDdevs[5] = "Ugo Marini";
		artDdevs[6] = "Enzo Costa";
		artDdevs[7] = "Rino Fabbri";
		artDdevs[8] = "Aldo Moretti";
		artDdevs[9] = "Tino Villa";
		artDdevs[10] = "Livio Serra";
		artDdevs[11] = "Anna Lombardi";
		artDdevs[12] = "Bruno Testa";
		artDdevs[13] = "Carla Ferrara";
		artDdevs[14] = "Dino Rinaldi";
		artDdevs[15] = "Elena Caruso";
		artDdevs[16] = "Franca Longo";

		creds.Add ("Game project by ".ToUpper ());
		creds.Add ("The Dorvanex Brothers");
		creds.Add("");
		creds.Add ("3D Artists".ToUpper ());
		creds.Add (artDdevs[11]);
		creds.Add (artDdevs[12]);
		creds.Add (artDdevs[13]);
		creds.Add ("");
		creds.Add ("2D Artist".ToUpper ());
		creds.Add (artDdevs[14]);
		creds.Add ("");
		creds.Add ("GUI Designer".ToUpper ());
		creds.Add (artDdevs[15]);
		creds.Add ("");
		creds.Add ("Programming".ToUpper ());
		// Adds pool entries 1 through 10 in order.
		for (int i = 1; i < 11;i++) {
			creds.Add (artDdevs [i]);
		}
		creds.Add ("");
		creds.Add ("Music & Sound Effects".ToUpper());
		creds.Add ("BassTrip & Sandro Echo");
		creds.Add ("");
		creds.Add ("Marketing ".ToUpper ());
		creds.Add (artDdevs[16]);
		creds.Add ("");
		creds.Add ("Beta Tester".ToUpper ());
		creds.Add ("Giulia 'Doc'");
		creds.Add ("Roberto 'The Soldier'");
		creds.Add ("Stefano 'Marketing Guru'");
		creds.Add ("Mamma e Papa' Dorvanex");
		creds.Add ("");
		creds.Add ("Dog Team Support".ToUpper ());
		creds.Add ("Pippo & Brinky");
		creds.Add ("");
		creds.Add ("Delirious Mechanic in Charge".ToUpper ());
		creds.Add (artDdevs[0]);
		creds.Add (artDdevs[1]);
		creds.Add ("");
		creds.Add ("Busted Auto Parts".ToUpper());
		creds.Add (artDdevs[11]);
		creds.Add ("");
		creds.Add ("Track Safety (but late)".ToUpper ());
		creds.Add (artDdevs[12]);
		creds.Add ("");
		creds.Add ("Professional Clones Make-up Artist".ToUpper ());
		creds.Add (artDdevs[13]);
		creds.Add ("");
		creds.Add ("Sleeping Beauty onto the guardrail".ToUpper ());
		creds.Add (artDdevs[14]);
		creds.Add ("");
		creds.Add ("Pit-stop & tobacco officer".ToUpper ());
		creds.Add (artDdevs[15]);
		creds.Add ("");
		creds.Add ("Car & Coffee Machine Polisher".ToUpper ());
		creds.Add (artDdevs[3]);
		creds.Add ("");
		creds.Add ("Damned annoying".ToUpper());
		creds.Add (artDdevs[2]);
		creds.Add ("");
		creds.Add ("Garage Addict to Rescue".ToUpper ());
		creds.Add (artDdevs[4]);
		creds.Add ("");
		creds.Add ("Box Seats Security (maybe)".ToUpper());
		creds.Add (artDdevs[5]);
		creds.Add ("");
		creds.Add ("Tout with tickets at knockdown prices".ToUpper());
		creds.Add (artDdevs[10]);
		creds.Add ("");
		creds.Add ("Mechanic saying NO".ToUpper());
		creds.Add (artDdevs[9]);
		creds.Add ("");
		creds.Add ("Mechanic saying YES".ToUpper());
		creds.Add (artDdevs[8]);
		creds.Add ("");
		creds.Add ("Talented Clones Recruiter".ToUpper());
		creds.Add (artDdevs[6]);
		creds.Add ("");
		creds.Add ("Clone Fan Club President".ToUpper());
		creds.Add (artDdevs[7]);
		creds.Add ("");
		creds.Add ("And in the role of the Cassandra Twins".ToUpper());
		creds.Add (artDdevs[0]);
		creds.Add (artDdevs[1]);
		creds.Add ("");
		creds.Add ("Thunderclap on Track".ToUpper ());
		creds.Add ("BassTrip & Sandro Echo");
		creds.Add ("");
		creds.Add ("Bolts & Nuts Supply".ToUpper());
		creds.Add (artDdevs[16]);
		creds.Add ("");
		creds.Add ("Mister Beldedor Guys".ToUpper ());
		creds.Add ("Mario e Luca Bianchi");
		creds.Add ("");
		creds.Add ("Tires Safety Control".ToUpper());
		creds.Add ("Giulia 'Doc'");
		creds.Add ("Roberto 'The Soldier'");
		creds.Add ("Stefano 'Marketing Guru'");
		creds.Add ("Mamma e Papa' Dorvanex");
		creds.Add ("");
		creds.Add ("BeldedorROC facts:".ToUpper());
		creds.Add ("147 pizzas");
		creds.Add ("18L BiancoRosso");
		creds.Add ("943 Cups of Coffee");
		creds.Add ("1 KetchApp Navigator: Roberto");
		creds.Add ("45 Pool Jumps");
		creds.Add ("14 Selfies with a sleeping 2D Artist");
		creds.Add ("More than a thousand WhatsApp messages");
		creds.Add ("");
		creds.Add ("THANKS TO".ToUpper());
		creds.Add ("The word 'AGGHIACCIANTE'");
		creds.Add ("Train strikes");
		creds.Add ("Doors and whrists");
		creds.Add ("Imgur");
		creds.Add ("Attempts to roll cigarettes by a non-smoker");
		creds.Add ("Barba ra");
		creds.Add ("Internet");
		creds.Add ("Brackets");
		creds.Add ("Things that make coffee");
		creds.Add ("Hidden things and variables");
		creds.Add ("The sacrifice of some brave Beldedor Clones");
		creds.Add ("Engineer Cane who created a spacecraft");
		creds.Add ("The '50s");
		creds.Add ("Every creature with both hands and feet, unlike the beldedor clone");
		creds.Add ("Ned Stark dies");
		creds.Add ("Ph'nglui mglw'nafh Cthulhu R'lyeh wgah'nagl fhtagn");
		creds.Add ("In memory of the 704 flies who didn't survive");
		creds.Add ("the developers fury while working on the game");
		creds.Add ("cmd+Y & cmd+Shift+Y");
		creds.Add ("GIT and its secrets");
		creds.Add("");
		creds.Add ("Disclaimer".ToUpper());
		creds.Add ("Any resemblance to real events and/or to real persons," );
		creds.Add ("living or dead, is purely coincidental.");
		creds.Add ("Clones has been threatened during the shot of this");
		creds.Add ("adventure. But hey they're clones. Who cares?");
		creds.Add ("This game wouldn't have been possible without");
		creds.Add ("the presence of millions of pixels.");
		creds.Add ("We are not responsible for damage caused by you");
		creds.Add ("to your device for failing to get close to the last freaking clone.");
		creds.Add ("We are definetely not responsible for damage caused to you");
		creds.Add ("or your device for playing this game while");
		creds.Add ("walking on the streets.");
		creds.Add("");
		creds.Add ("Beldedor e' un marchio registrato da\n Esempio Marchi s.r.l. di Mario e Luca Bianchi".ToUpper());
		creds.Add("");
		creds.Add ("2014 - All Right Reserved");
		creds.Add ("Beldedor Race of Clones");
		creds.Add("");
		creds.Add("");


		return creds;
	}
}
