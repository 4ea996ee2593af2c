/*
 * A component with no members.
 */
using UnityEngine;
 
public class ApplifierImpactTest : MonoBehaviour 
{ 
 
} 
