using UnityEngine;

// Sta sull'oggetto "GameManager" delle scene di rete (NetworkRoom, _Loader):
// tiene il livello scelto, come gameController.lvlScelto nelle gare. Resta vivo nei livelli di gara,
// dove NetworkManager lo cerca (e si distrugge da solo nei livelli single player).
public class GameManager : MonoBehaviour {

	public int lvlScelto;

	void Awake () {
		DontDestroyOnLoad(gameObject);
		lvlScelto = SelezioneScript.selLivello;
	}

	void OnLevelWasLoaded () {
		lvlScelto = SelezioneScript.selLivello;
	}
}
