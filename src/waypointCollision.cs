using UnityEngine;

public class waypointCollision : MonoBehaviour {

	public bool end;
	void OnTriggerEnter(Collider other){
		if (other.tag == "Player") {
			AIkagnDrive temp = other.GetComponent<AIkagnDrive>();
			temp.MoveTargetWay(transform.name, end);
		}
	}
}
