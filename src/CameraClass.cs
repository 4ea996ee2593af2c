/*
 * Faces the target's starting position once, then orbits the camera around that fixed point about
 * the vertical axis every frame.
 */
using UnityEngine;

public class CameraClass : UnityEngine.MonoBehaviour
{
	private void Start()
	{
		this.point = this.target.transform.position;
		base.transform.LookAt(this.point);
	}

	private void Update()
	{
		// With speedMod 10 this turns 100 degrees per second.
		base.transform.RotateAround(this.point, new Vector3(0f, 1f, 0f), 10f * Time.deltaTime * this.speedMod);
	}

	public Texture bulletIcon;

	public Transform target;

	public float pippo;

	private Vector3 point;

	private float speedMod = 10f;
}
