/*
 * Keeps this object a fixed height above its parent, pointing straight down and turning with the
 * parent's heading.
 */
using UnityEngine;

public class BlobShadowController : MonoBehaviour {
	

	
	// Update is called once per frame
	void Update () {
			transform.position = transform.parent.position+(Vector3.up* 8.246965f);
			transform.rotation = Quaternion.LookRotation(-Vector3.up,transform.parent.forward);	
	}
}
