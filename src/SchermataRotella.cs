/*
 * Shows a semi-transparent full-screen panel with a texture spinning at its centre for about five
 * seconds. It then switches itself off. Start disables it, so it is only drawn while other code
 * enables it.
 */
using UnityEngine;

public class SchermataRotella : MonoBehaviour {
	public Texture rotella;
	private Rect loSize;
	public GUIStyle styleRotella;
	private Rect sfondoRect;
	private float rotAngle;
	private float percWidth;
	private float percHeight;
	private Vector2 pivotPoint;
	private float timer;

	void Awake () {
		percWidth=Screen.width*0.01f;
		percHeight=Screen.height*0.01f;
		sfondoRect=new Rect(0,0,Screen.width,Screen.height);
		pivotPoint=new Vector2(Screen.width/2,Screen.height/2);
		// The spinner is a square with sides of 14% of the screen width, centred on the screen; a
		// 1280-pixel-wide screen gives 179.2 pixels. Height also uses percWidth so the square
		// stays square.
		loSize=new Rect(Screen.width/2-7*percWidth,Screen.height/2-7*percWidth,14*percWidth,14*percWidth);
	}
	void OnGUI() {
	    GUI.depth=0;
	    GUI.color=new Color(1,1,1,0.8f);
		GUI.Button(sfondoRect,string.Empty,styleRotella);
		GUI.color=new Color(1,1,1,1f);
		GUIUtility.RotateAroundPivot(rotAngle,pivotPoint);
		GUI.DrawTextureWithTexCoords(loSize,rotella,new Rect(0,0,1,1));
		// OnGUI runs for several events each frame: the spinner and the timer move once, on repaint.
		if(Event.current.type != EventType.Repaint) return;
		// Turns 40 degrees per second; the rotation applies around the screen centre.
		rotAngle+=40*Time.deltaTime;
		// The timer counts up to 5 seconds, then resets to zero and disables the component, ready
		// for the next enable.
		if(timer+Time.deltaTime<=5)
		{
			timer+=Time.deltaTime;
		}
		else
		{
			timer=0;
			enabled=false;
		}
	}
	void Start () {
		enabled=false;
	}
}
