/*
 * Only holds two Inspector-assigned audio clips, bip0 and bip1.
 */
using UnityEngine;


public class TrafficLgt : MonoBehaviour {
    public AudioClip bip0;
    public AudioClip bip1;
}
