/*
 * A component with no members.
 */
using UnityEngine;

public class AR_DarthVader : MonoBehaviour {	
}
