/*
 * Draws a singleton's text as a white italic label, right-aligned along the bottom of the screen.
 */
using UnityEngine;

public class UM_ExampleStatusBar : SA_Singleton<UM_ExampleStatusBar> {
	
	public string _text;
	private GUIStyle style;
	private float h = 50;


	void Awake() {
		style = new GUIStyle();
		style.fontSize = 18;
		style.fontStyle = FontStyle.Italic;
		style.alignment = TextAnchor.MiddleRight;
		style.normal.textColor = Color.white;
	}

	
	/// <summary>
	/// Static access reads and writes the singleton instance's _text, which OnGUI draws.
	/// </summary>
	public static string text {
		get {
			return instance._text;
		} set {
			instance._text = value;
		}
	}

	void OnGUI() {
		GUI.Label(new Rect(0, Screen.height - h, Screen.width - 30, h), _text, style);
	}
}
