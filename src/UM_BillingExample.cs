/*
 * Drives an in-app store screen that loads product data, draws purchasable cards in a horizontal
 * scroll view and applies completed purchases to saved preferences and the current scene's UI.
 * Awake subscribes to the purchase manager's events, uses the scene name to pick which scene
 * controller to update later, and computes every layout size from screen height. Start initialises
 * the manager and disables the component, so OnGUI and Update do nothing until another script
 * enables it. A successful connection fills inappProds. A buy button calls Purchase, and
 * OnPurchaseFinished credits money for consumables or sets a feature flag otherwise.
 */
using UnityEngine;
using System.Collections.Generic;


public class UM_BillingExample : BaseIOSFeaturePreview {

	public const string CONSUMABLE_PRODUCT_ID 		= "ConsumableExample";
	public const string NON_CONSUMABLE_PRODUCT_ID 	= "NonConsumableExample";

	/// <summary>
	/// Filled by InAppProductsReadyCallBack, which appends entries and never clears the list here.
	/// </summary>
	public List<InAppProds> inappProds;
	private ComboBox box;
	
	private GUIContent[] comboBoxList;
	private GUIStyle listStyle;
	private int selectedItemIndex = 0;

    private PrefController prefScript;
    private string testString;

    public GUISkin IAPSkin;
    public Texture[] caselle;
    public Texture background;
    public int times;

    private Vector2 scrollPosition = Vector2.zero;
	private Rect fullWindow;
	private Rect underWindow;

	private string [] 	consNames;
	private string [] 	consValues;
	private string [] 	consPrices;
	private string [] 	nonConsNames;
	private string [] 	nonConsPrices;

    private GarageGUI	garageGui;
	private chooseLvl   chooseGui;
	private NetworkManager networkM;

	/// <summary>
	/// Selects the scene controller to update: 0 is garege_ascensore, 1 is chooseTrack, 2 is
	/// NetworkRoom. In any other scene it keeps its default of 0.
	/// </summary>
	private int			dove;
	/// <summary>
	/// Layout values are fractions of screen height. For a height of 1000: spacer 10, sizer 600,
	/// increm 610, vertPadding 200, titleHeight 70, valueHeight 330, priceHeight 480.
	/// </summary>
	private float 		spacer;
	private float 		sizer;
	private float 		increm;
	private float 		vertPadding;
	private float 		titleHeight;
	private float		priceHeight;
	private float		valueHeight;

	private bool 		noConnect = false;
	/// <summary>
	/// Despite its name, this becomes true once products have loaded. OnGUI shows the internet
	/// message until it is true and noConnect is false.
	/// </summary>
	private bool		notLoadedYet = false;

	private bool 		disabledOnce;
	private bool		enabledOnce;

	private GA_TelbeTor_Events gaEvent;
	private UnityAdsTest applifier;
	private SchermataRotella rotella;
	/// <summary>
	/// 1-based position of the last card whose info button was pressed, or 0 initially. It forms
	/// the translation key "iap_" plus this number.
	/// </summary>
	private int infoTextbtn;

	private bool 		cazz;
	private LanguageController langScript;

	[HideInInspector]
	public GameObject callBackObj;
	[HideInInspector]
	public bool ready;
	[HideInInspector]
	public UM_PurchaseResult result;

	void Awake () {

		UM_InAppPurchaseManager.instance.addEventListener("on_purchase_flow_finished", OnPurchaseFinished);
		UM_InAppPurchaseManager.instance.addEventListener("on_billing_connect_finished", OnConnectFinished);
		cazz = true;
		enabled = true;

		applifier = GameObject.Find("UnityAds").GetComponent<UnityAdsTest>();

		switch (Application.loadedLevelName) {
		case "garege_ascensore":
			garageGui = GameObject.Find ("GUI Camera").GetComponent<GarageGUI>();
			dove = 0;
			break;
		case "chooseTrack":
			chooseGui = GameObject.Find ("Main Camera").GetComponent<chooseLvl>();
			dove = 1;
			break;
		case "NetworkRoom":
			networkM = GameObject.Find ("GameManager").GetComponent<NetworkManager>();
			dove = 2;
			break;
		}
		spacer = Screen.height * 0.01f;
		sizer = Screen.height * 0.6f;
		increm = spacer + sizer;
		vertPadding = (Screen.height - sizer) * 0.5f;
		titleHeight = spacer * 7f;
		valueHeight = spacer * 33f;
		priceHeight = spacer * 48f;
		// Font sizes follow spacer, so a height of 1000 gives 20, 40, 30, 40 and 25 for styles 0,
		// 1, 2, 5 and 7.
		IAPSkin.customStyles[0].fontSize = Mathf.CeilToInt(spacer*2f);
		IAPSkin.customStyles[1].fontSize = Mathf.CeilToInt(spacer*4f);
		IAPSkin.customStyles[2].fontSize = Mathf.CeilToInt(spacer*3f);
		IAPSkin.customStyles[5].fontSize = Mathf.CeilToInt(spacer*4f);
		IAPSkin.customStyles[7].fontSize = Mathf.CeilToInt(spacer*2.5f);

		// PrefController, analytics and language components live on GameManager in these two
		// scenes and on zGameControl elsewhere.
		if (Application.loadedLevelName == "NetworkRoom" || Application.loadedLevelName == "_Loader") {
			prefScript =  GameObject.Find ("GameManager").GetComponent<PrefController>();
			gaEvent = GameObject.Find ("GameManager").GetComponent<GA_TelbeTor_Events>();
			langScript = GameObject.Find("GameManager").GetComponent<LanguageController>(); 
		} else {
			prefScript =  GameObject.Find ("zGameControl").GetComponent<PrefController>();
			gaEvent = GameObject.Find ("zGameControl").GetComponent<GA_TelbeTor_Events>();
			langScript = GameObject.Find("zGameControl").GetComponent<LanguageController>(); 
		}

		if (Application.loadedLevelName != "_Loader") {
			rotella = GameObject.Find("Load").GetComponent<SchermataRotella>();
		}
		IAPSkin.font = langScript.CurrentFont();
		fullWindow = new Rect (0, 0, Screen.width, Screen.height);
		// Provisional scroll content width for ten cards, replaced once the real product count is
		// known.
		underWindow = new Rect(0, 0, increm*10f, Screen.height * 0.95f);
	}
		


	void Start () {
		Debug.Log("inapp: initing");
		UM_InAppPurchaseManager.instance.Init();
		// Disabling stops OnGUI and Update from running until something re-enables this component.
		enabled = false;
	}


	public List<UM_InAppProduct> ProductResult() {
		return UltimateMobileSettings.Instance.InAppProducts;
	}

	public void BuyProduct(string prodID) {
		UM_InAppPurchaseManager.instance.Purchase(prodID);
	}
		
	public void IosRestorePurchases() {
		IOSInAppPurchaseManager.instance.restorePurchases();
	}

	private void OnPurchaseFinished(CEvent e) {
		
		result = e.data as UM_PurchaseResult;

		if(result.isSuccess) {
			UM_InAppProduct product = result.product;
            times++;
            gaEvent.GA_IAP_Purchase("SUCCESS");
            InAppProds temp = new InAppProds();
			temp.id = product.id;
			temp.title = product.AndroidTemplate.title;
			temp.description = product.AndroidTemplate.description;
			temp.price = product.AndroidTemplate.price;
			// The fourth dot-separated segment of the SKU holds either a coin amount or a feature
			// key. A SKU with fewer than four segments makes x[3] throw.
			string[] x = product.AndroidTemplate.SKU.Split('.');
			temp.value = x[3];
			temp.consumable = product.IsConsumable;
			if (temp.consumable) {
				int currentMoney = prefScript.GetInt("my_money");
				// For consumables the segment must be an integer. For example, "500" adds 500 to
				// the stored my_money.
				int y = int.Parse(temp.value);
				Debug.Log ("Echo: " + y);
				prefScript.SetInt("my_money", currentMoney + y,true);
				// The saved total is mirrored into the active scene's controller so its displayed
				// money updates immediately.
				switch (dove) {
				case 0:
					garageGui.myMoney = currentMoney + y;
					garageGui.soldi = garageGui.myMoney.ToString();
					break;
				case 1:
					chooseGui.myMoney = currentMoney + y;
					chooseGui.moneyStr = chooseGui.myMoney.ToString();
					break;
				case 2:
					networkM.myMoney = currentMoney + y;
					networkM.moneyStr = networkM.myMoney.ToString();
					break;
				}
			}
			else if (temp.value == "multiplayer") {
				prefScript.SetBool("multiplayer", true, true);
			}
			else if (temp.value == "doublewinnings") {
				prefScript.SetBool("doublewinnings", true, true);
			}
			else if (temp.value == "noads") {
				prefScript.SetBool("noads", true, true);
			}

		}
	}

	private void OnConnectFinished(CEvent e) {
		UM_BillingConnectionResult result = e.data as UM_BillingConnectionResult;
		InAppProductsReadyCallBack(result.isSuccess);
	}


	public void InAppProductsReadyCallBack(bool success) {
		if(success) {
			
			List<UM_InAppProduct> product = new List<UM_InAppProduct>();
			product = ProductResult();
			foreach (UM_InAppProduct x in product) {
				InAppProds inapp = new InAppProds();
				inapp.id = x.id;
				inapp.title = x.AndroidTemplate.title;
				inapp.description = x.AndroidTemplate.description;
				inapp.price = x.AndroidTemplate.price;
				// Uses the same SKU parsing as OnPurchaseFinished, so value is index 3 of the
				// dot-split SKU.
				string[] y = x.AndroidTemplate.SKU.Split('.');
				inapp.value = y[3];
				inapp.consumable = x.IsConsumable;
				inappProds.Add(inapp);
			}
			// Content width reserves one card more than the product count. With 4 products and
			// increm 610, the width is 3050.
			underWindow = new Rect(0, 0, increm*(product.Count+1), Screen.height * 0.95f);
			notLoadedYet = true;
			noConnect = false;
		} else {
			noConnect = true;
		}
		Debug.Log("inapp: "+success);
	}

	void OnGUI() {

		GUI.skin = IAPSkin;

		GUI.DrawTexture(new Rect(0, (Screen.height - Screen.width) * 0.5f, Screen.width, Screen.width), background);


		if (noConnect || !notLoadedYet) {
			GUI.Label (new Rect (0f, 0f, Screen.width, Screen.height), langScript.Translate("iap_need_internet"), IAPSkin.customStyles[5]);
		} else {
			scrollPosition = GUI.BeginScrollView(fullWindow, scrollPosition, underWindow);

			float offset = 0.0f;
			int counterBoat = 0;
			int counter = 0; 

			foreach (InAppProds x in inappProds) {

				counter ++;
				
				// counterBoat counts non-consumables seen so far and picks the card texture.
				// Consumables before any non-consumable use caselle[0], and the first
				// non-consumable uses caselle[1], so caselle needs one more entry than the number
				// of non-consumables.
				if (!x.consumable) {
					counterBoat ++;
				}

				GUI.DrawTexture(new Rect(spacer + offset, vertPadding, sizer, sizer), caselle[0 + counterBoat]);

				GUI.Label(new Rect(spacer + offset, vertPadding + titleHeight, sizer, sizer), x.title, IAPSkin.customStyles[0]);
				
				// Only consumables show their value, which is the coin amount.
				if (x.consumable) {
					GUI.Label(new Rect(spacer + offset, vertPadding + valueHeight, sizer, sizer), x.value, IAPSkin.customStyles[1]);
				}
				
				// The buy button enables the component from the Load object and plays the sound
				// before starting the purchase.
				if (GUI.Button(new Rect(spacer + offset + sizer * 0.2f, vertPadding + priceHeight, sizer * 0.6f, sizer * 0.15f), x.price, IAPSkin.customStyles[2])) {
					rotella.enabled = true;
					audio.Play();
					BuyProduct(x.id);
				}

				// Records this card's 1-based position so the label below the scroll view shows
				// its info text.
				if (GUI.Button(new Rect(spacer + offset + sizer*0.15f, vertPadding + sizer*0.02f, sizer*0.1f, sizer*0.1f), string.Empty, IAPSkin.customStyles[6])) {
					infoTextbtn = counter;
				}
				
				// Each card advances by increm, which is one card width plus one spacer.
				offset += increm;
			}

			GUI.EndScrollView();

			GUI.Label(new Rect(Screen.width * 0.1f, Screen.height * 0.82f, Screen.width * 0.8f, Screen.height * 0.2f), langScript.Translate("iap_"+infoTextbtn), IAPSkin.customStyles[7]);

		} // chiusura else
		
		// The close button sits at the top right. It disables this screen and sets the acceso flag
		// of the controller chosen by dove: true for cases 0 and 1, false for case 2.
		if (GUI.Button(new Rect(Screen.width - spacer*12f, spacer*2f, spacer*10, spacer*10), string.Empty, IAPSkin.customStyles[4])) {
			audio.Play();
			enabled = false;
			switch (dove) {
			case 0:
				garageGui.acceso = true;
				break;
			case 1:
				chooseGui.acceso = true;
				break;
			case 2:
				networkM.acceso = false;
				break;
			}
		}

	}

	void Update () {
		// While enabled, a moving first touch scrolls the view. Subtracting deltaPosition.x makes
		// a leftward drag reveal cards further right.
		if (Input.touchCount>0) {
			Touch mytouch = Input.touches[0];
			if (mytouch.phase == TouchPhase.Moved) {
				scrollPosition.x -=  mytouch.deltaPosition.x;
			}
		}
	}

	
    [System.Serializable]
    public class InAppProds {
		public string 			   id;
		public string			   title;
        public string			   description;
        public string               price;
        public string               value;
        public bool                 consumable;
	}
}
