/*
 * Start finds the nearest rigidbody on this object or its parents. FixedUpdate then lifts that
 * body along this transform's up axis, at this position.
 */
using UnityEngine;

public class Wing:MonoBehaviour {
 
    Rigidbody body;
    public float liftCoefficient;
    

    void Start() {
        Transform current = transform;
        while ((current != null) && (current.rigidbody == null))
        {
            current = current.parent;
        }
        if (current != null)
        {
            body = current.rigidbody;
        }
    }
 
    void FixedUpdate() {
        if (body != null)
        {
            // Lift grows with the square of speed: a coefficient of 0.5 at 10 m/s gives 0.5 × 100
            // = 50.
            float lift =  liftCoefficient* body.velocity.sqrMagnitude;
            body.AddForceAtPosition(lift * transform.up, transform.position);
        }
    }
}
