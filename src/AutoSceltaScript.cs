/*
 * Keeps the selected car index from the garage across scene loads, optionally loading scene 1 once
 * it is stored.
 */
using UnityEngine;

public class AutoSceltaScript : MonoBehaviour {
    SelectGarage curCar;
    public int carSel;

	void Awake () {
        curCar = GameObject.Find("CameraCenter").GetComponent<SelectGarage>();
        DontDestroyOnLoad(this);
    }

    public void SalveCarLoad ( bool carLvl) {
        carSel = curCar.currentCar;
        if(carLvl == true) Application.LoadLevel(1);

    }
}
