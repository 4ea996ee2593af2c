using UnityEngine;

public class carNetwork : MonoBehaviour {

    public NetworkView carNetTrasform;
    void Update()
    {
        networkView.RPC("updatePos", RPCMode.OthersBuffered, carNetTrasform.observed.transform);
    }


    [RPC]
    void updatePos(Transform obsTransform)
    {
        transform.position = obsTransform.position;
        transform.rotation = obsTransform.rotation;

        
    }
}
