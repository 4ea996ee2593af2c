/*
 * Holds static values shared between scenes: the chosen level, the player ID and an ads timer.
 */
using UnityEngine;

public class SelezioneScript : MonoBehaviour {
	
	static public int selLivello = 0; //è 0 al test :D
	static public int multiPlayerPos;//in realtà è l'ID del player. Si usa per i controlli, così parte in posizione 1 mentre gli altri in 2;
	static public int  adsTimer;
}
