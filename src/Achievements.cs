/*
 * Shows a scrollable list of achievements, with names and descriptions in the current language and
 * locked entries dimmed. OnEnable reloads the list from saved preferences. Start, which runs after
 * the first OnEnable, sizes the scroll area from that count.
 */
using UnityEngine;
using System.Collections;

public class Achievements : MonoBehaviour {
	
	
	public GUISkin customSkin;
	
	public Texture paperBg;
	public Texture achivementsIcons;
	
	public string[] achivementsNames;
	public string[] achivementsDesc;
	public string[] achivementsKey;
	
	public bool[] achivementsStatus;
	
	
	//Size
	private float percWidth;
	private float percHeight;
	
	private float dimIcon;
	
	//Script
	private PrefController prefScript;
	private settingsMenu settingsScript;
	
	//Font color
	public Color origColor;
	
	//Scroll
	public float maxScrolling;
	
	public Vector2 scrollPosition;
	
	Rect fullWindow;
	Rect underWindow;
	
	private LanguageController langScript;
	
	private string achTitle;
	
	// Use this for initialization
	void Awake () {
				prefScript = GameObject.Find("zGameControl").GetComponent<PrefController>();
				langScript = GameObject.Find("zGameControl").GetComponent<LanguageController>();
				
		settingsScript = GetComponent<settingsMenu>();
		
		
		// Layout is measured in hundredths of the screen; on an 800x480 screen one icon is 48
		// pixels.
		percWidth = Screen.width /100f;
		percHeight = Screen.height/100f;
		
		dimIcon = 10*percHeight;
		
		customSkin.customStyles[49].fontSize = (int) Mathf.Ceil( Screen.height * 0.07f );
		customSkin.customStyles[50].fontSize = (int) Mathf.Ceil( dimIcon * 0.3f );
		customSkin.customStyles[51].fontSize = (int) Mathf.Ceil( dimIcon * 0.2f );
		
		
		origColor = customSkin.customStyles[6].normal.textColor;
	}
	
	void Start () {
		
		// Leaves 20% of screen height for the title, then 1.2 icon heights per row; 10 entries on
		// that screen give 96+576 = 672.
		maxScrolling = 20*percHeight + dimIcon * achivementsKey.Length*1.2f; //aggiungo il titolo


		
		float dimFinestra = percWidth*32;

		// A band across the full width, centred vertically, 32% of the width tall plus a small
		// margin.
		fullWindow = new Rect(0,Screen.height*0.5f - dimFinestra * 0.5f - percWidth*2, Screen.width, dimFinestra+percWidth*2);
		
		underWindow = new Rect(3*percWidth, 0, 94*percWidth, maxScrolling);
	}

	void OnEnable()
	{
		
		achTitle = langScript.Translate("achievements");

		Hashtable allAchievements = prefScript.prefAchievements();
		
		// All four arrays are rebuilt together so one index refers to the same achievement in
		// each.
		achivementsKey = new string[allAchievements.Count];
		achivementsNames = new string[allAchievements.Count];
		achivementsDesc = new string[allAchievements.Count];
		achivementsStatus = new bool[allAchievements.Count];
				
		int ind = 0;
		
		foreach(DictionaryEntry entry in allAchievements)
		{
			
			achivementsKey[ind] = entry.Key.ToString();
			achivementsNames[ind] = langScript.Translate(entry.Key.ToString());
			achivementsDesc[ind] = langScript.Translate(entry.Key.ToString() + "_desc");
			// The translation key doubles as the preference key that holds the unlocked state.
			achivementsStatus[ind] = prefScript.GetBool(entry.Key.ToString());
			ind++;
			
		}
					
	}
	
	// Update is called once per frame
	void Update () {
		if(Input.touchCount>0){
			Touch touch = Input.touches[0];
		
			if (touch.phase == TouchPhase.Moved)
			{

				// Dragging a finger moves the scroll offset directly, by the touch's movement in
				// pixels.
				scrollPosition.y+= touch.deltaPosition.y;//deltapos
			
			}
		}

	}
	
	void OnGUI()
	{
		GUI.skin = customSkin; 
		
		GUI.DrawTexture(new Rect(0,Screen.height*0.5f - Screen.width*0.5f,Screen.width,Screen.width),paperBg);
		
		scrollPosition = GUI.BeginScrollView(fullWindow,scrollPosition, underWindow); 
			GUI.Label(new Rect(0,0,Screen.width,15*percHeight), achTitle,customSkin.customStyles[49]);
		float colMul, rMul;
		string desC ;
			
		
			
			for(int i =0;i<achivementsNames.Length;i++)
			{		
				
				// Locked entries are drawn dark and see-through, with their description hidden.
				if(!achivementsStatus[i])
				{
					GUI.color = new Color(0,0,0f,0.36f);
					desC = "???";
				}else
				{
					GUI.color = new Color(1,1,1,1);
					desC = achivementsDesc[i];
				}
				colMul= ( i % 10 / 10f);
				rMul = ( 0.9f - ((int) (i*0.1f) )*0.1f);
			
				// Each row starts below the title at a step of 1.2 icon heights; the name and
				// description share one rectangle and differ only in style.
				GUI.Label(new Rect(0, 15*percHeight + dimIcon*i*1.2f,100*percWidth,dimIcon),achivementsNames[i],customSkin.customStyles[50]);
				GUI.Label(new Rect(0, 15*percHeight + dimIcon*i*1.2f,100*percWidth,dimIcon),desC,customSkin.customStyles[51]);
				GUI.DrawTexture(new Rect(15*percWidth, 15*percHeight + dimIcon*i*1.2f, dimIcon , dimIcon), achivementsIcons);
			}
		GUI.color = new Color(1,1,1,1);
		GUI.EndScrollView();
		
		// The close button hands control back to the settings menu and disables this screen.
		if (GUI.Button(new Rect(Screen.width-13*percHeight,5*percHeight,7*percHeight,7*percHeight),string.Empty,customSkin.customStyles[34]))
		{
			settingsScript.enabled = true;
			enabled = false;
		}

		
	}


}
