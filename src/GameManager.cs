using UnityEngine;

// Sta sull'oggetto "GameManager" delle scene di rete (NetworkRoom, _Loader):
// tiene il livello scelto, come gameController.lvlScelto nelle gare.
public class GameManager : MonoBehaviour {

	public int lvlScelto;

	void Awake () {
		lvlScelto = SelezioneScript.selLivello;
	}

	void OnLevelWasLoaded () {
		lvlScelto = SelezioneScript.selLivello;
	}
}
