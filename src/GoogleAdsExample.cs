/*
 * Wraps the mobile ad plugin for one scene. Awake finds the scene's PrefController, and Start sets
 * up the ad service and subscribes to interstitial events. Other scripts then create, show, hide
 * or destroy a single banner, gated by the "noads" preference, and load or show interstitials,
 * which set a loaded flag and freeze time while open.
 */
using UnityEngine;

[System.Serializable]
public class GAPlatfromBound
{
        public RuntimePlatform platfrom; 
    
        public int profileIndex = 0;
        public int profileIndexTestMode = 0;
}

[System.Serializable]
public class GAProfile
{
    public bool IsOpen = false;
    public string Name = "[Account Name]";
    public string TrackingID = "UA-XXXXXXX-Y";
}

public class GoogleAdsExample : MonoBehaviour {

    
    const string ANDROID_BANNERS_AD_UNIT_ID = "ca-app-pub-XXXXXXXXXXXXXXXX/NNNNNNNNNN";
    const string IOS_BANNERS_AD_UNIT_ID = "ca-app-pub-XXXXXXXXXXXXXXXX/NNNNNNNNNN";
    public bool interloaded = false;
    private PrefController prefScript;

    void Awake() { 
                // The NetworkRoom scene keeps PrefController on GameManager, while other scenes
                // keep it on zGameControl; the banner methods dereference prefScript.
                if(Application.loadedLevelName=="NetworkRoom"){prefScript = GameObject.Find("GameManager").GetComponent<PrefController>();}
                else{prefScript = GameObject.Find("zGameControl").GetComponent<PrefController>();}
    }
    private GoogleMobileAdBanner banner1;
	

    void Start() {

        GoogleMobileAd.Init();

        // List of keywords for ads: https://www.google.com/adsense/targeting/keywords/
        GoogleMobileAd.AddKeyword("game");
        
        GoogleMobileAd.addEventListener("on_interstitial_ad_loaded", OnInterstisialsLoaded);
        GoogleMobileAd.addEventListener("on_interstitial_ad_opened", OnInterstisialsOpen);
        GoogleMobileAd.addEventListener("on_interstitial_ad_closed", OnInterstisialsDone);
        // A failed load goes to the same handler as closing, so it also sets time scale back to 1.
        GoogleMobileAd.addEventListener("on_interstitial_ad_failed_loading", OnInterstisialsDone);


    }

    void OnDestroy() {
        // The ad service outlives the scene: this object's listeners leave with it.
        GoogleMobileAd.removeEventListener("on_interstitial_ad_loaded", OnInterstisialsLoaded);
        GoogleMobileAd.removeEventListener("on_interstitial_ad_opened", OnInterstisialsOpen);
        GoogleMobileAd.removeEventListener("on_interstitial_ad_closed", OnInterstisialsDone);
        GoogleMobileAd.removeEventListener("on_interstitial_ad_failed_loading", OnInterstisialsDone);
    }
	
	public void LoadBanner(bool top=true){

		if(!prefScript.GetBool("noads")){
			
			TextAnchor pos = TextAnchor.LowerCenter; 
			if(top){pos = TextAnchor.UpperCenter;}                       

			GADBannerSize bannerSize = GADBannerSize.BANNER;
			// A 1080-pixel-high screen gets LEADERBOARD, and 640 or below gets BANNER.
			if(Screen.height>640){bannerSize = GADBannerSize.LEADERBOARD; }
 
			       
			// Only one banner is kept, so later calls keep the first position and size.
			if(banner1==null){banner1 = GoogleMobileAd.CreateAdBanner(pos, bannerSize);}
			
		}
		
	}
	public void DestroyBanner(){

		if(banner1!=null){
			GoogleMobileAd.DestroyBanner(banner1.id);	
			// Clearing the reference lets LoadBanner create a fresh banner.
			banner1 = null;
		}
	}
	public void ShowBanner(bool on=true){

		// This does nothing before LoadBanner or after DestroyBanner.
		if(!prefScript.GetBool("noads") && banner1!=null){
			
			if(on){           
				banner1.Show();
			}else{
				banner1.Hide();
			}
			
		}
		
		
	}
	public void ShowInterstitial(){
		GoogleMobileAd.ShowInterstitialAd();
	}

	public void LoadInterstitial(){
		// Request an interstitial ad when we are ready to show it. In many games ads are preceded by
        // a natural transition, like a level ending, to avoid disrupting gameplay.
		GoogleMobileAd.LoadInterstitialAd();
	}
    void OnInterstisialsLoaded()
    {
    
        Debug.Log("interstitial loaded");
        interloaded = true;

    }

    void OnInterstisialsOpen()
    {
        // OnInterstisialsDone restores a time scale of 1, not any earlier value.
        Time.timeScale =0;
    }

    void OnInterstisialsDone()
    {
        Time.timeScale = 1;
    }

}
