/*
 * Wraps Everyplay screen recording and sharing. Awake subscribes to the ready and upload-complete
 * events and sets ready when the device supports recording. It also looks up GA_TelbeTor_Events
 * and, outside the listed menu and lobby scenes, the gameController on zGameControl. VideoStart
 * and VideoStop do nothing until ready is true, and VideoShow attaches metadata before opening the
 * sharing dialog.
 */
using UnityEngine;


public class VideoRecording : MonoBehaviour
{
    [HideInInspector]
    public bool ready = false;
    private int maxTouch = 5;
    private Vector3[] panInput;
    GA_TelbeTor_Events gaEvent;
    private bool once = false;
    private gameController gameControl;
    /// <summary>
    /// The enabled argument is ignored: readiness is re-checked from device support, and ready is
    /// never set back to false.
    /// </summary>
    public void OnReadyForRecording(bool enabled)
    {
        if ( Everyplay.IsSupported() ) {
			if ( Everyplay.IsRecordingSupported() )
            {
				ready = true;
            }
		}
    }

    public void OnUploadDidComplete(int videoId)
    {
        // The once flag limits the 200 reward and the share count to the first upload this
        // component hears about.
        if (!once)
        {
            once = true;
            finishGUI finishScript = GameObject.Find("GUI Camera").GetComponent<finishGUI>();
            // gameControl is assigned only outside the scenes excluded in Awake, so this path
            // needs one of the other scenes.
            gameControl.ControlloCondivisioni(1);
            finishScript.updateMoney(200);

            finishScript.everyplayOff = true;
            gaEvent.GA_Social("Everyplay", "ShareVideo");
        }
    }
    private void Awake()
    {
        Everyplay.SetDisableSingleCoreDevices(true);
        Everyplay.ReadyForRecording += OnReadyForRecording;
        Everyplay.UploadDidComplete += OnUploadDidComplete;

        if (Everyplay.IsSupported())
        {
            if (Everyplay.IsRecordingSupported())
            {
                ready = true;
            }
        }
        
        panInput = new Vector3[maxTouch];
        gaEvent = GameObject.Find("zGameControl").GetComponent<GA_TelbeTor_Events>();
        // These scenes have no gameController to fetch, so gameControl stays null there.
        if (Application.loadedLevelName != "garege_ascensore" && Application.loadedLevelName != "chooseTrack" && Application.loadedLevelName != "settings" && Application.loadedLevelName != "_Loader" && Application.loadedLevelName != "NetworkRoom")
        {
            gameControl = GameObject.Find("zGameControl").GetComponent<gameController>();
        }
    }

    
    public void VideoStart()
    {
        if (ready)
        {
            Everyplay.StartRecording();
        }
    }
    public void VideoStop()
    {
        if (ready)
        {
            Everyplay.StopRecording();
        }
    }
    public void VideoShow(string name, string money, string pos)
    {
        //AGGIUNGERE METADATI
        Everyplay.SetMetadata("money", money);
        Everyplay.SetMetadata("name", name);
        Everyplay.SetMetadata("position", pos);
        
        Everyplay.ShowSharingModal();

    }
}
