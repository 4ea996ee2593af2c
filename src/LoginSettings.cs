/*
 * Shows the same login form as a panel reached from the settings menu, taking its background and
 * translated texts from the settingsMenu component on the same GameObject. Start prefills name,
 * email and password from setMenu.prefScript. Each exit uses the same hand-off: setMenu.enabled
 * becomes true and this component disables itself, which stops its OnGUI. ConnectionCheck requests
 * a connection-check page with a five-second limit. On success it hands the email to setMenu and
 * starts AjaxCall; on failure it raises the alert box that OnGUI draws until it is closed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;


// Tre possibili finestre di login: 
// inserimento 'username', 'email' o 'skip'. 
// Le prefeisco questa alle opzioni poicheé è più comodo impostare queste cose alla partenza,
// dato che perdere tempo a cambiare username o caricare altre cose mi sembra tempo perso.

public class LoginSettings : MonoBehaviour {
	
	private settingsMenu setMenu;
	private float percWidth, percHeight;
	private string myname, myudid, myemail, mypass;
	private Rect nomeRect, nomeRectText, emailRect, passRect, emailRectText, passRectText, 
				 skipRect, confermaRect, avantiRect, fbRect, resetRect, triangoloRect, accediConRect, oppureRect, 
				 marchioRect, groupLogin, boxAllert, buttonCloseAllert;
	public bool inserito;
	private int fontBox;
	public Texture marchio, triangolo;
	public GUISkin pulsanti;
	private string messaggioMulti;
	/// <summary>
	/// connesso defaults to false, but the alert also needs connectionCtrl, which only a failed
	/// ConnectionCheck sets.
	/// </summary>
	private bool connesso, connectionCtrl;
	private int fontPrima;


	private void Awake ()
		{
			setMenu 		    = GetComponent<settingsMenu>();
			myudid			    = SystemInfo.deviceUniqueIdentifier;
			myemail			    = string.Empty;
			mypass			    = string.Empty;
			percWidth 		    = Screen.width*0.01f;
			percHeight		    = Screen.height * 0.01f;

			// Same percent-of-width layout as the start-up login. There is no background rect here
			// because OnGUI draws setMenu's.
			marchioRect  	    = new Rect (0, Screen.height/2 - 22.5f*percWidth, 45*percWidth, 45*percWidth);
			groupLogin		    = new Rect (marchioRect.x+marchioRect.width,Screen.height/2 - 17.5f*percWidth, 55*percWidth, 35*percWidth);
            				    
			fontPrima		    = Mathf.FloorToInt (Screen.width*0.01875f);
            				    
			accediConRect	    = new Rect (0,0,groupLogin.width,3*percWidth);
			fbRect 			    = new Rect (groupLogin.width/2 - 9.5f*percWidth, accediConRect.y+accediConRect.height, 20*percWidth, 5*percWidth);
			oppureRect		    = new Rect (0,fbRect.y+fbRect.height,groupLogin.width,3*percWidth);
			emailRect		    = new Rect (groupLogin.width/2 - 14*percWidth, oppureRect.y+oppureRect.height, 28*percWidth, 7*percWidth);
			emailRectText 	    = new Rect (emailRect.x + emailRect.width-18*percWidth, oppureRect.y+oppureRect.height, 18*percWidth, 7*percWidth);
			passRect 		    = new Rect (groupLogin.width/2 - 14*percWidth, emailRect.y+emailRect.height,28*percWidth, 7*percWidth);
			passRectText 	    = new Rect (passRect.x + passRect.width-18*percWidth, emailRect.y+emailRect.height, 18*percWidth, 7*percWidth);
			avantiRect 		    = new Rect (groupLogin.width/2 - 10*percWidth, passRect.y+passRect.height, 20*percWidth, 5*percWidth);
			resetRect 		    = new Rect (groupLogin.width/2 - 14*percWidth, avantiRect.y+avantiRect.height, 28*percWidth, 3*percWidth);
			skipRect 		    = new Rect (groupLogin.width - 11*percWidth, resetRect.y, 9*percWidth, 3*percWidth);
			triangoloRect	    = new Rect (skipRect.width+skipRect.x, skipRect.y+skipRect.height-2.5f*percWidth, 2*percWidth, 2*percWidth);
			nomeRect 		    = new Rect (groupLogin.width/2 - 14*percWidth, groupLogin.height/2-3.5f*percWidth, 28*percWidth, 7*percWidth);
			nomeRectText 	    = new Rect (nomeRect.x + nomeRect.width-18*percWidth, groupLogin.height/2-3.5f*percWidth, 18*percWidth, 7*percWidth);
			confermaRect 	    = new Rect (groupLogin.width/2 - 10*percWidth, nomeRect.y + nomeRect.height, 20*percWidth, 5*percWidth);
			pulsanti.customStyles[30].normal.textColor = Color.black;

			fontBox 			= Mathf.FloorToInt (Screen.width*0.01875f);
			boxAllert 			= new Rect (50*percWidth -22.5f*percWidth, 50*percHeight -12.5f*percWidth, 45*percWidth, 25*percWidth);
			float pad 			= percWidth*1.5f;
			buttonCloseAllert	= new Rect (boxAllert.x+boxAllert.width-percWidth*5.4f-pad, boxAllert.y+pad, percWidth*5.4f, percWidth*5.4f);
		}
	
	private void Start()
		{
			// Prefills the form once, when the component first starts, so the email and password
			// fields show the saved account.
			myname 		= setMenu.prefScript.GetString ("user_name");
			myudid 		= SystemInfo.deviceUniqueIdentifier;
			myemail 	= setMenu.prefScript.GetString ("player_email");
			mypass 		= setMenu.prefScript.GetString ("player_password");
		}
	
	private void OnGUI()
		{
			GUI.skin = pulsanti;
			GUI.DrawTexture (setMenu.sfondoRect,setMenu.sfondo);
			GUI.DrawTexture (marchioRect,marchio);
			switch (inserito){
				
				case false :
					GUI.BeginGroup (groupLogin);
					GUI.skin.customStyles[30].fontSize = fontPrima;
					GUI.skin.customStyles[46].fontSize = fontPrima;
					GUI.skin.customStyles[23].fontSize = fontPrima;
					// campo email
					GUI.Label (emailRect, "", pulsanti.customStyles[42]);
					GUI.Label (passRect, "", pulsanti.customStyles[43]);
						// The email is lowercased and capped at 25 characters, so a saved
						// mixed-case email appears lowercase.
						myemail = GUI.TextField (emailRectText, myemail.ToLower (), 25, pulsanti.customStyles[46]).Replace ("\n", "");
					mypass = GUI.TextField (passRectText, mypass, 25, pulsanti.customStyles[46]).Replace ("\n", "");
					// testi di login
					GUI.Label (accediConRect, setMenu.translateTextLogin[4], pulsanti.customStyles [30]);
					GUI.Label (oppureRect, setMenu.translateTextLogin[5], pulsanti.customStyles [30]);
					// Here the fb button only switches to the username panel; no login call is
					// made.
					if (GUI.Button (fbRect, "", pulsanti.customStyles[41]))
						{
							Debug.Log ("Login via FB");
							inserito = true;
						}
						// bottone avanti
					if (GUI.Button (avantiRect, setMenu.translateTextLogin[3],pulsanti.customStyles[23]) && myemail!=string.Empty && myemail.Length>=4)
						{
							inserito = true;
							StartCoroutine (ConnectionCheck ());
						}
						// bottone reset password
					if (GUI.Button(resetRect, setMenu.translateTextLogin[7], pulsanti.customStyles[30]))
						{
							Debug.Log("Va che'l se ga smentegà 'a password ");
						}
					// pulsante skip
					GUI.skin.customStyles[30].alignment = TextAnchor.UpperRight;
					// Skip returns to settings and clears inserito, so the next opening starts on
					// the email panel.
					if (GUI.Button (skipRect, setMenu.translateTextLogin[6],pulsanti.customStyles[30]))
						{
							setMenu.enabled = true;
							enabled 		= false;
							inserito 		= false;
						}
					GUI.skin.customStyles[30].alignment = TextAnchor.UpperCenter;
					GUI.DrawTexture (triangoloRect, triangolo);
					GUI.EndGroup ();
				break;
					
				case true :
					GUI.BeginGroup (groupLogin);
					GUI.skin.customStyles[23].fontSize = fontPrima;
					GUI.skin.customStyles[46].fontSize = fontPrima;
					GUI.Label (nomeRect, "", pulsanti.customStyles[44]);
					myname = GUI.TextField (nomeRectText, myname, 25, pulsanti.customStyles[46]).Replace ("\n", "");
					// bottone conferma, manda al server 
					if (GUI.Button (confermaRect, setMenu.translateTextLogin[2],pulsanti.customStyles[23]))
						{
							Debug.Log ("cambiando username");
							// The username request is started on this component, which is disabled
							// right after. Disabling a MonoBehaviour does not stop its running
							// coroutines, so the request continues.
							StartCoroutine (setMenu.prefScript.AjaxChangeUsername (myname));
							setMenu.enabled = true;
							enabled = false;
						}
					GUI.EndGroup ();
				break;
				}

				// Closing the alert re-enables settings and resets both flags and the panel, so
				// the next opening starts on the email form with no alert.
				if (connectionCtrl && !connesso) 
					{
						GUI.skin.customStyles[33].fontSize=fontBox;
						GUI.Box (boxAllert, messaggioMulti, GUI.skin.customStyles[33]);
						
						//X rossa pr chiudere il box
						if (GUI.Button (buttonCloseAllert, "", GUI.skin.customStyles [34])) 
							{
								connectionCtrl=false;
								connesso=true;
								setMenu.enabled = true;
								inserito=false;
								enabled = false;
						}
				}

				
		}


	
	IEnumerator ConnectionCheck() 
		{
			// controllo la connessione
			float timeout = 5.0f; // imposto il timeout a 5 secondi
			float startTime = Time.timeSinceLevelLoad;
			WWW check = new WWW("http://connection-check.example/checkconnection.html");
			float timer=startTime;
			// Same five-second probe as the start-up login: frame deltas are added up until the
			// limit passes.
			while (!check.isDone) {
				timer = timer + Time.deltaTime;
				if (timer - startTime > timeout)
					{
						connesso=false;
						connectionCtrl=true;
						ConnectionError(true);// connessione assente 5 secondi, passo errore a disconnected
						yield break;
					}
				yield return new WaitForEndOfFrame();
			}
			if (!string.IsNullOrEmpty(check.error )) 
				{
					connesso=false;
					connectionCtrl=true;
					ConnectionError(true);// connessione assente, passo errore a disconnected
					yield break;
				}else 
					{
						connesso=true;
					}
						// On success the email is copied to setMenu and AjaxCall starts without
						// being awaited, with myname as its first argument. This component then
						// disables itself while the call keeps running.
						setMenu.enabled = true;
						setMenu.myemail 	= myemail;
						StartCoroutine (setMenu.prefScript.AjaxCall (myname, myemail, mypass, myudid, "inApp", "000"));
						enabled = false;
	}
	/// <summary>
	/// Picks the alert text from setMenu.translateTextLogin: index 9 for no internet and 10
	/// otherwise. The array must hold at least 11 entries.
	/// </summary>
	public string ConnectionError(bool noInternet)
		{
			if(noInternet==true)
				{
					messaggioMulti		= setMenu.translateTextLogin[9];
				}
				else
				{
					messaggioMulti		= setMenu.translateTextLogin[10];	
				}
			return messaggioMulti;
		}
}
