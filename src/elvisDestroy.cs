using UnityEngine;

public class elvisDestroy : MonoBehaviour {
    public int ok = 0;
	// Use this for initialization
	void Start () {
        ok = SelezioneScript.selLivello;
        Debug.Log(ok);
        PreviewLabs.PlayerPrefs.SetInt("prova", ok);
        PreviewLabs.PlayerPrefs.Flush();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
