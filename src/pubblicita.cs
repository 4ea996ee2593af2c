/*
 * Cycles a billboard through ad panels on a single texture atlas by moving the material's texture
 * offset. Start builds the list of panel offsets from the texture scale. Update waits a random 1
 * to 5 seconds, then calls TransitionPubbl every frame until the offset reaches the next panel.
 * Only then does it advance currPub and pick a new wait.
 */
using UnityEngine;

public class pubblicita : MonoBehaviour {

	private int numPub;
	private int rowNum;
	private int colNum;
	private int currPub;

	private float timer;
	private float freq;
	private Vector2[] arrayPos;

	void RandomFreq() {
		freq = Random.Range(1f,5f);
	}
	void Start () {
	
		float scaleX = renderer.material.mainTextureScale.x;
		float scaleY = renderer.material.mainTextureScale.y;

		// Example: a scale of 0.5 by 0.25 gives 2 columns and 4 rows, 8 panels in all.
		colNum = Mathf.CeilToInt(1/scaleX);
		rowNum = Mathf.CeilToInt(1/scaleY);
		
		numPub =  colNum * rowNum;

		RandomFreq();
		arrayPos = new Vector2[numPub];
		int i =0;
		float x,y;
		for (int r =0; r<rowNum ; r++) {
			y = scaleY*r;
			for (int c =0; c<colNum ; c++) {
				// Odd rows run right to left, so consecutive panels stay adjacent. Example: with
				// scale 0.5, row 1 column 0 gives x = 1 - 0.5 - 0 = 0.5.
				if (r%2 == 0) {
					x = scaleX*c;
				} else {
					x = 1-scaleX-scaleX*c;

				}
				arrayPos[i] = new Vector2(x,y);
				i++;
			}
		}

		currPub = 0;
		renderer.material.mainTextureOffset = arrayPos[currPub];
	}
	
	// Update is called once per frame
	void Update () {
		if (timer < freq) {
			timer += Time.deltaTime;
		}else {
			if (TransitionPubbl()) {
				RandomFreq();
				timer = 0;
				currPub++;
				if (currPub >= numPub) {
					currPub = 0;
				}
			}
		}
	}

	bool TransitionPubbl() {
		Vector2 oldPos = renderer.material.mainTextureOffset;
		int nextPub = currPub + 1;
		if (nextPub >= numPub) {
			nextPub = 0;
		}
		 
		// Returns true only on the frame after the offset has landed exactly on the next panel.
		if (oldPos != arrayPos[nextPub]) {
			// Moves at most Time.deltaTime texture units per frame, so crossing a 0.5-wide panel
			// takes about half a second.
			renderer.material.mainTextureOffset = Vector2.MoveTowards(oldPos , arrayPos[nextPub] , Time.deltaTime);
		}else {
			return true;
		}
		return false;
	}
}
