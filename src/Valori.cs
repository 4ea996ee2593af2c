/*
 * Data-only component: a name and four floats set in the Inspector.
 */
using UnityEngine;

public class Valori : MonoBehaviour {
    public string nome;
    public float vel;
    public float acc;
    public float ten;
    public float prezzo;
}
