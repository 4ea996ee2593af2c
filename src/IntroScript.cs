/*
 * Plays a timed intro, then hands over to the loading screen. The top half of one logo texture
 * fades in and a sound plays. The bottom half fades in, both hold for 1.5 seconds and fade out. A
 * second logo then fades in over a white backdrop, holds, and fades out with it. Finally a
 * full-screen movie plays and the next scene loads. Update advances the playedLogo, playedText and
 * playedBeldedor flags by changing alpha values, sharing one timer and the once flag; OnGUI only
 * draws with those alphas.
 */
using UnityEngine;
using System.Collections;

public class IntroScript : MonoBehaviour {
	
	public Texture logoTelbeTor;
	public Texture logoBeldedor;
	public AudioClip yeahSound;
	
	private float timer=1.5f;
	private bool playedText;
	private bool playedLogo;
	private bool playedBeldedor;
	private bool once= false;
	private Texture2D whiteText;
	private Rect loSize;
	private Rect lofaSize;
	private float alphaWhite=1;
	private float alphaLogo;
	private float alphaText;
	private float alphaBeldedor;
	private LoadScreen loader;
	
	void Start () { 
		
		
		if (Everyplay.IsSingleCoreDevice()) {
			Debug.Log("Change Quality");
			QualitySettings.currentLevel=QualityLevel.Fastest;
		}
		
		loader=GameObject.Find("Load").GetComponent<LoadScreen>();
		
		useGUILayout  = false;
		whiteText= new Texture2D(1,1);
		whiteText.SetPixel(1,1,Color.white);
		whiteText.Apply();
		// Square centred rects sized from screen height. At 1920x1080 the small one is 324 px wide
		// at x 798, y 378; the large one is 540 px wide.
		loSize= new Rect(Screen.width*0.5f-Screen.height*0.15f, Screen.height*0.5f-Screen.height*0.15f, 
		                 Screen.height*0.3f, Screen.height*0.3f);
		lofaSize= new Rect(Screen.width*0.5f-Screen.height*0.25f, Screen.height*0.5f-Screen.height*0.25f, 
		                   Screen.height*0.5f, Screen.height*0.5f);
		// The fade-in only runs once alphaLogo is above 0, so this coroutine starts the chain by
		// setting it to 0.01 after one second.
		StartCoroutine(LogoFadeInDelay());
	}
	
	void Update () {
		if (!playedBeldedor) {
			// Alpha rises about 1 per second, so from 0.01 it reaches 0.99 in about a second. The
			// next branch then snaps it to 1 and plays the sound once.
			if(!playedLogo && alphaLogo<0.99f && alphaLogo>0){
				alphaLogo+=Time.deltaTime;
			}
			else if(!playedLogo && alphaLogo > 0){
				Camera.main.audio.PlayOneShot(yeahSound);
				alphaLogo=1;
				playedLogo=true;
			}
			if(playedLogo && !playedText && alphaText<0.99f && !once){
				alphaText+=Time.deltaTime*2;
			}
			else if(playedLogo && !playedText){
				once=true;
				timer-=Time.deltaTime;
				if(timer <=0){
					if(alphaLogo>0){
						alphaLogo-=Time.deltaTime*3;
						alphaText-=Time.deltaTime*3;
					}else{
						playedText=true;
						once=false;
						// The timer is reset so the second logo gets its own 1.5 second hold.
						timer=1.5f;
					}
				}
			}
			if(playedText && !playedBeldedor && alphaBeldedor<0.99f && !once){
				// Clears whatever the threefold fade-out left, so neither half of the first logo
				// stays drawn.
				alphaText=0;
				alphaLogo=0;
				alphaBeldedor+=Time.deltaTime*2;
			}
			else if(playedText && !playedBeldedor){
				once=true;
				timer-=Time.deltaTime;
				if(timer <=0){
					if(alphaBeldedor>0){
						alphaBeldedor-=Time.deltaTime*3;
						// The white backdrop fades out together with the second logo.
						alphaWhite-=Time.deltaTime*3;
					}else{
						playedBeldedor=true;
						once=false;
					}
				}
			}
		}
		else if(!once){
			// Set so the movie starts only once; once is not cleared again.
			once= true;
			Handheld.PlayFullScreenMovie ("video.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput);
			StartCoroutine(WaitforEnd());
		}
	}
	
	void OnGUI(){
		GUI.color= new Color(1,1,1,alphaWhite);
		GUI.DrawTextureWithTexCoords(new Rect(0,0,Screen.width, Screen.height), whiteText, new Rect(0,0,1,1));
		GUI.color= new Color(1,1,1,alphaLogo);
		// The top half of the texture (v 0.5 to 1) is the logo; the bottom half, drawn at the same
		// rect, is the text.
		GUI.DrawTextureWithTexCoords( loSize, logoTelbeTor, new Rect(0,0.5f,1,0.5f));
		GUI.color= new Color(1,1,1,alphaText);
		GUI.DrawTextureWithTexCoords( loSize, logoTelbeTor, new Rect(0,0,1,0.5f));
		GUI.color= new Color(1,1,1,alphaBeldedor);
		GUI.DrawTextureWithTexCoords( lofaSize, logoBeldedor, new Rect(0,0,1,1));
	}
	IEnumerator LogoFadeInDelay (){
		yield return new WaitForSeconds(1);
		alphaLogo=0.01f;
	}
	IEnumerator WaitforEnd() {
		yield return new WaitForEndOfFrame();
		// LoadScreen disables itself in Awake, so enabling it here makes it draw and request its
		// banner before LoadLevel runs.
		loader.enabled=true;
		StartCoroutine(loader.LoadLevel("garege_ascensore"));
	}
	
	
}
