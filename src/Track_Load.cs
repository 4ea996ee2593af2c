/*
 * Holds track settings set in the Inspector. On Awake it spawns a copy of tmpPilot, parks it at
 * (1000, 1000, 1000), turns it 180 degrees about Y and doubles its scale.
 */
using UnityEngine;

public class Track_Load : MonoBehaviour {
    public string trackName;
    public Texture bkgTex;
    public int nCoppe;
    public int prezzo;
    public int[] vincita;
    public Object tmpPilot;
    [HideInInspector]
    public GameObject pilot;
    private void Awake()
    {
        pilot = Instantiate(tmpPilot) as GameObject;
        pilot.transform.position = Vector3.one * 1000;
        pilot.transform.rotation = Quaternion.Euler(0,180,0);
        pilot.transform.localScale = Vector3.one * 2;
    }
}
