/*
 * A trigger zone on a child of a car that makes the parent's ShootControl fire while a
 * Player-tagged collider is inside. Firing stops when the zone's count of colliders drops to zero.
 */
using UnityEngine;

public class AIshoot : MonoBehaviour {
	
	private ShootControl shootControlScript;
	private AIkagnDrive aiScript;
	private int targets ;
	
	public AudioClip death;
	
	// Use this for initialization
	void Awake () {
		shootControlScript = transform.parent.GetComponent<ShootControl>();
		aiScript = transform.parent.GetComponent<AIkagnDrive>();
	}
	
	void OnTriggerEnter(Collider other)
	{
		targets++;
		
		// Nothing fires during the first 5 seconds of play or while the driving script is
		// disabled.
		if(aiScript.enabled && Time.time>5	
			&& other.gameObject != gameObject
			&& other.tag == "Player")
		{
			shootControlScript.inputShoot = true;
		}
		
	}
	
	void OnTriggerExit(Collider other)
	{
		targets--;
		
		if(targets == 0)
		{
			shootControlScript.inputShoot = false;
		}
	}
	
}
