using UnityEngine;
using System;
using System.Collections.Generic;

public class Boundary {
	public Vector2 min = Vector2.zero;
	public Vector2 max = Vector2.zero;
}
[RequireComponent(typeof(GUITexture))]
public class JoystickC : MonoBehaviour {
	
	Boundary guiBoundary = new Boundary();
	private static string joysticksTag = "joystick";
	private static float tapTimeDelta = 0.3f;          //Time allowed between taps
	
	// Use these 2 to determine the current and last touch 'state'
	public bool isFingerDown{
		get{return (lastFingerId != -1);}
	} 
	
	public int latchedFinger {
		set { if (lastFingerId == value) Restart (); }
	}
	
	//Handle fading and re-positioning
	public bool touchPad;
	//Position value G
	public Vector2 position {get; private set;}
	//Fade the joystick on/off
	public bool fadeGUI;
	//Dead zone of the joystick, default to 0
	public Vector2 deadZone = Vector2.zero;
	//Boolean to indicate whether to normalize the output or not
	public bool normalize;
	// The number of taps received on this touch.
	public int tapCount = -1;
	
	private int lastFingerId = -1;
	private Rect touchZone;             // Finger movement region.
	private float tapTimeWindow;        // Time allowed between taps.
	private Vector2 fingerDownPos;      // The point of first touch in the move zone; joystick is relative to this pos
	private float firstDeltaTime = 0f;  // Time.realtimeSinceStartup when the first touch down
	
	private GUITexture gui;		//Joystick graphic; must be set to never fade out
	private Rect defaultRect;	//initial position on the screen
	private Vector2 guiTouchOffset;		//used to calculate positions off-center
	private Vector2 guiCenter;
	
	//Hold all joysticks in the scene for tap calculations
	private static List<JoystickC> joysticks;		
	//Used for tap calculation, below
	private static bool enumeratedJoysticks = false;
	
	
	void Reset(){
		//Add the tag if not present already
		try {
			gameObject.tag = joysticksTag;
		} catch (Exception) {
			Debug.LogError("The \"" + joysticksTag + "\" tag has not yet been defined in the Tag Manager.");
			throw;
		}
	}
	
	void Awake(){ 
		gui = (GUITexture)GetComponent(typeof(GUITexture));
		
		if (gui.texture == null){
			Debug.LogError("Joystick object requires a valid texture!");
			gameObject.SetActive(false);
			return;
		}
		//Collect all joysticks in the game, so we can relay finger latching messages
		if(!enumeratedJoysticks) {
			try {
				GameObject[] objs = GameObject.FindGameObjectsWithTag(joysticksTag);
				joysticks = new List<JoystickC>(objs.Length);
				//Store all joysticks for future usage
				foreach(GameObject go in objs) {
					JoystickC js = go.GetComponent<JoystickC>();
					if (js == null) {
						throw new NullReferenceException("Joystick gameObject found without a suitable Joystick component.");
					}
					joysticks.Add(js);
				}
				//Mark as stored
				enumeratedJoysticks = true;
			} catch (Exception except) {
				Debug.LogError("Error collecting Joystick objects: " + except.Message);
				throw;	
			}
		}
		
		transform.position = new Vector3(0.15f,0.2f,0.0f);
		gui.pixelInset = new Rect(gui.pixelInset.x, gui.pixelInset.y, Screen.height*0.2f,Screen.height*0.2f);
		defaultRect = gui.pixelInset;
		defaultRect.x += transform.position.x * Screen.width;
		defaultRect.y += transform.position.y * Screen.height;
		transform.position = Vector3.zero;
		//Use the joystick for touch pad input only
		if(touchPad) {
			//Store the initial rect as the touch zone
			touchZone = defaultRect;
		}
		//Otherwise set up for normal joystick behaviour
		else {
			//get touch offsets for current screen resolution
			guiTouchOffset.x = defaultRect.width * 0.5f;	
			guiTouchOffset.y = defaultRect.height * 0.5f;
			//Calculate the center of the joystick
			guiCenter.x = defaultRect.x + guiTouchOffset.x;
			guiCenter.y = defaultRect.y + guiTouchOffset.y;
			// Store maximum boundary beyond which the joystick cannot be pushed.
			guiBoundary.min.x = defaultRect.x - guiTouchOffset.x;
			guiBoundary.max.x = defaultRect.x + guiTouchOffset.x;
			guiBoundary.min.y = defaultRect.y - guiTouchOffset.y;
			guiBoundary.max.y = defaultRect.y + guiTouchOffset.y;      
		}
	}
	
	//The list holds one scene's joysticks: once one is destroyed, the next joystick to wake up collects them again
	void OnDestroy() {
		enumeratedJoysticks = false;
	}
	
	public void Enable() {
		enabled = true;
	}
	
	public void Disable() {
		enabled = false;
	}
	
	//Restart the Joystick state
	public void Restart() {
		//reset the GUI to the default screen locaiton for either joystick or touch pad; undo any touch updates
		gui.pixelInset = defaultRect;
		//Set the last finger to-1 to indicate no fingers touching
		lastFingerId = -1;
		//reset joystick position
		position = Vector2.zero;
		//Reset the point of the first touch in the move zone, only relevant to touch pads
		fingerDownPos = Vector2.zero;
		//And dim the GUI, only for touch pads
		if(touchPad && fadeGUI) {
			gui.color = new Color(gui.color.r,gui.color.g,gui.color.b,0.025f);
		}
	}
	
	void Update(){
		//Retrieve the number of fingers touching the device
		int count = Input.touchCount;
		
		/* Calculate the time window during which repeated taps are valid */
		//If greater than 0 (with a valid tapTimeDelta) then let space by after a tap
		if (tapTimeWindow > 0) {
			tapTimeWindow -= Time.deltaTime;
		}
		//Or else leave no space, so that any new tap will show as tap 1
		else {
			tapCount = 0;
		}
		//---------------------
		// INPUT DETECTION
		//    etc..
		//-----Static joystick for touch pads
		//----------------------
		//Check for active touches, then...
		if (count == 0) {
			Restart ();
		} else {
			for(int i = 0; i < count; ++i) {
				Touch touch = Input.GetTouch(i);
				
				//Offset the touch from the corner of the GUI 
				Vector2 offsetTouch = touch.position - guiTouchOffset;
				
				// Check if a touch device is touching within the joystick control
				bool fingerHit = false;
				if(touchPad && touchZone.Contains(touch.position)){
					fingerHit = true;
				}
				//Otherwise, this is a joystick then, so test for normal finger input
				else if(gui.HitTest(touch.position)){
					fingerHit = true;
				}
				
				//Detect a finger touch, start of discrete state
				if(fingerHit){
					//Check if this finger is a new one, and not tougin' the joystick after the first
					if(lastFingerId == -1 || lastFingerId != touch.fingerId) {
						if(touchPad) {
							//Launch the touch pad look and fade
							if(fadeGUI) {
								gui.color = new Color(gui.color.r,gui.color.g,gui.color.b,0.15f);
							}
							lastFingerId = touch.fingerId;
							fingerDownPos = touch.position;
						}
						//With the finger down in the joystick, we should now latch the finger to that position
						lastFingerId = touch.fingerId;
						//Accumulate taps if it is within the time window
						if (tapTimeWindow > 0) {
							tapCount++;
						}
						else {
							tapCount = 1;
							tapTimeWindow = tapTimeDelta;
						}
						//Update the other joysticks to ignore it; Another joystick can kick this one out into Restart()
						foreach(JoystickC j in joysticks) {
							if(j == this) continue;
							j.latchedFinger = touch.fingerId;
						}
					}
				}
				//Having latched to this finger ID, we then use the joystick happily after the first touch down
				if (lastFingerId == touch.fingerId) {
					//Override the tap count with what the iPhone SDK reports
					if (touch.tapCount > tapCount) tapCount = touch.tapCount;
					//Fade the joystick for a touch pad input
					if(touchPad) {
						//Calculate the joystick position from the current finger and finger down
						position = new Vector2(Mathf.Clamp((touch.position.x - fingerDownPos.x) / (touchZone.width / 2), -1, 1),
						                       Mathf.Clamp((touch.position.y - fingerDownPos.y) / (touchZone.height / 2), -1, 1));
					}
					//Otherwise, use the normal joystick routine
					else {
						//re-set the pixel inset each frame based on user input
						//For some reason th GUI doesn't like Rect struct Rect.Pos ...
						//So for what seems to be the cleanest apporach, just set each individual
						//first: clamp the touches to fit in the joystick constraints
						//second: place the joystick in the current location in the Inset
						//third: replae the unchanged Rect w/h into the new Inset slot
						gui.pixelInset = new Rect( Mathf.Clamp(offsetTouch.x, guiBoundary.min.x, guiBoundary.max.x),
						                          Mathf.Clamp(offsetTouch.y, guiBoundary.min.y, guiBoundary.max.y),
						                          gui.pixelInset.width, 
						                          gui.pixelInset.height);
					}
					
					
					//Check for removal of the finger latch
					if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
						//Reset the joystick to its previous state
						Restart ();
					}
				}
			}
		}
		//---------------------------
		// OVERALL JOYSTICK POSITION UPDATE
		//Normal joysticks only - touch pads take finger target as their end
		//---------------------------
		if(!touchPad) {
			position = new Vector2( (gui.pixelInset.x + guiTouchOffset.x - guiCenter.x) / guiTouchOffset.x,
			                       (gui.pixelInset.y + guiTouchOffset.y - guiCenter.y) / guiTouchOffset.y);
		}
		//--------------------------
		// DEAD ZONE
		//--------------------------
		//Get the linear distance from the joystick
		float absoluteX = Mathf.Abs(position.x);
		float absoluteY = Mathf.Abs(position.y);
		//Check in each axis if dead zone has been launched
		if(absoluteX < deadZone.x) {
			//reset position zero to disable that joystick input
			position = new Vector2(0,position.y);
		}
		//or normalize it into the deadzone boundaries
		else if(normalize) {
			//assign the distance a sign
			position = new Vector2( Mathf.Sign(position.x) * (absoluteX-deadZone.x)/(1-deadZone.x), 
			                       position.y);
		}
		//check the opposite axis for deadzone
		if(absoluteY < deadZone.y) {
			position = new Vector2(position.x, 0);
		}
		//or normalize
		else if(normalize) {
			position = new Vector2(position.x, Mathf.Sign(position.y) * (absoluteY-deadZone.y)/(1-deadZone.y) );
		}
	}
}
