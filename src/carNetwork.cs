/*
 * Each frame this sends the observed transform's position and rotation to other peers through a
 * buffered updatePos RPC. Each peer that receives it copies those values onto this object.
 */
using UnityEngine;

public class carNetwork : MonoBehaviour {

    public NetworkView carNetTrasform;
    void Update()
    {
        networkView.RPC("updatePos", RPCMode.OthersBuffered, carNetTrasform.observed.transform.position, carNetTrasform.observed.transform.rotation);
    }


    /// <summary>
    /// Runs on the receiving peers and sets the transform directly, with no smoothing.
    /// </summary>
    [RPC]
    void updatePos(Vector3 obsPosition, Quaternion obsRotation)
    {
        transform.position = obsPosition;
        transform.rotation = obsRotation;

        
    }
}
