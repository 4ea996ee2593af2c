using UnityEngine;
using System.Collections;

public class SelectGarage : MonoBehaviour {

	#region Variables

		#region Public Variables

        // velocita rotazione auto sul posto
        public int velocityRotate = 20;

        // Fattore rotazione auto sulla sua posizione nel garage
        private const float grad = 36;

        // Controlli val action session ascensore seletto garage
        public bool fineAscensore, agganciare, statoshop;

		// auto attualmetne visualizzata on screen
		public int currentCar;

		//Array di tutti i prezzi delle auto
        public int[] prezziCar;

        // Array di controllo per auto sbloccate e lucchettate
        public int[] carUnlokedList;

        // Proprio oggetto o gruppo "GarageController";
        public Transform rootGarage;

        // Array degli oggetti da ruotare
        public Transform[] rotazioneAuto;

        // oggetto da farei gancio per il ritiro dell'auto
        public Transform[] silos;
        public Transform[] transenna;

        // Materiali con Capmat adatto al liv attuale
        public Material allCar;

        // Capmat aggiornato al liv player
        public Texture LvlMatCap;
        public AudioClip[] rumoriGancio;

		// Ogetto di riferimento generale salvataggi
		public PrefController prefScript;

		// oggetto lingue
		public LanguageController langScript;

		#endregion
		#region Private Variables
        
		private int currentGarage; // index del garage in esame
		private int testLastGarage; // per sapere se il giro garage è finito
		private int maxNumbGarage; // valore totale garage 
		private int posGarage; // prova e indice per non sforare auto sinistra destra 
		private float testScreen; // helper mouse drag
		private float tempRoll; // timer inter

        private GarageGUI guiScript; // riferimento script gui garage
        private GameObject[] wheelsLoad;
        private GameObject[] bulletLoad;
        private Transform gancio; // Gancio per i silos
        private Transform gancioStart, gancioEnd, gancioGrp; // Riferimenti di posizione del gancio
        private Transform cameraAsc;
        private Transform[] carsList; // contiene tutte le auto del gioco da instanziare
		private Transform[] playerList; // Array contenente tutte le facce dei player dal giocatore a Nik etc etc
		private Transform[] modelList; // array contenete tutti i modelli delle auto presenti nel gioco
		private Texture[] logoLoad;
        private Texture[] sfondoStatistiche; // Sfondo statistiche auto
        private AudioSource ding; // riferimento salvataggio AudioSource su gancio

        // array che carica le singole statistiche di ogni auto nel game
        private CarControl[] statsAllAuto; 

        private int[] autoStatV, autoStatA, autoStatG; // stats in % rispetto alle altre auto

        private bool statsOn; // Show stats button p
        private bool firstSet;

        float[] audioRobaVolume;
        AudioSource[] audioRoba;
        AudioSource audioMain;
        float audioMainVolume;
        public bool[] currentAudio;

        // indici delle tre auto visibili che ruotano sul posto
        private int[] carsModelRotate = new int[3];

        // stato di ruote e munizioni di tutte le auto
        private string wheelStr = string.Empty;
        private string bulletStr = string.Empty;

        // posizioni di auto, player e televisione per ogni garage
        private Transform[] carsPos = new Transform[10];
        private Transform[] playerPos = new Transform[10];
        private Transform[] televPos = new Transform[10];

        private float[] statAuto = new float[3];

		#endregion
		#region Utilities
        
		[HideInInspector]
		public Transform esplosion; // Salva riferimento "esplosione" della playerCam del gioco

		#endregion

	#endregion

	// Use this for initialization
	void Awake () {

        // Script che contiene tutti i salvataggi
        prefScript = GameObject.Find("zGameControl").GetComponent<PrefController>();

		// script della lingua attuale
		langScript = GameObject.Find("zGameControl").GetComponent<LanguageController>();

        // salvo riferimento gancio
        gancioGrp = transform.Find("Main Camera/Gancio_Grp");

        // Audioclip gancio
        ding = gancioGrp.GetComponent<AudioSource>();

		// gancio azurro per camera ascensore silos
        gancio = transform.Find("Main Camera/Gancio_Grp/Gancio");
        gancio.animation.Play("GancioAperto");

        // Salvo posizione playable del gancio e della transenna
        gancioStart = transform.Find("Main Camera/Gancio_Start");
        gancioEnd = transform.Find("Main Camera/Gancio_End");

        // Nascondo la prima alla creazione del gioco
        silos[0].renderer.enabled = false;
        transenna[0].renderer.enabled = false;

        // Script ascensore e main camera ascensore pronto per al prelievo auto
        cameraAsc = transform.Find("Camera Ascensore");
        Time.timeScale = 1;

        // Script della gui ausiliaria
        guiScript = GameObject.Find("GUI Camera").GetComponent<GarageGUI>();

        // Imposto a tutte le auto la capmat al suo LVL player
        allCar.SetTexture("_MatCap", LvlMatCap);

		// Berserker // Banana Split // CRITTERS 
        GameObject[] tmpLoadCars = prefScript.loadCars;
        logoLoad = Resources.LoadAll<Texture>("Logo Team Textures/");
        sfondoStatistiche = Resources.LoadAll<Texture>("StatCar Textures/");

        wheelsLoad = prefScript.loadWheels;

        bulletLoad = prefScript.loadBullet;

		// Dimensiono gli array per ognuno di quelli salvati prima
        carsList = new Transform[tmpLoadCars.Length];
		playerList = new Transform[tmpLoadCars.Length];
		modelList = new Transform[tmpLoadCars.Length];
        carUnlokedList = new int[tmpLoadCars.Length];
        prezziCar = new int[tmpLoadCars.Length];
        statsAllAuto = new CarControl[tmpLoadCars.Length];

        // Carico statistiche delle auto [ per confronto successivo percentuale ]
        autoStatG = autoStatV = autoStatA = new int[tmpLoadCars.Length];

        //Init main User prefs
        if (!prefScript.HasKey("user_name") || prefScript.GetString("user_name") == string.Empty) {
            prefScript.Blanker();
            cameraAsc.GetComponent<ascensoreScript>().firstSet = true;
        } else {
            // mi logghi secondo le impostazioni predefinite
            StartCoroutine(
                prefScript.AjaxCall(
                    prefScript.GetString("user_name"),
                    prefScript.GetString("player_email"),
                    prefScript.GetString("player_password"),
                    prefScript.GetString("player_udid"),
                    "inApp",
                    "000"
                )
            );
        }

		// setto le wheels
        wheelStr = prefScript.CarWheelUlocked(carsList.Length);

        // setto e spare munny
		bulletStr = prefScript.CarBulletUnlocked(carsList.Length);

		// Riporto il valore del giro garage a zero
		testLastGarage = currentGarage = 0;

		// imposto il massimo numero di garage possibili
		maxNumbGarage = 10;

        for (int i = 0; i < tmpLoadCars.Length; i++) {
            // istanzio il tutto in scena dal più povero al più ricco
            carsList[i] = (Instantiate(tmpLoadCars[i].transform) as Transform);
            carsList[i].name = tmpLoadCars[i].name;

            // attraverso lo script del CarControl recupero tutte le info [ STATITICHE etc etc ]
            statsAllAuto[i] = carsList[i].GetComponent<CarControl>();
            prezziCar[i] = statsAllAuto[i].prezzo;

            // istanzio direttamente in gioco le ombre low // Faccio qui per risparmiare lavoro dopo
            GameObject tmpShadow = Instantiate(statsAllAuto[i].lowShadow) as GameObject;

            // Script Disabilitati || rigidBody || Colliders box collider etc ||Torna combat in bianco / nero || unità player
            carsList[i].GetComponent<CarControl>().enabled = false;
            carsList[i].rigidbody.isKinematic = true;
            carsList[i].GetComponent<AerodynamicResistance>().enabled = false;
            carsList[i].GetComponent<NetworkView>().enabled = false;
            carsList[i].GetComponent<AIkagnDrive>().enabled = false;
            carsList[i].GetComponent<ShootControl>().enabled = false;
            carsList[i].GetComponent<AudioSource>().enabled = false;
            carsList[i].GetComponent<MeshRenderer>().enabled = false;
            carsList[i].GetComponent<BoxCollider>().enabled = false;
            carsList[i].Find("Weapons").gameObject.SetActive(false);
            carsList[i].Find("GroundEffect").gameObject.SetActive(false);
            carsList[i].Find("Colliders").gameObject.SetActive(false);
            carsList[i].Find("WheelCollider").gameObject.SetActive(false);

			modelList[i] = carsList[i].Find("CarModel");

            // Set the low shadow
            tmpShadow.transform.parent = modelList[i].GetComponent<Transform>();
            modelList[i].localPosition = Vector3.zero;
            modelList[i].localScale = new Vector3(2.5f, 2.5f, 2.5f);
            tmpShadow.transform.localPosition = new Vector3 (0, carsList[i].GetComponent<CarControl>().lowShadow.transform.localPosition.y, 0);

            // setto solo quelle attive
            SettingWheels(i);

            // Jump on Car Model
            Transform tmpWheel = carsList[i].Find("WheelModels");
            if (tmpWheel != null) {

                // Imposto le wheels models come figlio della auto
                tmpWheel.parent = carsList[i].Find("CarModel");
                tmpWheel.GetComponent<Transform>().localPosition = Vector3.zero;
                tmpWheel.GetComponent<Transform>().localScale = Vector3.one;
            }

			// Setto le facce dei player di ogni auto e le ridimensiono
			playerList[i] = carsList[i].Find("Pilots");
			playerList[i].localScale = new Vector3(2.5f, 2.5f, 2.5f);
		
			playerList[i].GetChild(0).transform.localPosition = Vector3.zero;

			// Setto Extra Player per Kagan e Patrick
			if (playerList[i].childCount > 1) {
				playerList[i].GetChild(1).transform.localPosition = Vector3.zero;
				Transform tmpPlayers = playerList[i].GetChild(1).transform;

				// Se esiste deve diventare figlio di modelis per ruotare con essa
				tmpPlayers.parent = modelList[i].GetComponent<Transform>();
				tmpPlayers.localPosition = new Vector3(0, playerList[i].GetComponent<Transform>().localPosition.y, 0);
			}

			// Disabilito la i-esima auto 
			carsList[i].gameObject.SetActive(false);
		}

		// istanzio tutti i gruppi di garage
		for (int i = 0; i < maxNumbGarage; i++) {
			Transform tmpPar = rootGarage.transform.Find("garage_" + i);
			carsPos[i] = tmpPar.Find("CarsPlace");
			playerPos[i] = tmpPar.Find("PlayerPlace");

			// setta la televisione con testo "STastistiche"
			Transform tmpBraccio = tmpPar.FindChild("braccio_e_tv");
			TextMesh tmpStats = tmpBraccio.Find("Statistiche").GetComponent<TextMesh>();
			tmpStats.font = langScript.CurrentFont();
			tmpStats.renderer.material = langScript.CurrentFont().material;
			tmpStats.text = langScript.Translate("statistics");

			televPos[i] = tmpBraccio.FindChild("telev");
		}

        // Setta la prima auto che deve essere visibile at start up
        string currentCarName = prefScript.GetString("car_selected");

        // prendo tutti i nomi e li confronto con currentName
        for (int i = 0; i < tmpLoadCars.Length; i++) {
            if (carsList[i].name == currentCarName) {
                currentCar = i; // Imposto l'index auto e termino il loop
                i = tmpLoadCars.Length; // NON E SICURO QUESTO co,ando 
            }
        }

        // Ricontrollo auto sbloccate o lucchettate
        CarUnloked();

        // Imposto tutte le auto nel garage in attesa, colloacando la visibile davanti
		CarPositioner();

        // Lista di tutti gli audio di gioco
        audioRoba = (AudioSource[])FindObjectsOfType(typeof(AudioSource)); // to disable
        // Alla creazione catturo i valori dell'audio senza effetti
        audioRobaVolume = new float[audioRoba.Length];

        for (int i = 0; i < audioRoba.Length; i++) {
            audioRobaVolume[i] = audioRoba[i].volume;
        }

        // AudioSource della musica del garage
        audioMain = transform.Find("Main Camera").GetComponent<AudioSource>();
        audioMainVolume = audioMain.volume;

        currentAudio = new bool[] {
            prefScript.GetBool("music"), // Play music or not
            prefScript.GetBool("sound")  // Play Sound Fx or not
        };

        // -------------- Set Music n sound effects --------------------- ///
        AudioSet(currentAudio[0], currentAudio[1]);

        // Setto che la prima inizializzazione è terminata
        firstSet = true;

        tmpLoadCars = null;

    } // ------------------------------------------------ < <<<

	private void Start() {
		ControlloSconto();
	}

	/// <summary>
	/// Frame Update.
	/// </summary>
	void Update () {

        // Se non sono nello shop “destra a rotazione sul posto 
        if (!statoshop) {
            RotateCars();
        }

        // Avvio il gancio per ritirare il silos
        if (agganciare) {
            agganciato = false;
            StartCoroutine(GanciaIlGancio());
        }

		// al termine dell'animazione dell'ascensore -  posiziona l'auto e assegna ruota gancio
		if (fineAscensore && agganciato && guiScript.acceso) {
		
			// Before choose the car with right and left controls.
			if (Input.GetKeyUp("right")) {
                ScorriGarage(1);
			}
			if (Input.GetKeyUp("left")) {
                ScorriGarage(-1);
			}

			if (Input.touchCount > 0) {
				if (Input.GetTouch(0).phase == TouchPhase.Began) {
					testScreen = 0f;
				}

				testScreen += Input.GetTouch(0).deltaPosition.x;

				if (Mathf.Abs(testScreen) < 370f) {
					if (Input.GetTouch(0).phase == TouchPhase.Moved) {
						transform.eulerAngles += new Vector3(0, -Input.GetTouch(0).deltaPosition.x * 0.08f, 0);
						tempRoll = 0f;
					}
				}

			} else {
				if (testScreen <= -100f) {
					ScorriGarage(1);
					testScreen = 0;
				} else if (testScreen >= 100f) {
					if (currentGarage == 0 && testLastGarage == 0) {
						currentGarage = maxNumbGarage;
					}
					ScorriGarage(-1);
					testScreen = 0;
				}

				tempRoll += Time.deltaTime * 1;
				transform.eulerAngles = new Vector3(0, Mathf.LerpAngle(transform.eulerAngles.y, currentGarage * grad, tempRoll), 0);
				if (testLastGarage != currentGarage) {
					if (currentGarage == -1) {
						currentGarage = maxNumbGarage - 1;
					}

					if (currentGarage == maxNumbGarage) {
						currentGarage = 0;
					}

					if (currentCar == -1) {
						currentCar = carsList.Length - 1;
					}

					if (currentCar == carsList.Length) {
						currentCar = 0;
					}

					CarPositioner();
				}
			}
		}
	}

    // Scorri garage attraverso e destra o a sinista attraverso la passata gear + indice garage corrente
    private void ScorriGarage(int i) {
        if (!guiScript.poraccio) {
            currentGarage = currentGarage + i;
            currentCar = currentCar + i;
            tempRoll = 0f;

			posGarage += i;
			// ruoto la posizione delle auto
			if(posGarage > 9) {
				posGarage = 0;
			}
			else if(posGarage < 0) {
				posGarage = 9;
			}

			// abilito la possibilità di vedereil patrol
			guiScript.easterExp = true;
        }
    }

    private void RotateCars() {
        // Ruoto tutte le auto sul posto a velocità standard
		for(int i = 0; i < carsModelRotate.Length; i++) {
			modelList[ carsModelRotate[i] ].Rotate( Time.deltaTime * velocityRotate * Vector3.up );
		}
    }

    private void CarPositioner() {

		// Setto le auto al loro posto corrispondendi nel garage
        for (int i = 0; i < carsModelRotate.Length; i++) {

			int tmpCar = currentGarage + i - 1;
			int tmpPos = currentCar + i - 1;

			// Forza la posizione precisa dall'arrey dei garage
			tmpCar = FormatInt(tmpCar, carsPos.Length);
			tmpPos = FormatInt(tmpPos, carsList.Length);

			// reimposto la posizione perfetta 
			carsList[tmpPos].position = carsPos[tmpCar].position;
			playerList[tmpPos].position = playerPos[tmpCar].position;
			playerList[tmpPos].rotation = playerPos[tmpCar].rotation;

            carsList[tmpPos].gameObject.SetActive(true);

            if (statsOn)
                televPos[tmpCar].renderer.material.mainTexture = sfondoStatistiche[tmpPos];
            else
                televPos[tmpCar].renderer.material.mainTexture = logoLoad[tmpPos];

			carsModelRotate[i] = tmpPos;

            if (carUnlokedList[tmpPos] == 1) { 
                // auto senza silos sopra per essere presa
                silos[tmpCar].renderer.enabled = false;
                transenna[tmpCar].renderer.enabled = false;

                // Premetto l'animazione del player saluto al giocatore "LookAtPlayer"
                PlayAnimazione("LookAtPlayer", tmpPos);
            } else { 
                // auto con silos sopra da prede
                silos[tmpCar].renderer.enabled = true;
                transenna[tmpCar].renderer.enabled = true;
            }
        }

        // disabilito le auto invisibili che non sto guardando
        carsList[FormatInt(currentCar - 2, carsList.Length)].gameObject.SetActive(false);
        carsList[FormatInt(currentCar + 2, carsList.Length)].gameObject.SetActive(false);

        testLastGarage = currentGarage;

        // 0 sbloccata // 1 bloccata
        guiScript.locked = carUnlokedList[FormatInt(currentCar, carsList.Length)];
        guiScript.TestLocked();
    }

	/// <summary>
	/// Formats the int data.
	/// </summary>
	/// <returns>The int.</returns>
	/// <param name="tmp">Index number corrente.</param>
	/// <param name="max">auto massimo lenght.</param>
	public int FormatInt() {
		return FormatInt(currentCar, carsList.Length);
	}
	public int FormatInt(int tmp, int max) {
		if (tmp >= max) {
			tmp -= max;
		} if (tmp < 0) {
			tmp = max + tmp;
		}
		return tmp;
	}

	/// <summary>
	/// Gets the name of the current car.
	/// </summary>
	/// <returns>The current car name.</returns>
	public string CurrentCarName() {
		return carsList[FormatInt(currentCar, carsList.Length)].name;
	}

    #region Impostazione Auto Statistiche

    /// <summary>
    /// Setta le Rotelle dal loading nella posizione delle wheelsModels delle Car Control
    /// Viene settato in modo automatico a inizio game, se necessario anche dopo l'aggiornamento delle stesse ma si userà il
    /// destroy prima di settfarle e poi risettarle
    /// </summary>
    public void SettingWheels(int i) {
        CarControl carWheel = statsAllAuto[i];
        int maxWheelCar = carWheel.wheelsModels.Length;
        string tmpInit = string.Empty;

        for (int j = 0; j < wheelsLoad.Length; j++) {
            tmpInit += wheelStr[i * (wheelsLoad.Length + 1) + j];
            if (tmpInit == "2") {
                for (int x = 0; x < maxWheelCar; x++) {
                    if (carWheel.wheelsModels[x] != null) {
                        GameObject tmpWheel = Instantiate(wheelsLoad[j]) as GameObject;
                        tmpWheel.GetComponent<MeshRenderer>().enabled = true;
                        tmpWheel.transform.FindChild("wheel_low").GetComponent<MeshRenderer>().enabled = false;
                        tmpWheel.transform.parent = carWheel.wheelsModels[x];
                        tmpWheel.transform.localPosition = Vector3.zero;
                        tmpWheel.transform.localScale = Vector3.one;
                        tmpWheel.transform.localRotation = Quaternion.identity;
                    }
                }
            }
            tmpInit = string.Empty;
        }   
    }

    public void DeleteOldWheels(int i) {
        CarControl carWheels = statsAllAuto[i];
        int maxWheelCar = carWheels.wheelsModels.Length;

        for (int j = 0; j < maxWheelCar; j++) {
            if (carWheels.wheelsModels[j] != null) { 
                Object.Destroy(carWheels.wheelsModels[j].GetChild(0).gameObject);
            }
        }
    }

    public void ReloadSettingWheels() {
        DeleteOldWheels(FormatInt(currentCar, carsList.Length));
        SettingWheels(FormatInt(currentCar, carsList.Length));
    }

    #endregion

	/// <summary>
	/// Carses currently unloked.
	/// </summary>
	public void CarUnloked() {
		string tmpSblocked = prefScript.GetString("PG_Sbloccati");
		for (int i = 0; i < carsList.Length; i++) {
			carUnlokedList[i] = int.Parse(tmpSblocked[i] + "");
		}
	}

    // Al detail Shop gira la vettura davanti a se 
    public void RoundCar() {
        int currentPos = FormatInt(currentCar, carsList.Length);
        modelList[currentPos].transform.rotation = Quaternion.Slerp(modelList[currentPos].transform.rotation, rotazioneAuto[posGarage].rotation, Time.deltaTime * 5);
        statoshop = true;
    }

    // Equipaggiaggiamento

    public string EquipStatus(bool tipoEquip) {
        string tmpCombined = string.Empty; ;
        int tmpMax, limit;
        if (tipoEquip) {
            tmpMax = bulletLoad.Length;
        } else {
            tmpMax = wheelsLoad.Length;
        }
        limit = (tmpMax + 1) * currentCar;
        for (int j = 0; j < tmpMax; j++) {
            if (tipoEquip) {
                tmpCombined += bulletStr[limit + j];
            } else {
                tmpCombined += wheelStr[limit + j];
            }
        }
        return tmpCombined;
    }

    public CarControl AccendiSpegniRuote(bool stato) {
        CarControl carWheels = statsAllAuto[currentCar];
        int maxWheelCar = carWheels.wheelsModels.Length;
        for (int j = 0; j < maxWheelCar; j++) {
            if (carWheels.wheelsModels[j] != null) {
                carWheels.wheelsModels[j].GetChild(0).gameObject.GetComponent<MeshRenderer>().enabled = stato;
            }
        }
        if (stato) {
            return null;
        } else {
            return carWheels;
        }
    }

    public void NewEquip(bool tipoEquip, string modiEquip) {
        string tmpStrBA = string.Empty; // da caricare il giusto
        GameObject[] currentLoad;
        string currentStr;
        int maxString;
        if (tipoEquip) {
            maxString = bulletStr.Length;
            currentLoad = bulletLoad;
            currentStr = bulletStr;
        } else {
            maxString = wheelStr.Length;
            currentLoad = wheelsLoad;
            currentStr = wheelStr;
        }
        for (int j = 0; j < maxString; j++) {
            if (j == currentCar * (currentLoad.Length + 1)) {
                for (int k = 0; k < currentLoad.Length; k++) {
                    tmpStrBA += modiEquip[k];
                }
                j += currentLoad.Length - 1; 
            } else {
                tmpStrBA += currentStr[j];
            }
        }
        if (tipoEquip) {
            bulletStr = tmpStrBA;
            prefScript.SetString( carsList[currentCar].name + "_Bullets", modiEquip, true);
        } else {
            wheelStr = tmpStrBA;
            prefScript.SetString( carsList[currentCar].name + "_Wheels", modiEquip, true);
        }
        currentLoad = null;
    }

	// Ferma / parte animazione screenshot lato sinitra
	/// <summary>
	/// Plaies the animazione passata corrente quella con index auto.
	/// </summary>
	/// <param name="animazione">Animazione passata.</param>
	/// <param name="tmpCar">Corrente in Gioso.</param>
	public void PlayAnimazione(string animazione, int tmpCar) {
        Animation anim = playerList[tmpCar].GetChild(0).animation;
        anim.Play(animazione);
        anim.PlayQueued("BounceIdle");
    }

    

    // Corutine per movimentazione gancio per il nuovo silos
	bool agganciato = true;
	IEnumerator GanciaIlGancio() {

		agganciare = false;
        Vector3 savePos = silos[currentGarage].transform.localPosition;

        ding.PlayOneShot(rumoriGancio[0]);

		while(true){

            gancioGrp.localPosition = Vector3.Lerp(gancioGrp.localPosition, gancioEnd.localPosition, Time.deltaTime * 10f );

            transenna[currentGarage].transform.localPosition = Vector3.Lerp(transenna[currentGarage].transform.localPosition, new Vector3(transenna[currentGarage].transform.localPosition.x, -12, transenna[currentGarage].transform.localPosition.z), Time.deltaTime * 0.8f);

			if( gancioGrp.localPosition.y < 2.7f) {
				gancio.animation.Play("TakeCharacter");
                gancio.animation["TakeCharacter"].speed = -8;
                gancio.animation["TakeCharacter"].time = gancio.animation["TakeCharacter"].length;
				break;
			}

			yield return new WaitForEndOfFrame( );
		}

		ding.PlayOneShot(rumoriGancio[1]);
		yield return new WaitForSeconds(0.3f);

		while(true) {

            gancioGrp.position = Vector3.Lerp(gancioGrp.position, new Vector3(gancioGrp.position.x, 12, gancioGrp.position.z), Time.deltaTime * 8f);

            silos[currentGarage].transform.localPosition = Vector3.Lerp(silos[currentGarage].transform.localPosition, new Vector3(silos[currentGarage].transform.localPosition.x, 12, silos[currentGarage].transform.localPosition.z), Time.deltaTime * 3.2f);

            transenna[currentGarage].transform.localPosition = Vector3.Lerp(transenna[currentGarage].transform.localPosition, new Vector3(transenna[currentGarage].transform.localPosition.x, -12, transenna[currentGarage].transform.localPosition.z), Time.deltaTime);

            if (gancioGrp.localPosition.y > 9) {

                gancioGrp.localPosition = gancioStart.localPosition;
                gancio.animation.Play( "GancioAperto" );
                break;
			}

			yield return new WaitForEndOfFrame( );
		}

        yield return new WaitForSeconds( 0.3f );
        silos[currentGarage].renderer.enabled = false;
        silos[currentGarage].localPosition = savePos;
		agganciato = true;
	}

    /// <summary>
    /// Player Esplode at right/left button for patrol easter egg
    /// </summary>
    public void EasterExplosion() {
        Transform currentPlayer = playerList[currentCar].transform;
        esplosion.position = currentPlayer.position;
        currentPlayer.position = new Vector3(0, -150, 0);
        esplosion.particleSystem.Play();
    }

    public void CambiaSchermo(bool mostra) {
        if (mostra) {
            televPos[currentGarage].renderer.material.mainTexture = sfondoStatistiche[currentCar];
        } else {
            televPos[currentGarage].renderer.material.mainTexture = logoLoad[currentCar];
        }

        statsOn = mostra;
    }

    public void ControlloSconto() {
        guiScript.scontiC = new bool[prezziCar.Length];
        if (prefScript.chi == 0) {
            if (prefScript.tutti) {
                for (int i = 0; i < statsAllAuto.Length; i++) {
                    prezziCar[i] = Mathf.RoundToInt(prezziCar[i] - (prezziCar[i] * prefScript.quanto * 0.01f));
                    guiScript.scontiC[i] = true;
                }
            } else {
                for (int i = 0; i < prefScript.quali.Length; i++) {
                    prezziCar[prefScript.quali[i]] = Mathf.RoundToInt(prezziCar[prefScript.quali[i]] - (prezziCar[prefScript.quali[i]] * prefScript.quanto * 0.01f));
                    guiScript.scontiC[prefScript.quali[i]] = true;
                }
            }
            guiScript.valScontoC = prefScript.quanto;
        } else {
            for (int i = 0; i < guiScript.scontiC.Length; i++) {
                guiScript.scontiC[i] = false;
            }
        }
    }


    public void AudioSet(bool music, bool sound) {

        if (music != currentAudio[0] || sound != currentAudio[1] || !firstSet) {

            // Sound Effects // 
            if (sound) {
                for (int i = 0; i < audioRoba.Length; i++) {
                    audioRoba[i].volume = audioRobaVolume[i];
                }
            } else {
                foreach (AudioSource tmpRoba in audioRoba) {
                    tmpRoba.volume = 0f;
                }
            }

            // Background musica // == salvo valori audio e lo riseto
            if (music) {
                audioMain.volume = audioMainVolume;
            } else {
                audioMain.volume = 0f;
            }

            // Save new values audio from option menu
            currentAudio[0] = music;
            currentAudio[1] = sound;

            prefScript.SetBool("music", music, false);
            prefScript.SetBool("sound", sound, false);
        }
    }


}
