/*
 * Shows a loading overlay and drives scene changes. Awake finds the controllers, counts loads to
 * preload an interstitial, lays out the screen and picks a random background. It then disables
 * itself, so nothing draws until another script enables it. OnEnable and Start then request a
 * banner, set the font and pick a tip. LoadLevel may show the interstitial, flushes prefs, loads
 * the scene asynchronously and removes the banner after five seconds.
 */
using UnityEngine;
using System.Collections;

public class LoadScreen : MonoBehaviour {
		
	public Texture[] loadTexture;
	public GUIStyle customStyle;

	private int			font;
	private string		loadText;
	private float 		diffTop;
	private int 		randImg;
	private Rect 		backgroundSize;
	private Rect		labelSize1;
	private Rect		labelSize2;
	private PrefController      prefScript;
	private Color 		textColor;
	private GoogleAdsExample    ads;
	private bool 		okbill=false;
	private LanguageController	langScript;

	void Awake () {
		// In "_Loader" neither branch runs, so both controller references stay null.
		if(Application.loadedLevelName!="NetworkRoom" && Application.loadedLevelName!="_Loader"){
			prefScript=GameObject.Find("zGameControl").GetComponent<PrefController>();
			langScript=GameObject.Find("zGameControl").GetComponent<LanguageController>();
		}
		else if(Application.loadedLevelName=="NetworkRoom"){
			prefScript=GameObject.Find("GameManager").GetComponent<PrefController>();
			langScript=GameObject.Find("GameManager").GetComponent<LanguageController>();
		}
		ads = GetComponent<GoogleAdsExample>();
		if(Application.loadedLevelName != "NetworkRoom" && Application.loadedLevelName != "_Loader" && 
		   Application.loadedLevelName != "garege_ascensore" && Application.loadedLevelName != "Start" && 
		   Application.loadedLevelName != "settings" && Application.loadedLevelName != "chooseTrack"){
			// adsTimer is static and shared across scenes. An interstitial is preloaded only when
			// two or more counted loads have passed since LoadLevel last reset it to 0.
			if(SelezioneScript.adsTimer>=2 && !prefScript.GetBool("noads")){
				ads.LoadInterstitial();
			}
			SelezioneScript.adsTimer++;
		}
		float onePercW		= Screen.width*0.01f;
		float onePercH 		= Screen.height*0.01f;
		// Font size is 2% of screen width, e.g. 1920 gives 38.4, rounded to 38.
		font				= Mathf.RoundToInt(2*onePercW);
		float offset		= 2;
		// The shadow is shifted 2 px, or 0.15% of width on screens 1024 or wider (2.88 px at
		// 1920).
		if(Screen.width>=1024){
			offset			= onePercW*0.15f;
		}
		labelSize1			= new Rect(onePercW*5+offset, onePercH*95-font+offset, onePercW*90, font);
		labelSize2			= new Rect(onePercW*5, onePercH*95-font, onePercW*90, font);
		// The background is a width-sized square shifted up by half the excess. At 1920x1080,
		// diffTop is 420, so it spans -420 to 1500 and is centred vertically.
		diffTop 			= (Screen.width-Screen.height)/2;
		backgroundSize 		= new Rect(0,-diffTop,Screen.width, Screen.width);
		textColor 			= Color.white;
		randImg 			= Random.Range(0,loadTexture.Length);
		if(randImg==1){
			textColor=Color.red;
		}
		// Start also waits for the first enable, so the tip is chosen only when the screen is
		// shown.
		this.enabled		= false;
	}
	
	void OnEnable () {
		StartCoroutine(TestInMobi());
		customStyle.font=langScript.CurrentFont();
	}
	
	IEnumerator TestInMobi () {
		ads.LoadBanner(true);
		yield return new WaitForEndOfFrame();
	}
	
	void Start () {
		// Random.Range with ints excludes the upper bound, so keys run from t0 to t14.
		loadText = langScript.Translate("t"+Random.Range(0,15));
	}
	
	void OnGUI () {
		// GUIStyle is a reference type, so the font size and colours set below change customStyle
		// itself.
		GUI.skin.label=customStyle;
		GUI.skin.label.fontSize		= font;
		GUI.DrawTexture(backgroundSize,loadTexture[randImg]);
		
		GUI.skin.label.normal.textColor=Color.black;
		GUI.Label(labelSize1,loadText);
		GUI.skin.label.normal.textColor=textColor;
		GUI.Label(labelSize2,loadText);

	}
	
	public IEnumerator LoadLevel (string levelName, bool active=true) {
		if(ads.interloaded && !prefScript.GetBool("noads")){
			ads.ShowInterstitial();
			SelezioneScript.adsTimer=0;
		}
		Time.timeScale=1;
		prefScript.IlFlush();
		yield return new WaitForSeconds(0.1f);
		
		
		AsyncOperation async = Application.LoadLevelAsync(levelName);
		if(Application.HasProLicense()){
			// Holds the loaded scene back from activating until allowSceneActivation is set below.
			async.allowSceneActivation = false;
		}
		
		yield return new WaitForSeconds(5);
		ads.DestroyBanner();
		// With active false the loaded scene is still held back.
		async.allowSceneActivation=active;
		yield return async;
	}
}
