/*
 * Loops the idle1 animation and turns the object about its own up axis at 60 degrees per second; a
 * tap pauses the spin, and the next tap resumes it the other way.
 */
using System;
using UnityEngine;

public class AutoRotateObject : MonoBehaviour
{
	private void Start()
	{
		base.animation.GetClip("idle1").wrapMode = WrapMode.Loop;
		base.animation.Play("idle1");
		this.speed += UnityEngine.Random.Range(-10f, 10f);
		this.rotating = true;
	}

	private void Update()
	{
		if (this.rotating)
		{
			base.transform.Rotate(Vector3.up * 60f * Time.deltaTime * (float)this.dir);
		}
	}

	private void OnMouseDown()
	{
		this.rotating = !this.rotating;
		if (this.rotating)
		{
			this.dir = ((this.dir >= 0) ? -1 : 1);
		}
	}

	private bool rotating;

	public int dir = 1;

	private float speed = 50f;
}
