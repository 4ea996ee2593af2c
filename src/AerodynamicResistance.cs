/*
 * Adds drag each physics step by opposing the rigidbody's velocity, measured along the object's own axes.
 */
using UnityEngine;

// AerodynamicResistance applies drag based on velocity relative to the
// transform's orientation. It aproximates air resistance affecting the car
//
public class AerodynamicResistance : MonoBehaviour
{
	public Vector3 coefficients = new Vector3 (3.0f, 4.0f, 0.5f);

	void FixedUpdate ()
	{

		Vector3 localVelocity = transform.InverseTransformDirection (rigidbody.velocity);
		Vector3 aLocalVelocity = new Vector3 (Mathf.Abs (localVelocity.x), Mathf.Abs (localVelocity.y), Mathf.Abs (localVelocity.z));
		
		// Each axis gets a force of -2 times the coefficient times v times |v|; a forward speed of
		// 10 with coefficient 0.5 gives -100.
		Vector3 wind_compensation = Vector3.Scale (Vector3.Scale (localVelocity, aLocalVelocity), -2.0f * coefficients);

		rigidbody.AddForce (transform.TransformDirection (wind_compensation));

	}
}
