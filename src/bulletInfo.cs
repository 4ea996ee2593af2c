/*
 * Data-only component set in the Inspector: five floats, a name, an int and an audio clip.
 */
using UnityEngine;

public class bulletInfo : MonoBehaviour {
    
    public float damage;
    public float rateOfFire;
    public float heatTime;
    public float bulletSpeed;

    public string nome;
    public int prezzo;

    public AudioClip sciopo;
    public float pitch;

    
}
