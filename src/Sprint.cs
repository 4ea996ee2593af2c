/*
 * Pushes a Player-tagged collider that has a rigidbody, on entering this trigger, forward with a
 * 7000 impulse along its facing.
 */
using UnityEngine;


public class Sprint : MonoBehaviour {

    private void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.tag == "Player")
        {
            if (other.rigidbody)
            {
                other.rigidbody.AddForce( other.transform.forward * 7000, ForceMode.Impulse);
            }
        }
    }

}
