using UnityEngine;

// Gestisce le tacche del multiplayer (stringa "multiplayer_bars": '2' piena, '1' disponibile, '0' vuota);
// sta sul GameManager accanto a NetworkManager e gli passa la stringa aggiornata.
public class MultiplayerTaccheScript : MonoBehaviour {

	public int taccheComprate;
	private string tacche;
	private NetworkManager networkM;
	private PrefController prefScript;

	//leggo la stringa dalle prefs e la passo al NetworkManager (chiamato dall'Awake di NetworkManager)
	public void LeggoAggiornoTacche () {
		networkM = GetComponent<NetworkManager>();
		prefScript = GetComponent<PrefController>();
		tacche = prefScript.GetString("multiplayer_bars");
		networkM.HandleTaccheString(tacche);
	}

	//compro una tacca: la prima non piena diventa piena
	public void ComproTacca () {
		int idx = tacche.IndexOf('1');
		if (idx < 0) idx = tacche.IndexOf('0');
		if (idx < 0) return;
		tacche = tacche.Substring(0, idx) + "2" + tacche.Substring(idx + 1);
		taccheComprate++;
		networkM.HandleTaccheString(tacche);
	}

	//uso una tacca: l'ultima piena torna disponibile
	public void UsoTacca () {
		int idx = tacche.LastIndexOf('2');
		if (idx < 0) return;
		tacche = tacche.Substring(0, idx) + "1" + tacche.Substring(idx + 1);
		networkM.HandleTaccheString(tacche);
	}
}
