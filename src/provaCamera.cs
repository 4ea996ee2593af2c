/*
 * Moves the camera between integer stops from 0 to maxTrasl-1 using horizontal swipes, easing
 * every frame toward the stop held in trasl. A swipe left advances and a swipe right goes back. A
 * finger held still sets trasl to the nearest whole position.
 */
using UnityEngine;

public class provaCamera : MonoBehaviour {

	public int trasl;
	public float speed;
	public bool tocco;
	public int maxTrasl = 5;

	void Update() {
			if (Input.touchCount > 0) {
				//l'utente ha toccato lo schermo
				if (Input.GetTouch(0).phase==TouchPhase.Moved) {
				Vector2 deltaPos = Input.GetTouch(0).deltaPosition;
					// Only fast swipes count. The finger must move more than 5% of the screen
					// width in one frame, for example over 54 px on a 1080 px wide screen.
					if (Mathf.Abs(deltaPos.x) > Screen.width*0.05f)
					{
						if (deltaPos.x < 0)
						{
						// The step is undone when it would leave the range 0 to maxTrasl-1.
						trasl = trasl + 1;
						if (trasl < maxTrasl) {
							transform.position = new Vector3(310,110,Mathf.Lerp(transform.position.z,trasl,Time.deltaTime*speed));
						} else {
							trasl = trasl - 1;
						}
						}else 
						{
							trasl = trasl - 1;
							if (trasl >= 0) {
							transform.position = new Vector3(310,110,Mathf.Lerp(transform.position.z,trasl,Time.deltaTime*speed));
						} else {
							trasl = trasl + 1;
						}
						}	
					}
				}
		}	
		if(Input.touchCount == 0){
				transform.position = new Vector3(310,110,Mathf.Lerp(transform.position.z,trasl,Time.deltaTime*speed));
				tocco = false;
		}
		if (Input.touchCount == 1){
			if(Input.GetTouch(0).phase == TouchPhase.Stationary) {
				// tocco makes the rounding happen once per hold rather than every frame.
				if (!tocco)trasl = Mathf.RoundToInt(transform.position.z);
				tocco = true;
				transform.position = new Vector3(310,110,Mathf.Lerp(transform.position.z,trasl,Time.deltaTime*speed));
			}
		}
	}
}
