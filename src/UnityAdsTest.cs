/*
 * Connects Unity Ads callbacks to this component and adds 200 coins each time a video completes
 * unskipped. Awake registers the callbacks and uses the loaded scene name to find the garage or
 * track-selection GUI, recording which one in dove, along with the PrefController that stores the
 * money. VideoOpener shows a video only after the campaigns-available callback has set its flag.
 * It enables the rotella component while the ad opens, and the show, hide and completion callbacks
 * disable it again. Completion without a skip calls VideoPurchaseFree, which saves the new total
 * and copies it into the GUI for that scene.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnityAdsTest : MonoBehaviour
{
	private void Awake()
	{
		UnityAds.setCampaignsAvailableDelegate(new UnityAds.UnityAdsCampaignsAvailable(this.UnityAdsCampaignsAvailable));
		UnityAds.setHideDelegate(new UnityAds.UnityAdsHide(this.UnityAdsHide));
		UnityAds.setShowDelegate(new UnityAds.UnityAdsShow(this.UnityAdsShow));
		UnityAds.setCampaignsFetchFailedDelegate(new UnityAds.UnityAdsCampaignsFetchFailed(this.UnityAdsCampaignsFetchFailed));
		UnityAds.setVideoCompletedDelegate(new UnityAds.UnityAdsVideoCompleted(this.UnityAdsVideoCompleted));
		UnityAds.setVideoStartedDelegate(new UnityAds.UnityAdsVideoStarted(this.UnityAdsVideoStarted));
		if (Application.loadedLevelName == "garege_ascensore")
		{
			this.garageGui = GameObject.Find("GUI Camera").GetComponent<GarageGUI>();
			this.dove = 0;
		}
		else if (Application.loadedLevelName == "chooseTrack")
		{
			this.chooseGui = GameObject.Find("Main Camera").GetComponent<chooseLvl>();
			this.dove = 1;
		}
		// In the network room and loader scenes the PrefController is on GameManager; every other
		// scene has it on zGameControl.
		if (Application.loadedLevelName == "NetworkRoom" || Application.loadedLevelName == "_Loader")
		{
			this.prefScript = GameObject.Find("GameManager").GetComponent<PrefController>();
		}
		else
		{
			this.prefScript = GameObject.Find("zGameControl").GetComponent<PrefController>();
		}
		// In _Loader, rotella is not looked up.
		if (Application.loadedLevelName != "_Loader")
		{
			this.rotella = GameObject.Find("Load").GetComponent<SchermataRotella>();
		}
	}

	/// <summary>
	/// Runs after each scene change so rotella refers to the Load object of the newly loaded scene.
	/// </summary>
	private void OnLevelWasLoaded()
	{
		if (Application.loadedLevelName != "_Loader")
		{
			this.rotella = GameObject.Find("Load").GetComponent<SchermataRotella>();
		}
	}

	public void UnityAdsCampaignsAvailable()
	{
		Debug.Log("ADS: CAMPAIGNS READY!");
		this._campaignsAvailable = true;
	}

	public void UnityAdsCampaignsFetchFailed()
	{
		Debug.Log("ADS: CAMPAIGNS FETCH FAILED!");
	}

	public void UnityAdsShow()
	{
		Debug.Log("ADS: SHOW");
		this.rotella.enabled = false;
	}

	public void UnityAdsHide()
	{
		Debug.Log("ADS: HIDE");
		this.rotella.enabled = false;
	}

	public void UnityAdsVideoCompleted(string rewardItemKey, bool skipped)
	{
		Debug.Log("ADS: VIDEO COMPLETE : " + rewardItemKey + " - " + skipped);
		this.rewa = "IMPACT: VIDEO COMPLETE : " + rewardItemKey + " - " + skipped;
		if (!skipped)
		{
			this.VideoPurchaseFree();
		}
	}

	public void UnityAdsVideoStarted()
	{
		Debug.Log("ADS: VIDEO STARTED!");
	}

	public void VideoOpener()
	{
		// Before the campaigns-available callback has fired, a tap does nothing.
		if (this._campaignsAvailable)
		{
			this.rotella.enabled = true;
			UnityAdsExternal.Log("Open Zone 1 -button clicked");
			UnityAds.show("YOUR_GAME_ID", "YOUR_ZONE_ID");
		}
	}

	public void VideoPurchaseFree()
	{
		this.rotella.enabled = false;
		int currentMoney = this.prefScript.GetInt("my_money");
		int reward = 200;
		// With 1000 saved, this writes 1200, and the same sum goes to the GUI below so the figure
		// on screen matches without a second read.
		this.prefScript.SetInt("my_money", currentMoney + reward, true);
		int guiScene = this.dove;
		// When dove is 0 the garage GUI is updated, when it is 1 the track-selection GUI; any
		// other value updates neither.
		if (guiScene != 0)
		{
			if (guiScene == 1)
			{
				this.chooseGui.myMoney = currentMoney + reward;
				this.chooseGui.moneyStr = this.chooseGui.myMoney.ToString();
			}
		}
		else
		{
			this.garageGui.myMoney = currentMoney + reward;
			this.garageGui.soldi = this.garageGui.myMoney.ToString();
		}
	}

	private bool _campaignsAvailable;

	public GarageGUI garageGui;

	public chooseLvl chooseGui;

	public int dove;

	public PrefController prefScript;

	public SchermataRotella rotella;

	private string rewa = "Open Zone 1";

	private static Dictionary<string, int> eh;
}
