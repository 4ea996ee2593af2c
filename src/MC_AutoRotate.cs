/*
 * Spins the object around world axes each frame, at the rotation vector's degrees per second.
 */
using UnityEngine;

public class MC_AutoRotate : MonoBehaviour {
	public Vector3 rotation;
	
	void Update () {
		transform.Rotate(rotation * Time.deltaTime, Space.World);
	}
}
