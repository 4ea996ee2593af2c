using UnityEngine;

// Passa il joystick a schermo (JoystickC) alla CarControl del giocatore:
// inputHorz e' l'imbardata assoluta in gradi (come la danno le auto del computer), inputVert l'acceleratore.
public class UMJDemo_JoysticksManager : MonoBehaviour {

	public JoystickC joystick;
	public CarControl carControlScript;

	void Start () {
		if (joystick == null)
			joystick = FindObjectOfType(typeof(JoystickC)) as JoystickC;
	}

	void Update () {
		if (carControlScript == null || joystick == null)
			return;
		Vector2 pos = joystick.position;
		carControlScript.inputVert = Mathf.Clamp01(pos.magnitude);
		if (pos.sqrMagnitude > 0) {
			float yaw = Camera.main != null ? Camera.main.transform.eulerAngles.y : 0;
			carControlScript.inputHorz = yaw + Mathf.Atan2(pos.x, pos.y) * Mathf.Rad2Deg;
		}
	}
}
