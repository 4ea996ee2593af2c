/*
 * Scales a particle system's start values by its object's x scale, so an enlarged effect keeps its
 * proportions.
 */
using UnityEngine;

public class resizeParticles : MonoBehaviour {
	
	private float zoom;
	public float nuovaScala;
	
	void Start () {
		// Only the x scale is read. Example: an x scale of 2 doubles the delay, speed, size,
		// rotation and gravity.
		zoom = transform.localScale.x;
		particleSystem.startDelay = particleSystem.startDelay * zoom;
		particleSystem.startSpeed = particleSystem.startSpeed * zoom;
		particleSystem.startSize = particleSystem.startSize * zoom;
		particleSystem.startRotation = particleSystem.startRotation * zoom;
		particleSystem.gravityModifier = particleSystem.gravityModifier * zoom;
	}
}
