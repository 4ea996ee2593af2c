/*
 * Calls MoveTargetWay on a Player-tagged collider's AIkagnDrive, passing this object's name and
 * end flag.
 */
using UnityEngine;

public class waypointCollision : MonoBehaviour {

	public bool end;
	void OnTriggerEnter(Collider other){
		if (other.tag == "Player") {
			other.GetComponent<AIkagnDrive>().MoveTargetWay(transform.name, end);
		}
	}
}
