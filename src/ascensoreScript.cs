using UnityEngine;

public class ascensoreScript : MonoBehaviour {

	public 		bool 							firstSet, // Se il player apre l'app per la prima volta
												su, 	// Se è ferma in su
												avanti, // Se va in avanti
												salicam, //Se sale il corrimano
												risali; // Se torna in basso

	public		SelectGarage					rootCamera; // cameraPrincipale

	private 	Transform		 				ascendore, // Ascensore
												holoShop, // Bottone Steam su Ascensore
												holoF, // Bottone Facebook su Ascensore
												holoGear1, holoGear2, // Pulsante Jukebox su Ascensore
												notificheRed, // Numero notifiche Rosse
												moregames; // Bottone che collega alle altre app
		public		GameObject						guiCamObj; // Camera che usa la gui per il menù

		public 		Transform 						posIniz; // Posizione in cui si ferma l'ascensore

		public 		Transform 						sfondo; // Fondo nero del pannello

		public 		Camera 							mainCam, // La camera che si muove nella pista
														asceCam; // LA camera che vede l'ascensore

		[HideInInspector]
		public 		PrefController					prefScript; // Script di controllo delle preferenze

		private 	LoginScript						logScrpt; // Script che gestisce il login

		private 	LoadScreen						loadScript; // Script del caricamento

		private 	Camera 							guiCam; // La camera gui

		private 	GarageGUI						garageGuiSct; // Lo script della camera gui

		private 	Ray								ray; // Raggio

		private 	RaycastHit						hit; // Hit del raggio
	
		private 	GA_TelbeTor_Events				gaEvent; // Google analytics

		private		UM_BillingExample				IAPshop; // Unibill shop

		private		FacebookKA						facebookka; // Facebook 

		private 	UniWebView						webviewfb, // Webview FB
													webviewwww,// Webview Steam
													webviewwwwmore; // Webview per le altre app

	public 		UnityEngine.GUISkin 			pulsanti ; // Scin dei bottoni

	public		string							emailUtente; // Email player

	private 	float							lerpTemp, // Timer di riferimento dello spostamento, per velocizzarla
												zAsc; // Posizione finale dell'ascensore sull'asse z

	private 	string 							erroreM, // Messaggio di errore
												btnPressed; // Bottone premuto

	public		AudioSource[]					musica; // Musica
	
	public 		AudioClip[]						clicc; // Suono Click

	private		Vector2							notificaScroll; // Scroll delle notifiche

	private 	int 							numLines, // Righe delle notifiche
													font; // Dimensione del font

	private	bool 								noNotifiche; // Se non ci sono notifiche

	public 		string							notifica = string.Empty; // Notifica

	public 		bool 							multiselect; // Click sul multiplayer

	private 	bool 							notificaWebLink; // Se la notifica contiene un link

	private		int								notificaWebIndex; // Indice della notifica con il link

	public 		bool 							stoSuFB; // Se sta sulla Facebook Page o inApp Store

	public 		float 							tempoNote; // Timer per la notifica

	public		Material						holoMat; // Materiale degli olobuttons

	public 		float 							timer; // Timer in idle

	private 	float 							timerPg, // Timer in idle per il riquadro
										 		waitTime = 1; // Tempo di attesa prima di far comparire la notifica in idle

	private		Renderer[]						bottoni; // Bottoni dell'ascensore

	private		string							nomeBott = string.Empty; // Nome del bottone premuto

	private		Transform						notifyBtn; // Bottone Notifiche

	private		Camera 							cameraProva; // Camera in cui inserire la posizione della prova

	private		bool 							una,  // Una volta sola all'inizio, senza questa, continua a rieniettare molteplici volte
													unaNota = true,  // Una volta sola al controllo delle notifiche, senza questa, le somma infinite volte
													stoSuGui, // Se il player sta sulla finestra delle Notifiche
													controlloVersione; // Se sta controllando la versione del gioco

	private		float							percWidth, // Percentuale della larghezza dello schermo * 0.01
													percHeight; // Percentuale della Altezza dello schermo * 0.01

	private 	GoogleAdsExample				ads; // Ads

	private		bool							adonce, // Le ads compariranno solo una volta, ehehe
													sloggato; // Messaggio che dice se non sei loggato quando premi il pulsante di andare nello shop

	Rect										boxAllert, // Area del mex di avvertimento
													buttonCloseAllert, // Pulsante per la chiusura del messaggio
													buttonShopAllert;  // Pulsante per la chiusura del messaggio
	
	LanguageController							langScript; // Controllore delle lingue

	private		TextMesh[]						glassText = new TextMesh[8]; // Stringhe nei vetri dell'ascensore
	
	// Prima di tutto, c'è l'awake
	private void Awake () {
		percWidth = Screen.width  * 0.01f; 
		percHeight = Screen.height * 0.01f;

		tempoNote = 0;
		webviewfb = GameObject.Find("WebViewFB").GetComponentInChildren<UniWebView>();
		webviewwww = GameObject.Find("WebViewWWW").GetComponentInChildren<UniWebView>();
		webviewwwwmore = GameObject.Find("WebViewMoreGames").GetComponentInChildren<UniWebView>();
		facebookka = GameObject.Find("zGameControl").GetComponent<FacebookKA>();
		logScrpt = GetComponent<LoginScript>();
		prefScript = GameObject.Find("zGameControl").GetComponent<PrefController>();
		IAPshop = GameObject.Find("Unibill").GetComponent<UM_BillingExample>();
		zAsc = (9 * Screen.height * 0.01f) / (Screen.width * 0.01f); // Matematica per calcolare la posizione dell'ascensore in maniera corretta su piattaforme a risoluzione differente
		cameraProva = transform.Find("Camera_Prova").GetComponent<Camera>();
		guiCam = guiCamObj.GetComponent<Camera>();
		garageGuiSct = guiCamObj.GetComponent<GarageGUI>();
		bottoni = new Renderer[3];
		ascendore = transform.Find("ascensore");
		// Matematica per cambiare la posizione del fondo nero del pannello
		sfondo.transform.localPosition = new Vector3 (sfondo.transform.localPosition.x, 
		                                               sfondo.transform.localPosition.y, 
		                                               sfondo.transform.localPosition.z - (ascendore.localPosition.z - zAsc));
		ascendore.localPosition = new Vector3(ascendore.localPosition.x, ascendore.localPosition.y, zAsc);

		holoShop = ascendore.Find("shopOlo");
		holoF = ascendore.Find("facebookOlo");
		holoGear1 = ascendore.Find("Jukebox/gear1");
		holoGear2 = ascendore.Find("Jukebox/gear2");
		bottoni[0] = ascendore.Find("bottone_1").GetComponent<Renderer>();
		bottoni[1] = ascendore.Find("bottone_2").GetComponent<Renderer>();
		bottoni[2] = ascendore.Find("bottone_3").GetComponent<Renderer>();  //Tutti molto esplicativi
		notifyBtn = ascendore.Find("bottone_notifiche");
		moregames = ascendore.Find("MoreGames");
		glassText[0] = ascendore.Find("NotificheText").GetComponent<TextMesh>();	// Sottobottone Notifiche
		glassText[1] = glassText[0].transform.Find("NotificheTextBg").GetComponent<TextMesh>();	// BgGlass Notifiche
		glassText[2] = ascendore.Find("FacebookText").GetComponent<TextMesh>();	// Sottobottone Fb
		glassText[3] = glassText[2].transform.Find("FacebookTextBg").GetComponent<TextMesh>();	// BgGlass Fb
		glassText[4] = ascendore.Find("StoreText").GetComponent<TextMesh>();	// Sottobottone Store
		glassText[5] = glassText[4].transform.Find("StoreTextBg").GetComponent<TextMesh>();	// BgGlass Store
		notificheRed = ascendore.Find("bottone_notifiche/notifiche");
		glassText[6] = notificheRed.transform.Find("NumeroNotiche").GetComponent<TextMesh>();	// Totale Notifiche
		glassText[7] = glassText[6].transform.Find("NumeroNotificheBg").GetComponent<TextMesh>();	// BgGlass TotNotifiche
		rootCamera.fineAscensore = false;
		loadScript = GameObject.Find("Load").GetComponent<LoadScreen>();
		ads = GameObject.Find("Load").GetComponent<GoogleAdsExample>();
		gaEvent = GameObject.Find("zGameControl").GetComponent<GA_TelbeTor_Events>();
		langScript = GameObject.Find("zGameControl").GetComponent<LanguageController>();

		font =  Mathf.FloorToInt(Screen.width * 0.01875f);

		boxAllert = new Rect(50 * percWidth - 22.5f * percWidth, 50 * percHeight - 12.5f * percWidth, 45 * percWidth, 25 * percWidth);
		float additionalOffsetToBorder = percWidth * 1.5f;
		
		buttonShopAllert =  new Rect(boxAllert.x + boxAllert.width * 0.5f - percWidth * 9 * 0.5f, boxAllert.y + boxAllert.height - percWidth * 7.2f - additionalOffsetToBorder, percWidth * 9, percWidth * 9);
		buttonCloseAllert = new Rect(boxAllert.x + boxAllert.width - percWidth * 5.4f - additionalOffsetToBorder, boxAllert.y + additionalOffsetToBorder, percWidth * 5.4f, percWidth * 5.4f);

		Application.targetFrameRate = 30;
	}

	// Poi c'è lo start
	void Start () {
		// Traduce i bottoni
		foreach (TextMesh text in (bottoni[0].transform).GetComponentsInChildren<TextMesh>()) {
			text.font = langScript.CurrentFont();
			text.renderer.material = langScript.CurrentFont().material;
			text.text = langScript.Translate("single_player");
		}
		
		foreach (TextMesh text in (bottoni[1].transform).GetComponentsInChildren<TextMesh>()) {
			text.font = langScript.CurrentFont();
			text.renderer.material = langScript.CurrentFont().material;
			text.text = langScript.Translate("store");
		}
		
		foreach (TextMesh text in (bottoni[2].transform).GetComponentsInChildren<TextMesh>()) {
			text.font = langScript.CurrentFont();
			text.renderer.material = langScript.CurrentFont().material;
			text.text = langScript.Translate("multiplayer");
		}

		for(int i = 0; i < glassText.Length; i++) {	// Per ogni offset del vetro, applica il font
			glassText[i].font = langScript.CurrentFont();
			glassText[i].renderer.material = langScript.CurrentFont().material;
		}

		glassText[2].text = langScript.Translate("follow_us");
		glassText[3].text = langScript.Translate("follow_us");
		glassText[4].text = langScript.Translate("faccinep_site");
		glassText[5].text = langScript.Translate("faccinep_site");
		// Valori di base
		cameraProva.fieldOfView = mainCam.fieldOfView;
		emailUtente = rootCamera.prefScript.GetString("player_email");

		if(SelezioneScript.selLivello > 0) { // Se è stato aperto con il tasto setting o shop
			ads.ShowBanner(false);
			mainCam.enabled = true;
			guiCam.enabled = true;
			garageGuiSct.enabled = true;
			garageGuiSct.cameraList[0].transform.localPosition = new Vector3(0,1.6f,9.32f);
			sfondo.renderer.enabled = false;
			garageGuiSct.acceso = true;
			rootCamera.enabled = true;
			una = true;
			rootCamera.fineAscensore = true;
			camera.enabled = false;
			cameraProva.enabled = false;
			transform.localPosition = new Vector3 (0, 1.6f, 9.3f);
			ascendore.localPosition = new Vector3(-0.45f, -20f, ascendore.localPosition.z);
			transform.rotation = posIniz.rotation;
			AccendiSpegniLogin(false);	// Disabilito login, non serve
			firstSet = false;
			// Carico la giusta musica
			musica[1].Play();
		} else { // Se invece non è stato ancora fatto il primo accesso
			musica[0].Play();
			musica[1].audio.volume = 0;
			musica[1].Play();
			// Se il player è al suo primo accesso, o non ha ancora settato y'è l'e-mail, apri il login
			if(firstSet || emailUtente == string.Empty) {	
				AccendiSpegniLogin(true);
				firstSet = true;
			}
		}
		NumNotifiche(false); // Spegni le notifiche
		// Se non ha Votato l'app, richiedigli il voto
		if(!prefScript.GetBool("ratedus")) {
			RateUs();
		} 
	}

	// Update
	//Analizza i click sui bottoni
	
	void Update () {
		// Se il timer supera minimo di una pressione tra i bottoni, inizia a far controllare se ci sono notifiche
		if(unaNota) {	// Fa partire questa roba solo una volta
			if(prefScript.numLocNot > 0) {	// Se ci sono notifiche la fa apparire
				NumNotifiche(true);
				unaNota = false;
			}
			tempoNote += Time.deltaTime;	// Fa scorrere il time
			if(tempoNote > 20) {	// Se il tempo è superare i 20 secondi
				NumNotifiche(false);	// Fa sparire le notifiche
				unaNota = false;	// Non fa più controllare il tutto
			} 
		}
		// Se il firstSet è inserito, non andare avanti con il resto
		if(!firstSet) {
			if(!su && !salicam && !avanti && !IAPshop.enabled && !stoSuFB && timer > waitTime && !stoSuGui) { // Se l'ascensore non sta facendo nulla
				timerPg += Time.deltaTime;

				if ((Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began) || Input.GetMouseButtonDown(0)) { // Se il player preme uno dei pulsanti
					if(Input.touchCount > 0) {
						ray = asceCam.ScreenPointToRay(Input.GetTouch(0).position);
					} else {
						ray = asceCam.ScreenPointToRay(Input.mousePosition);
					}

					btnPressed = string.Empty;

					if (Physics.Raycast(ray, out hit, Mathf.Infinity) && !controlloVersione) { // Individua il suo nome
						btnPressed = hit.transform.name;
					}
					
					if(btnPressed == "bottone_1") {	// E lo trova, poi continua a controllare
						timerPg = 0;
						bottoni[0].renderer.material.mainTextureOffset = new Vector2(0, 0.535f);
						bottoni[1].renderer.material.mainTextureOffset = Vector2.zero;
						bottoni[2].renderer.material.mainTextureOffset = Vector2.zero;
					} else if(btnPressed == "bottone_2") {
						timerPg = 0;
						bottoni[1].renderer.material.mainTextureOffset = new Vector2(0, 0.535f);
						bottoni[0].renderer.material.mainTextureOffset = Vector2.zero;
						bottoni[2].renderer.material.mainTextureOffset = Vector2.zero;
					} else if(btnPressed == "bottone_3") {
						timerPg = 0;
						bottoni[2].renderer.material.mainTextureOffset = new Vector2(0, 0.535f);
						bottoni[0].renderer.material.mainTextureOffset = Vector2.zero;
						bottoni[1].renderer.material.mainTextureOffset = Vector2.zero;
					} else if(btnPressed == "facebookOlo") {
						holoF.localScale = Vector3.one * 2.5f;
					} else if(btnPressed == "shopOlo") {
						holoShop.localScale = Vector3.one * 2.5f;
					} else if(btnPressed == "Jukebox") {
						holoGear1.localScale = Vector3.one * 0.625f;
						holoGear2.localScale = Vector3.one * 1.25f;
					} else if(btnPressed == "pulsante_email") {
						notifyBtn.localPosition = new Vector3(-0.06f, 0 , 0);
					}else if(btnPressed == "MoreGames") { 
						moregames.localScale = Vector3.one * 0.75f;
					}

				} else if ((Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended) || Input.GetMouseButtonUp(0)) {
					if(Input.touchCount > 0) {
						ray = asceCam.ScreenPointToRay(Input.GetTouch(0).position);
					} else {
						ray = asceCam.ScreenPointToRay(Input.mousePosition);
					}
					
					if (Physics.Raycast(ray, out hit, Mathf.Infinity) && !controlloVersione) {
						nomeBott = hit.transform.name;
					}

					if(nomeBott == btnPressed && btnPressed != string.Empty) {	// Se il player preme e poi toglie il dito sullo stesso bottone....
						audio.PlayOneShot(clicc[0]);	// Fa partire il suono del click
						timer = 0;	// Resetta il timer
					}

					if(nomeBott == "bottone_1" && nomeBott == btnPressed) {	// PULSANTE SINGLEPLAYER
						SelezioneScript.selLivello = 2;	// Il livello di selezione sarà a 2, quindi sarà una selezione delle Ruote
						BottonePremuto();
					} else if(nomeBott == "facebookOlo" && nomeBott == btnPressed) {	//PULSANTE FACEBOOK
						stoSuFB = true;
						facebookka.LoggerPreLikes();	// Fa controllare a facebook se il player ha già messo like, e apre l'intera pagina
					} else if(nomeBott == "shopOlo" && nomeBott == btnPressed) {	// PULSANTE SHOP
						stoSuFB = true;
						webviewwww.ShowToolBar(true);
						webviewwww.Show();
					} else if(nomeBott == "bottone_2" && nomeBott == btnPressed) {	// PULSANTE STORE
						IAPshop.enabled = true;
					} else if (nomeBott == "bottone_3" && nomeBott == btnPressed) {	// PULSANTE MULTIPLAYERS
						if(emailUtente != string.Empty) {
							if(rootCamera.prefScript.GetString("Versione") != rootCamera.prefScript.serverVersion) { // Se il player ha escluso il messaggio "Update"...

								if (rootCamera.prefScript.serverVersion == string.Empty) {	// Se la versione è uguale a 0
									erroreM = logScrpt.ConnectionError(true);
								} else {
									erroreM = logScrpt.ConnectionError(false);
								}
								controlloVersione = true;
								nomeBott = string.Empty; 
							} else { // Altrimenti, gioca
								SelezioneScript.selLivello = 1;	// Il livello di selezioe sarà a 1, quindi sarà una selezione vetture
								multiselect = true;
								BottonePremuto();
							}
						} else {
							sloggato = true;
							controlloVersione = true;
							erroreM = langScript.Translate("logged_to_multiplayer");
						}
					} else if (nomeBott == "Jukebox" && nomeBott == btnPressed ) {	// PULSANTE SETTINGS
						SelezioneScript.selLivello = 0;	// 0 = settings
						loadScript.enabled = true;
						StartCoroutine(loadScript.LoadLevel("settings", true));
					} else if (nomeBott == "pulsante_email" && noNotifiche && nomeBott == btnPressed) {	// PULSANTE NOTIFICHE
						if(notificheRed.renderer.enabled) {	// Se le notifiche sono accese, spegnile
							NumNotifiche(false);
						}
						stoSuGui = true;	// Gui
					}else if(btnPressed == "MoreGames") {
						moregames.localScale = Vector3.one * 0.8f;
						if(nomeBott == btnPressed) {	// solo se il dito è rilasciato sul bottone, come gli altri
							stoSuFB = true;	// AppWeb
							webviewwwwmore.ShowToolBar(true);
							webviewwwwmore.Show();
						}
					}
					
					nomeBott = string.Empty;	// Resetta il nome che hai trovato

					if(!su) {
						btnPressed = string.Empty;
						bottoni[0].renderer.material.mainTextureOffset = Vector2.zero;	// Resetta l'offset dei bottoni
						bottoni[1].renderer.material.mainTextureOffset = Vector2.zero;	// Resetta l'offset dei bottoni
						bottoni[2].renderer.material.mainTextureOffset = Vector2.zero;	// Resetta l'offset dei bottoni
						notifyBtn.localPosition = Vector3.zero;	// Resetta il sottobottone
						holoShop.localScale = Vector3.one * 2;
						holoF.localScale = Vector3.one * 2;
						holoGear1.localScale = Vector3.one * 0.5f;
						holoGear2.localScale = Vector3.one * 1;
					}	
				}
				if(timerPg >= 3 && timerPg < 10) {	// Pulsazione bottoni
					IndicaTasto(0);
				} else if(timerPg < 22 && timerPg > 11) {
					IndicaTasto(1);
				} else if(timerPg > 23) {
					IndicaTasto(2);
				}

			} else {	/// ALTRIMENTI
				if(adonce) {
					adonce = false;
					ads.ShowBanner(false);
				}
				timer += Time.deltaTime;
			}

			// Controllo scroll notifiche e spegnimento
			if(Input.touchCount > 0 && noNotifiche && stoSuGui) {
				Touch touch = Input.touches[0];
				if (touch.phase == TouchPhase.Moved) {
					notificaScroll.y += touch.deltaPosition.y;
				}
			}
			// Se la camera si sta alzando e aprendo
			if(su) {
				if (Input.touchCount > 0 || Input.GetMouseButtonUp(0)) {
					if(Input.touchCount > 0) {
						ray = camera.ScreenPointToRay(Input.GetTouch(0).position);
					} else {
						ray = camera.ScreenPointToRay(Input.mousePosition);
					}
					
					if (Physics.Raycast(ray, out hit, Mathf.Infinity)) {
						nomeBott = hit.transform.name;
					}
				}
				
				if(nomeBott == "bottone_easter") {
					garageGuiSct.ominoeaster = true;
					garageGuiSct.omino.SetActive(true);
				}
				// Sistemo l'audio
				if(rootCamera.currentAudio[1] == true) {
					musica[0].volume = Mathf.Lerp(musica[0].volume, 0, Time.deltaTime * 0.2f);
					musica[1].volume = Mathf.Lerp(musica[1].volume, 0.5f, Time.deltaTime * 0.2f);
				}

				asceCam.transform.position = Vector3.Lerp( // Poi il movimento, TuTTo insieme

				                                          asceCam.transform.position, 
				                                          new Vector3 (asceCam.transform.position.x, 
				                                                                   1.6f,
				                                                                   asceCam.transform.position.z), 
				                                          Time.deltaTime * 3.0f
				                                         );
				// Se viene raggiunto un punto, la camera torna in avanti
				if(asceCam.transform.position.y > 1.5f) {
					avanti = true;
					salicam = false;
					sfondo.renderer.enabled = false;
				}
			}

			// Se la camera torna in posizione di partenza
			if(avanti) {
				transform.position = Vector3.Lerp(transform.position, posIniz.position, Time.deltaTime * 3);
				transform.rotation = Quaternion.Slerp(transform.rotation, posIniz.rotation, Time.deltaTime * 3);
				lerpTemp += Time.deltaTime;	// Fa aumentare piano piano il timer per la velocità dell'interpolazione
				if(!risali) {
					ascendore.localPosition = Vector3.Lerp( 
				                                          ascendore.localPosition, 
				                                          new Vector3 (-0.45f, -20f,zAsc), 
				                                          Time.deltaTime * 2
				                                 		 );	// Abbassa l'ascensore
				}

				rootCamera.enabled = true;
				// Al termine dell'interpolazione
				if(lerpTemp > 2) {
					mainCam.enabled = true;
					su = false;
					}
				
				// Attiva gli script della seconda camera
				if(lerpTemp > 2) {
					guiCam.enabled = true;
					garageGuiSct.enabled = true;
					garageGuiSct.cameraList[0].transform.localPosition = new Vector3(0,1.6f,9.32f);
					garageGuiSct.acceso = true;
					asceCam.enabled = false;
					cameraProva.enabled = false;
					bottoni[0].renderer.material.mainTextureOffset = new Vector2(0, 0);
					bottoni[1].renderer.material.mainTextureOffset = new Vector2(0, 0);
					bottoni[2].renderer.material.mainTextureOffset = new Vector2(0, 0);
					nomeBott = string.Empty;
					avanti = false;
					lerpTemp = 0; // Resetta la variabile
					rootCamera.fineAscensore = true;	// Il Makeover può iniziare
					this.enabled = false;
				}
			}

			if(risali) {
				ascendore.localPosition = Vector3.Lerp( 
				                                       ascendore.localPosition, 
				                                       new Vector3 (-0.45f, -5.18f, zAsc), 
				                                       Time.deltaTime * 2
				                                      );	// Alza l'ascensore
				if(!una) {
					musica[0].PlayOneShot(clicc[1]);	// Suono click
					una = true;
				}
			}
		}
		HoloManage();	// Gestione degli olobuttons
	}

	// Dopo che il pannello dell'ascensore è attivo...
	void OnEnable () {
		mainCam.enabled = false; // Attiva anche la prospettiva della camera, disabilitandone altre
		guiCam.enabled = false;
		garageGuiSct.acceso = false;
		garageGuiSct.enabled = false;
		rootCamera.enabled = false;
		una = false; // Abilita gli effetti sospesi per i bottoni
	}

	// Indica il tasto da premere con l'animazione sul pulsante
	private void IndicaTasto(int i) {
		switch (Mathf.RoundToInt(timerPg) % 2) {
		case 0:
			bottoni[i].renderer.material.mainTextureOffset = Vector2.zero;
			break;
		case 1:
			bottoni[i].renderer.material.mainTextureOffset = new Vector2(0, 0.535f);
			break;
		}
		timerPg += Time.deltaTime * 5;
		
		if(timerPg > 34) {	// Spegnimento dei bottoni
			timerPg = 0;
			bottoni[0].renderer.material.mainTextureOffset = Vector2.zero;
			bottoni[1].renderer.material.mainTextureOffset = Vector2.zero;
			bottoni[2].renderer.material.mainTextureOffset = Vector2.zero;
		}
	}

	// Gui
	public void OnGUI () {
		GUI.skin = pulsanti;
		GUI.skin.customStyles[38].fontSize = font;
		GUI.skin.customStyles[45].fontSize = Mathf.CeilToInt(font * 1.5f);
		if(stoSuGui) {
			if(numLines <= 0) {	// Se non ci sono numlines
				float maxheight = GUI.skin.customStyles[38].CalcHeight(new GUIContent(notifica), 60 * percWidth);	// Calcola la dimensione del testo in base al font
				numLines += (int)(maxheight/GUI.skin.customStyles[38].lineHeight);	// E somma le varie lines di lettura
				print("Numero righe notifiche: " + numLines);
			}
			GUI.Box(new Rect(17 * percWidth,25 * percHeight, 62 * percWidth, 32 * percWidth), string.Empty, GUI.skin.customStyles[38]);
			GUI.BeginGroup(new Rect(18 * percWidth, 26 * percHeight, 60 * percWidth, 30 * percWidth));
			notificaScroll = GUI.BeginScrollView(new Rect(0, 0, 60 * percWidth, 30 * percWidth), notificaScroll, new Rect(0, 0, 0, 18 * percWidth * prefScript.numLocNot));
			for(int i = 0; i < prefScript.numLocNot; i++) {
				if(GUI.Button(new Rect(0, 18 * percWidth * i, 60 * percWidth, 18 * percWidth), prefScript.notText[i].ToString(), GUI.skin.customStyles[45]) && prefScript.notType[i].ToString() == "2") {	// Se capta il type 2, vuol dire che ci sono link nella notifica
					Application.OpenURL(prefScript.notValue[i].ToString()); // Apre il link se l'utente lo tocca
				}
			}
			GUI.EndScrollView();
			GUI.EndGroup();
			if(GUI.Button(new Rect(76 * percWidth, 16 * percWidth, 4 * percWidth, 4 * percWidth), string.Empty, GUI.skin.customStyles[34])) {
				stoSuGui = false; // Chiude la gui
			}
		}
		if(controlloVersione) {	// In caso di errori o richiesta di login, appare un avviso
			GUI.skin.customStyles[33].fontSize = font;
			GUI.skin.button.fontSize = font;
			GUI.Box(boxAllert, erroreM, GUI.skin.customStyles[33]);
			
			if(GUI.Button(buttonCloseAllert, string.Empty, GUI.skin.customStyles[34])) {
				controlloVersione = false;
				sloggato = false;
			}
			if(sloggato && GUI.Button(buttonShopAllert, "Login", pulsanti.button)) {
				sloggato = false;
				controlloVersione = false;
				firstSet = true;
				AccendiSpegniLogin(true);
			}
		}
	}

	// Gestisce i movimenti degli olobuttons
	private void HoloManage() {
		holoMat.mainTextureOffset = new Vector2(1, holoMat.mainTextureOffset.y + Time.deltaTime * 0.4f);
		if(btnPressed != "facebookOlo") {
			holoF.Rotate(Vector3.down * Time.deltaTime * 60);
		}
		if(btnPressed != "shopOlo") {
			holoShop.Rotate(Vector3.up * Time.deltaTime * 60);
		}
		if(btnPressed != "Jukebox") {
			holoGear1.Rotate(Vector3.right * Time.deltaTime * 60);
			holoGear2.Rotate((Vector3.up + Vector3.right ) * Time.deltaTime * 60);
		}

	}
	// Quando un player preme un bottoneinfo per il gioco
	void BottonePremuto() {
		su = true;
		risali = false;
		musica[0].PlayOneShot(clicc[1]);
		// Traccia l'evento
		gaEvent.GA_Career();
	}

	// Attiva o spegne il login
	public void AccendiSpegniLogin(bool stato) {
		asceCam.enabled = !stato;
		logScrpt.enabled = stato;
		if(!stato) { // Se spento, non è su Facebook (perchè ci entra solo se è acceso)
			stoSuFB = false;
		}
	}

	// Gestione delle notifiche
	private void NumNotifiche(bool mostra) {
		if (mostra) {	// Se true
			notificheRed.renderer.enabled = true;
			glassText[7].renderer.enabled = true;
			glassText[6].renderer.enabled = true;
			glassText[7].text = prefScript.numLocNot.ToString();
			glassText[6].text = prefScript.numLocNot.ToString();
			glassText[0].text = prefScript.lastNotificationTitle;
			glassText[1].text = prefScript.lastNotificationTitle;
			noNotifiche = true;
		} else {		// Se false
			notificheRed.renderer.enabled = false;
			glassText[6].renderer.enabled = false;
			glassText[7].renderer.enabled = false;
		}
	}

	// Controlla la modalità RATE US
	public MobileNativeRateUs rateUS;

	public void RateUs() {
		string appID = "YOUR_APPLE_APP_ID";
		string appLink = "https://play.google.com/store/apps/details?id=mobi.telbetor.faccineproc";
		string title = "Rate us";
		string message = "Racing with Faccinep Clones is just pure fun?";
		unixTimeUser = System.Convert.ToDateTime(System.DateTime.Now.ToString()).Subtract(new System.DateTime(1970, 1, 1));
		unixTimeDaServer = System.Convert.ToDateTime(prefScript.GetString("ratedusreminder")).Subtract(new System.DateTime(1970, 1, 1));
		double timeDifference = unixTimeUser.Subtract(unixTimeDaServer).TotalSeconds;

		if(timeDifference > 2 * 24 * 60 * 60) {
			rateUS = new MobileNativeRateUs (title, message);
			rateUS.SetAppleId(appID);
			rateUS.SetAndroidAppUrl(appLink);

			rateUS.addEventListener("complete", OnRatePopUpClose);
			rateUS.Start();
		}	
	}

	public System.TimeSpan unixTimeDaServer;
	public System.TimeSpan unixTimeUser;
	// Funzione che traccia il voto dell'utente
	private void OnRatePopUpClose (CEvent e) {
		e.dispatcher.removeEventListener ("complete", OnRatePopUpClose);
		
		MNDialogResult result = (MNDialogResult) e.data;
		switch(result) {
		case MNDialogResult.RATED:
			gaEvent.GA_Social("RateUs", "success");
			prefScript.SetBool("ratedus", true, false);
			Debug.Log ("Rate Option picked");
			break;
		case MNDialogResult.REMIND:
			prefScript.SetString ("ratedusreminder", System.DateTime.Now.ToString(), false);
			gaEvent.GA_Social("RateUs", "remind");
			Debug.Log ("Remind Option picked");
			break;
		case MNDialogResult.DECLINED:
			prefScript.SetBool("ratedus", true, false);
			gaEvent.GA_Social("RateUs", "declined");
			Debug.Log ("Declined Option picked");
			break;
		}
	}
}
