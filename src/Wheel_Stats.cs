/*
 * Data-only component set in the Inspector: two strings, three ints, a float and a bool.
 */
using UnityEngine;

public class Wheel_Stats : MonoBehaviour {
    public string nome;
    public int vel;
    public float acc;
    public int ten;
    public bool razzi;
    public int prezzo;
    public string nomeRazzo;
}
