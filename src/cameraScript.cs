/*
 * Follow camera for the car in carPosition. Start places the camera at the car plus diff, aims it
 * at the car's cameraPos child and moves the AudioListener child onto cameraPos. Each frame while
 * the car is not respawning, the camera follows at diff and eases toward looking at cameraPos.
 * Once aiScript reports finished, diff glides to a close front view, and the camera looks back at
 * the car.
 */
using UnityEngine;


public class cameraScript : MonoBehaviour
{
    [HideInInspector]
    public health healthScript;
    [HideInInspector]
    public AIkagnDrive aiScript;
    public Transform carPosition;
    public Vector3 diff;

   
    public Vector3 playDiff = new Vector3(-4,6,-4);
    private float forward = 1.25f;
    private float up = 0.5f;
    
    private bool camFinishPosition = false;
    private Vector3 finishDiff = new Vector3(-2, 1, 0);


    private Transform cameraPos;
    private Transform audioListener;


    
    void Start() {
       
        audio.Play();
        audioListener = transform.Find("AudioListener");
        cameraPos = carPosition.Find("cameraPos");

        healthScript = carPosition.GetComponent<health>();
        aiScript = carPosition.GetComponent<AIkagnDrive>();

        GameObject guiCamera = GameObject.Find("GUI Camera");
        Camera guiCam = guiCamera.camera;
        
        transform.position = new Vector3(carPosition.position.x + diff.x, carPosition.position.y + diff.y, carPosition.position.z + diff.z);
        
        transform.LookAt(cameraPos.position);

        // Parenting the listener to cameraPos makes sound follow the car rather than the lagging
        // camera.
        audioListener.parent = cameraPos;

        audioListener.localPosition = Vector3.zero;
        audioListener.LookAt(carPosition);

    }
    void Update() {
        if (aiScript.finished)
        {
            Vector3 tmpThird = carPosition.forward * forward + carPosition.up * up;
            // Vector3 inequality is approximate, so MoveTowards reaching the target ends the glide
            // and locks the finish position.
            if (diff != tmpThird)
            {
                // Moves at 3 units per second. For an unrotated car the target is (0, 0.5, 1.25);
                // from (-4, 6, -4) that is about 8.6 units, roughly 2.9 seconds.
                diff = Vector3.MoveTowards(diff, tmpThird, 3 * Time.deltaTime);
            }
            else
            {
                camFinishPosition = true;
            }
        }
        // While respawning, the camera is left where it is.
        if (!healthScript.respawning)
        {
                        
            if (!camFinishPosition)
            {
                transform.position = carPosition.position + diff;
            }
            else
            {
                // Once locked, the offset is rebuilt from the car's current axes each frame, so it
                // turns with the car. Before that, diff is a fixed world-space offset.
                transform.position = carPosition.position + carPosition.forward * forward + carPosition.up * up;
            }
            
            if (!aiScript.finished)
            {
                Quaternion oldRotat = transform.rotation;
                
                transform.LookAt(cameraPos.position);
                Quaternion thirdRot = transform.rotation;

                // Blending with factor deltaTime turns the camera gradually toward its target
                // instead of snapping.
                transform.rotation = Quaternion.Lerp(oldRotat, thirdRot, Time.deltaTime * 1);
            }
            else
            {
                transform.LookAt(carPosition.position + carPosition.up * 0.3f);
                // Lowers the near clip plane for the close finish view.
                camera.nearClipPlane = 0.01f;
            }

        }
    }
}
