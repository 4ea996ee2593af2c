/*
 * Draws the race HUD and turns presses on it into shooting and pausing. Start finds gameController
 * and LanguageController on "zGameControl" and sizes every button from the screen width. Update
 * sets ShootControl.inputShoot from a touch or the left mouse button inside the fire button. OnGUI
 * draws the wrong-way banner, the fire and pause buttons, and the pause menu. PauseGame and the
 * WarningWrongWay coroutine switch the state that OnGUI reads.
 */
using UnityEngine;
using System.Collections;

// HUD della gara sulla "GUI Camera": pulsante di fuoco, pausa con musica/suoni, avviso contromano.
public class GUIcamera : MonoBehaviour {

	public GameObject playerCar;
	public CarControl carControlScript;
	public AIkagnDrive aiScript;
	public AudioClip audioGame;
	public Texture fireTexture, pauseTexture;
	public GUIStyle wrongWayStyle;
	public bool musicSet, soundSet;
	public bool neverFire = true;

	private gameController gameControllerScript;
	private LanguageController langScript;
	private ShootControl shootScript;
	private bool pausa, contromano;
	private Rect fireRect, pauseRect, musicRect, soundRect, resumeRect;

	void Start () {
		GameObject zGame = GameObject.Find("zGameControl");
		gameControllerScript = zGame.GetComponent<gameController>();
		langScript = zGame.GetComponent<LanguageController>();
		// One unit is a hundredth of the width, used for heights too, so buttons stay square: at
		// 1000×600, perc is 10 and fireRect is a 160-pixel square at (800, 400).
		float perc = Screen.width / 100f;
		fireRect = new Rect(Screen.width - 20 * perc, Screen.height - 20 * perc, 16 * perc, 16 * perc);
		pauseRect = new Rect(Screen.width - 10 * perc, 2 * perc, 8 * perc, 8 * perc);
		musicRect = new Rect(Screen.width / 2 - 25 * perc, Screen.height / 2 - 10 * perc, 20 * perc, 8 * perc);
		soundRect = new Rect(Screen.width / 2 + 5 * perc, Screen.height / 2 - 10 * perc, 20 * perc, 8 * perc);
		resumeRect = new Rect(Screen.width / 2 - 10 * perc, Screen.height / 2 + 5 * perc, 20 * perc, 8 * perc);
	}

	void Update () {
		if (playerCar == null)
			return;
		if (aiScript == null)
			aiScript = playerCar.GetComponent<AIkagnDrive>();
		if (shootScript == null)
			shootScript = playerCar.GetComponent<ShootControl>();

		//il dito (o il mouse) tenuto sul pulsante di fuoco spara
		bool fuoco = false;
		// Touch and mouse y counts up from the bottom, GUI rects down from the top, so y is
		// flipped before each hit test.
		foreach (Touch t in Input.touches) {
			if (t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled
			    && fireRect.Contains(new Vector2(t.position.x, Screen.height - t.position.y)))
				fuoco = true;
		}
		if (Input.GetMouseButton(0) && fireRect.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y)))
			fuoco = true;
		// Recomputed every frame, so releasing the button, pausing, or a race not yet started
		// clears inputShoot.
		fuoco = fuoco && gameControllerScript.start && !pausa;
		shootScript.inputShoot = fuoco;
		if (fuoco)
			neverFire = false;
	}

	void OnGUI () {
		if (playerCar == null)
			return;
		if (contromano)
			GUI.Label(new Rect(0, Screen.height / 4, Screen.width, Screen.height / 8), langScript.Translate("wrong_way"), wrongWayStyle);
		// The wrong-way banner is drawn before this check, so it can show before the race starts.
		if (!gameControllerScript.start)
			return;
		GUI.DrawTexture(fireRect, fireTexture);
		if (!pausa) {
			if (GUI.Button(pauseRect, pauseTexture))
				PauseGame(true);
			return;
		}
		if (GUI.Button(musicRect, langScript.Translate("music") + (musicSet ? " ON" : " OFF"))) {
			musicSet = !musicSet;
			gameControllerScript.AudioSet(musicSet, soundSet);
		}
		if (GUI.Button(soundRect, langScript.Translate("sound") + (soundSet ? " ON" : " OFF"))) {
			soundSet = !soundSet;
			gameControllerScript.AudioSet(musicSet, soundSet);
		}
		if (GUI.Button(resumeRect, langScript.Translate("resume")))
			PauseGame(false);
	}

	//ferma o fa ripartire il tempo di gioco
	public void PauseGame (bool ferma) {
		pausa = ferma;
		// A timeScale of 0 also halts WaitForSeconds, so a wrong-way warning running at pause
		// stays up until resume.
		Time.timeScale = ferma ? 0 : 1;
		if (shootScript != null)
			shootScript.inputShoot = false;
	}

	//mostra l'avviso di contromano per un momento
	public IEnumerator WarningWrongWay () {
		contromano = true;
		yield return new WaitForSeconds(2);
		contromano = false;
	}
}
