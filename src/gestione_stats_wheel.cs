/*
 * Shrinks the wheel's speed bar according to the speed value on the object named 0, once at start.
 */
using UnityEngine;

public class gestione_stats_wheel : MonoBehaviour {

	[HideInInspector]
	public GameObject ruota;
	
	private Transform asseX;
	private float perVel;

	void Start () {
		ruota = GameObject.Find("0");
		
		asseX = transform.Find("Vel_Root");
		// Example: an x scale of 2 with vel 50 gives 2 * 25 / 50 = 1, so a higher vel gives a
		// shorter bar.
		perVel = asseX.transform.localScale.x * 25 / ruota.GetComponent<Valori>().vel;
		asseX.localScale = new Vector3(perVel,asseX.localScale.y,asseX.localScale.z);

	}

}
