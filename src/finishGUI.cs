/*
 * Runs the end-of-race panel. Awake caches the scene objects and panel elements, hides the panel
 * and disables the component, so Update runs only after something re-enables it. When selLivello
 * is 2, Awake also loads the next track's data and sums the saved "Coppe" digits. Callers then
 * pass each finisher to SetPosition, which fills one row per call, highlights the local player,
 * awards stars and reorders the rows on the fifth call. EndRaceGUI shows the panel and counts the
 * money up. Update acts on a button only when the press and the release land on that same button;
 * in mode 3 it also runs the network countdown.
 */
using UnityEngine;
using System.Collections;

public class finishGUI : MonoBehaviour
{
	private AudioSource audio2D;
	public Texture transparent;
	public Sprite stellaPiena;
    public Sprite[] back;
    public Sprite[] reload;
    public Sprite[] next;
    public Sprite[] facebook;
    public Sprite[] everyplay;
	public bool finito = false;
	private AudioClip audioGame;

	private Material[] iconRender;
	private TextMesh[] nameText;
	private TextMesh[] timeText;
	private TextMesh gainText;
	private TextMesh gainTextShadow;
	private TextMesh textMoney;
	private TextMesh warningText;
	private GUIText countDownText;
    /// <summary>
    /// Count of rows filled so far, which is also the index of the next row to fill; reaching 5
    /// triggers the reorder.
    /// </summary>
    private int positionsSet;
    /// <summary>
    /// Sum of the saved "Coppe" digits plus any improvement from this race; the Next button
    /// compares it with the next track's nCoppe.
    /// </summary>
    private int starTot;
    /// <summary>
    /// Records which button was pressed; the release acts only if it hits the same button, and the
    /// value is cleared on every release.
    /// </summary>
    private string typeInput;

	private PrefController prefScript;
	private Camera secondGuiCamera;
	
	private gameController gameControllerScript;
	private Vector3 screenClick;
	/// <summary>
	/// One-based row of the local player; it stays 0 if no row matched them.
	/// </summary>
	private int idPg;
	private LoadScreen loadScript;
	private string unlockTrackStr;
	private SpriteRenderer[] stelle = new SpriteRenderer[3];
	private ParticleSystem[] stellePart = new ParticleSystem[3];
	private Track_Load infoNextPista;
	private bool testAchievements;
	private GameObject finishBK;
	private GameObject warningBK;
	private GameObject everyplayBox;
	private ParticleSystem gainParticle;
    private SpriteRenderer backBtn;
    private SpriteRenderer reloadBtn;
    private SpriteRenderer nextBtn;
    private SpriteRenderer facebookBtn;
    private SpriteRenderer everyplayBtn;
    /// <summary>
    /// Race time per row, used as the sort key in OrdinaPosizioni.
    /// </summary>
    private float[] totTempo = new float[5];
    /// <summary>
    /// For places 1 to 3 this is 4 minus the place, so 1st gives 3 stars and 3rd gives 1; it stays
    /// 0 otherwise.
    /// </summary>
    private int newStars = 0;
    private int startMoney;
    private VideoRecording video;
    private FacebookKA facebookScript;
    private string preStar;
    private string postStar;
    private GA_TelbeTor_Events gaEvent;
    /// <summary>
    /// Set to 2 by the doublewinnings pref; it scales only the saved and counted money, while the
    /// label just gains " x2".
    /// </summary>
    private int multiply = 1;
    private Texture[] iconTextures;
    private NetworkManager netManagerScript;
    public bool facebookOff;
    public bool everyplayOff;
    private LanguageController langScript;


	void Awake(){
        video = GameObject.Find("GUI Camera").GetComponent<VideoRecording>();
        facebookScript = video.GetComponent<FacebookKA>();
		gameControllerScript = GameObject.Find("zGameControl").GetComponent<gameController>();
		prefScript = GameObject.Find("zGameControl").GetComponent<PrefController>();
        langScript = GameObject.Find("zGameControl").GetComponent<LanguageController>();
        gaEvent = GameObject.Find("zGameControl").GetComponent<GA_TelbeTor_Events>();
        testAchievements = prefScript.GetBool("simply_the_best");

        // Only mode 2 loads the next track, the unlocked-track string and the icon textures; other
        // modes leave infoNextPista null.
        if (SelezioneScript.selLivello == 2)
        {
            gameControllerScript.LetturaPista();
            unlockTrackStr = prefScript.GetString("Piste_Sbloccate");

            string coppe = prefScript.GetString("Coppe");
		    // The next id is padded to four digits, e.g. idTrack 7 gives "0008" and the path
		    // "Tracks/Track_0008".
		    string nextTrackId = (gameControllerScript.idTrack + 1).ToString();
		    nextTrackId = nextTrackId.PadLeft(4, '0');

            GameObject trackLoad = Resources.Load("Tracks/Track_" + nextTrackId, typeof(GameObject)) as GameObject;
		    // With no such resource, infoNextPista stays null, so Next opens "settings" and the
		    // achievement check treats this as the last track.
		    if (trackLoad != null) {
			    infoNextPista = trackLoad.GetComponent<Track_Load>();
			    // Each character is read as one digit, e.g. "3210" sums to 6; the sum is built
			    // only when a next track exists.
			    for (int i = 0; i < coppe.Length; i++) {
				    starTot += int.Parse(coppe[i].ToString());
			    }
		    }

            iconTextures = Resources.LoadAll<Texture>("Personaggini/");
        }
        else if (SelezioneScript.selLivello == 3)
        {
            netManagerScript = GameObject.Find("GameManager").GetComponent<NetworkManager>();
        }

		audio2D = GetComponent<AudioSource>();
		audioGame = GetComponent<GUIcamera>().audioGame;

        // The SecondGUI child's camera is the one Update casts its click rays through.
        GameObject secondGUI = audio2D.transform.Find("SecondGUI").gameObject;
		secondGuiCamera = secondGUI.camera;

		finishBK = secondGUI.transform.Find("FinishBK").gameObject;

		warningBK = secondGUI.transform.Find("WarningBK").gameObject;
		warningText = warningBK.transform.Find("WarningText").GetComponent<TextMesh>();
		warningText.text = string.Empty;
		// Font and material come from the language controller so the warning matches the current
		// language.
		warningText.font = langScript.CurrentFont();
		warningText.renderer.material = langScript.CurrentFont().material;

		Transform finishGainBK = finishBK.transform.Find("MoneyGain");
		gainText = finishGainBK.Find("GainText").GetComponent<TextMesh>();
		gainTextShadow = finishGainBK.Find("GainTextShadow").GetComponent<TextMesh>();
		gainParticle = finishGainBK.Find("GainParticle").particleSystem;
		

		textMoney = finishBK.transform.Find("TotMonete/TextMoney").GetComponent<TextMesh>();
        startMoney = prefScript.GetInt("my_money");
		textMoney.text = startMoney.ToString();

        Transform finishWindowLeft = finishBK.transform.Find("WindowLeft");
		Transform finishWindowRight = finishBK.transform.Find("WindowRight");
		backBtn = finishWindowRight.Find("Back").GetComponent<SpriteRenderer>();
		reloadBtn = finishWindowRight.Find("Reload").GetComponent<SpriteRenderer>();
		nextBtn = finishWindowRight.Find("Next").GetComponent<SpriteRenderer>();
		countDownText = finishWindowRight.Find("Countdown").GetComponent<GUIText>();

		// Mode 3 hides the navigation buttons; Update shows Back again once the network finish
		// timer runs out.
		if (SelezioneScript.selLivello == 3)
		{
			backBtn.gameObject.SetActive(false);
        	reloadBtn.gameObject.SetActive(false);
        	nextBtn.gameObject.SetActive(false);
		}
        countDownText.gameObject.SetActive(false);
        facebookBtn = finishWindowRight.Find("Facebook").GetComponent<SpriteRenderer>();

        everyplayBox = finishWindowRight.Find("EveryplayBox").gameObject;
        everyplayBtn = everyplayBox.transform.Find("Everyplay").GetComponent<SpriteRenderer>();

        if (Everyplay.IsSingleCoreDevice())
        {
            everyplayBox.SetActive(false);
        }

		// Five rows are looked up under WindowLeft as children named "1" to "5"; their icon
		// materials are instanced per row.
		iconRender = new Material[5];
		nameText = new TextMesh[5];
		timeText = new TextMesh[5];

        for (int i = 0; i < nameText.Length; i++)
        {
            Transform finishPgBack = finishWindowLeft.Find(((i + 1).ToString()));

            iconRender[i] = finishPgBack.Find("icon").renderer.material;

            nameText[i] = finishPgBack.Find("name").GetComponent<TextMesh>();
            timeText[i] = finishPgBack.Find("time").GetComponent<TextMesh>();

        }

        // In mode 3, rows start blank with the transparent texture until SetPosition fills them.
        if (SelezioneScript.selLivello == 3)
        {
            for (int i = 0; i < nameText.Length; i++)
            {
                iconRender[i].mainTexture = transparent;    
                nameText[i].text = string.Empty;
                timeText[i].text = string.Empty;
            }
        }
		

		// The three star sprites are children "Stella1" to "Stella3", each with its own particle
		// system.
		for (int i = 0; i < stelle.Length; i++) {
            Transform finishStars = finishBK.transform.Find("Stelle");
			stelle[i] = finishStars.Find("Stella" + (i + 1)).GetComponent<SpriteRenderer>();
			stellePart[i] = stelle[i].particleSystem;
		}
		
		loadScript = GameObject.Find("Load").GetComponent<LoadScreen>();
		
		// Hidden and disabled here until the race ends.
		finishBK.SetActive(false);
		warningBK.SetActive(false);
		enabled = false;
	}

    /// <summary>
    /// Runs after Awake has found langScript; these strings wrap the missing-cup count in the
    /// warning.
    /// </summary>
    void Start()
    {
        preStar = langScript.Translate("preStar");
        postStar = langScript.Translate("postStar");
    }

	/// <summary>
	/// Fills the next of the five rows and returns how many are filled, so callers must stop at
	/// five. The icon string is parsed as an index into the network icons (lvlScelto 3) or into the
	/// loaded iconTextures. A "0" is appended to each time text.
	/// </summary>
	public int SetPosition(string name, string time, string icon, float tempo, bool mine){
        if (gameControllerScript.lvlScelto == 3)
        {
            iconRender[positionsSet].mainTexture = netManagerScript.personaggiIcons[int.Parse(icon)];
        }
        else
        {
            iconRender[positionsSet].mainTexture = iconTextures[int.Parse(icon)];
        }
		// The row counts as the local player's only when the call is flagged mine and the name
		// equals nomeUtente.
		if (mine) {
			if (gameControllerScript.nomeUtente == name) {
				nameText[positionsSet].text = name;
				timeText[positionsSet].text = time + "0";
				nameText[positionsSet].color = Color.yellow;
				timeText[positionsSet].color = Color.yellow;
				totTempo[positionsSet] = tempo;
				idPg = positionsSet + 1;
				finito = true;

				// Only places 1 to 3 get stars, shown one by one by TurnOnStars.
				if (idPg <= 3) 
                {
					newStars = 4 - idPg;
					// starTot already holds this track's saved cups: only a better result adds
					starTot += Mathf.Max(0, newStars - int.Parse(prefScript.GetString("Coppe")[gameControllerScript.idTrack].ToString()));
					StartCoroutine(TurnOnStars());	
				}

				// On the first finish of a track that has no next track, at any place, the
				// achievement is granted once.
				if (!testAchievements && infoNextPista == null) 
                {
					testAchievements = true;
					gameControllerScript.achievementsScript.NewAchievement("simply_the_best");
				}

				// Receives the one-based place.
				gameControllerScript.FineCorsaPref(idPg);
			}
            else 
            {
				nameText[positionsSet].text = name;
				timeText[positionsSet].text = time + "0";
				totTempo[positionsSet] = tempo;
			}
		} 
        else 
        {
			nameText[positionsSet].text = name;
			timeText[positionsSet].text = time + "0";
			totTempo[positionsSet] = tempo;
		}
		
		positionsSet++;
		
		// The fifth row completes the list and triggers the reorder.
		if (positionsSet == 5) {
			OrdinaPosizioni();
		}
        return positionsSet;
	}
	
	/// <summary>
	/// Runs bubble passes from row idPg downward, swapping adjacent rows when the upper time is
	/// larger. Name, time text, icon and time move together so each row stays consistent. Rows
	/// above the local player are not touched. idPg is clamped to 1 so an unmatched player sorts
	/// the whole list. Example: idPg 3 with times 90, 80, 85 in rows 3 to 5 gives 80, 85, 90 after
	/// two passes.
	/// </summary>
	private void OrdinaPosizioni () {

        if (idPg < 1) idPg = 1;
		for (int passo = idPg; passo < nameText.Length; passo++)
		for (int i = idPg; i < nameText.Length; i++) {

			if (totTempo[i-1] > totTempo[i]) {

				string name_Sup = nameText[i - 1].text;
				nameText[i - 1].text = nameText[i].text;
				nameText[i].text = name_Sup;

				string time_Sup = timeText[i - 1].text;
				timeText[i - 1].text = timeText[i].text;
				timeText[i].text = time_Sup;

				Texture icon_Sup = iconRender[i - 1].mainTexture;
				iconRender[i - 1].mainTexture = iconRender[i].mainTexture;
				iconRender[i].mainTexture = icon_Sup;

				float tempo_Sup = totTempo[i - 1];
				totTempo[i - 1] = totTempo[i];
				totTempo[i] = tempo_Sup;
				
				Debug.Log(totTempo[i]);
	
			}
			
		}
		
	}
	
	/// <summary>
	/// Shows or hides the panel, then starts the money count-up and sends the analytics event with
	/// track, car, stars, gain label and place.
	/// </summary>
	public void EndRaceGUI(bool value)
    {
		finishBK.SetActive(value);
        string gainDouble = string.Empty;
        if (prefScript.GetBool("doublewinnings"))
        {
            multiply = 2;
            gainDouble = " x2";
        }
        gainText.text = gainTextShadow.text = "+" + gameControllerScript.monetePG + gainDouble;
        gainParticle.Play();
        StartCoroutine(NewMoney());

        gaEvent.GA_PlayEnd(gameControllerScript.idTrack.ToString(), gameControllerScript.carPG.ToString(), newStars.ToString(), gainText.text, idPg.ToString());
	}

    /// <summary>
    /// Waits 0.5 s, then shows ten 0.1 s steps before writing and saving the exact total. The step
    /// uses integer division, e.g. a gain of 95 steps by 9 up to start+81 before the final
    /// start+95. Gains under 10 give step 0, so the label jumps only at the end.
    /// </summary>
    private IEnumerator NewMoney()
    {
        yield return new WaitForSeconds(0.5f);

        int gainMoney = gameControllerScript.monetePG * multiply;
        int gainStep = Mathf.CeilToInt((gainMoney / 10));

        for (int i = 0; i < 10; i++)
        { 
            textMoney.text = (startMoney + (gainStep * i)).ToString();
            yield return new WaitForSeconds(0.1f);
        }
				
        textMoney.text = (startMoney + gainMoney).ToString();
        prefScript.SetInt("my_money", startMoney + gainMoney, true);
    }
	
	/// <summary>
	/// Adds to the number currently shown on the label, not to startMoney, and saves the result
	/// immediately.
	/// </summary>
	public void updateMoney(int moneyPiu)
    {
		int myMoney = 0;
		myMoney = int.Parse(textMoney.text) + moneyPiu;
		textMoney.text = myMoney.ToString();
		prefScript.SetInt("my_money", myMoney, true);	
	}
	
	/// <summary>
	/// Fills the first newStars stars in order: the particle plays, 0.3 s later the sprite turns
	/// full, then a 0.5 s gap follows before the next star.
	/// </summary>
	private IEnumerator TurnOnStars()
    {
		yield return new WaitForSeconds(0.1f);
		for (int i = 0; i < newStars; i++) {
			stellePart[i].Play();
            yield return new WaitForSeconds(0.3f);
			stelle[i].sprite = stellaPiena;
			yield return new WaitForSeconds(0.5f);
		}
	}

	void Update(){

        // In mode 3 the countdown shows the timer rounded up until it reaches zero, after which
        // Back becomes available.
        if (SelezioneScript.selLivello == 3)
        {
            if (netManagerScript.finishTimer <= 0)
            {
                backBtn.gameObject.SetActive(true);
            }
            else
            {
                countDownText.gameObject.SetActive(true);
                countDownText.text = Mathf.CeilToInt(netManagerScript.finishTimer).ToString();
            }
        }
        
		// The default ray is only used in branches where a press or release has just set the real
		// one.
		Ray ray = new Ray();
		RaycastHit hit = new RaycastHit();

		// Menu Click
		if(Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0) || (Input.touchCount > 0 && (Input.touches[0].phase == TouchPhase.Began || Input.touches[0].phase == TouchPhase.Ended))){
			// The first touch takes precedence over the mouse position.
			if (Input.touchCount > 0){
				screenClick = Input.GetTouch(0).position;	
			}else{
				screenClick = Input.mousePosition;	
			}
			ray = secondGuiCamera.ScreenPointToRay(screenClick);
		}	
		
		// On press: while the warning is open only Ok is recorded; otherwise the hit button is
		// recorded and shown with its pressed sprite (index 1).
		if(Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && (Input.touches[0].phase == TouchPhase.Began))){
			if(Physics.Raycast (ray, out hit, 100)){
                if (warningBK.activeInHierarchy)
                {
                    if (hit.transform.name == "Ok")
                    {
                        typeInput = "ok";
                    }
                }
                else
                {
                    if (hit.transform.name == "Reload")
                    {
                        typeInput = "reload";
                        reloadBtn.sprite = reload[1];
                    }
                    else if (hit.transform.name == "Back")
                    {
                        typeInput = "back";
                        backBtn.sprite = back[1];
                    }
                    else if (hit.transform.name == "Next")
                    {
                        typeInput = "next";
                        nextBtn.sprite = next[1];
                    }
                    else if (hit.transform.name == "Facebook")
                    {
                        typeInput = "facebook";
                        facebookBtn.sprite = facebook[1];
                    }
                    else if (hit.transform.name == "Everyplay")
                    {
                        typeInput = "everyplay";
                        everyplayBtn.sprite = everyplay[1];
                    }
                }
            }
		}
		else if(Input.GetMouseButtonUp(0) || (Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Ended))
        {

            // Every release resets all buttons to sprite 0, whether or not anything was hit.
            reloadBtn.sprite = reload[0];
            backBtn.sprite = back[0];
            nextBtn.sprite = next[0];
            facebookBtn.sprite = facebook[0];
            everyplayBtn.sprite = everyplay[0];

			if(Physics.Raycast (ray, out hit, 100)){

                if (warningBK.activeInHierarchy)
                {
                    if (hit.transform.name == "Ok")
                    {
                        if(typeInput == "ok")
                        {
                            audio2D.PlayOneShot(audioGame);
                            warningBK.SetActive(false);
                        }
                    }
                }
                else
                {
                    // The click sound plays for any hit while the warning is closed, even if no
                    // button action follows.
                    audio2D.PlayOneShot(audioGame);
                    if (hit.transform.name == "Reload")
                    {
                        if (typeInput == "reload")
                        {
                            loadScript.enabled = true;
                            StartCoroutine(loadScript.LoadLevel(Application.loadedLevelName, true));
                        }
                    }
                    else if (hit.transform.name == "Back")
                    {
                        if (typeInput == "back")
                        {
                            loadScript.enabled = true;
                            // Mode 3 clears the network flags, sends a buffered RPC telling every
                            // peer to load "_Loader", disconnects, then loads "_Loader" locally.
                            if (SelezioneScript.selLivello == 3)
                            {
	                            netManagerScript.inGame = false;
	                            netManagerScript.acceso = false;
	                            netManagerScript.networkView.RPC("LoadLevel", RPCMode.AllBuffered, "_Loader", 0);
	                            Network.Disconnect();
                                StartCoroutine(loadScript.LoadLevel("_Loader", true));
                            }
                            else
                            {
                                StartCoroutine(loadScript.LoadLevel("chooseTrack", true));
                            }
                            
                        }
                    }
                    else if (hit.transform.name == "Next")
                    {
                        if (typeInput == "next")
                        {
                            if (infoNextPista != null)
                            {
                                // The next track opens when starTot reaches its nCoppe or its
                                // character in the unlock string is '1'. Otherwise the warning
                                // shows the shortfall, e.g. nCoppe 10 with starTot 7 puts 3
                                // between preStar and postStar.
                                if (starTot >= infoNextPista.nCoppe || unlockTrackStr[gameControllerScript.idTrack + 1] == '1')
                                {
                                    loadScript.enabled = true;
                                    StartCoroutine(loadScript.LoadLevel(infoNextPista.trackName, true));
                                }
                                else
                                {
                                    warningText.text = preStar + (infoNextPista.nCoppe - starTot) + postStar;
                                    warningBK.SetActive(true);
                                }
                            }
                            else
                            {
                                // After the last track, Next leads to the settings scene.
                                StartCoroutine(loadScript.LoadLevel("settings", true));
                            }
                        }
                    }
                    else if (hit.transform.name == "Facebook")
                    {
                        // Sharing works once: facebookOff is set after the first share, and the
                        // post is built from the translated place text, coins and car name.
                        if((typeInput == "facebook") && !facebookOff)
                        {
                            facebookScript.PrintScore(
                                "http://qr.gamepublisher.example/?id=faccineproc", 
                                langScript.Translate("title_0") + langScript.Translate("pos_" + idPg) + langScript.Translate("title_1") + video.GetComponent<GUIcamera>().aiScript.nomeCar,
                                langScript.Translate("share_0") + langScript.Translate("pos_" + idPg) + langScript.Translate("share_1") + gameControllerScript.monetePG + langScript.Translate("share_2") + video.GetComponent<GUIcamera>().aiScript.nomeCar + langScript.Translate("share_3"),
                                "Faccinep Race of Clones iOS and Android game",
                                "http://www.gamepublisher.example/images/faccinep.png"
                            );
                            gameControllerScript.ControlloCondivisioni(0);
                            facebookOff = true;
                        }
                    }
                    else if (hit.transform.name == "Everyplay")
                    {
                        if ((typeInput == "everyplay") && !everyplayOff)
                        {
                            // Passes the car name, coin gain and place to the video share.
                            video.VideoShow(video.GetComponent<GUIcamera>().aiScript.nomeCar, gameControllerScript.monetePG.ToString(), idPg.ToString());
                        }
                    }
                }
			}
            // Cleared on every release so a later release cannot reuse an old press.
            typeInput = string.Empty;
		}
	}
}
