// Stand-in for the Everyplay replay plugin: nothing is captured. Recording is supported and ready at
// once (a ReadyForRecording subscriber is called with true when it subscribes). StartRecording /
// StopRecording keep the state; ShowSharingModal stands for the user sharing the last recorded
// session: if a session was recorded (started and stopped), its upload completes at once and
// UploadDidComplete fires with a new video id; with nothing recorded, nothing is shared.
// State resets with the world; handlers of destroyed scripts are not called.
using System.Collections.Generic;
using UnityEngine;

public static class Everyplay
{
    public delegate void ReadyForRecordingDelegate(bool enabled);
    public delegate void UploadDidCompleteDelegate(int videoId);

    static EveryplayState S { get { return PluginState.Get<EveryplayState>(); } }

    public static event ReadyForRecordingDelegate ReadyForRecording
    {
        add { S.readyForRecording += value; if (PluginState.Alive(value)) value(true); }
        remove { S.readyForRecording -= value; }
    }
    public static event UploadDidCompleteDelegate UploadDidComplete
    {
        add { S.uploadDidComplete += value; }
        remove { S.uploadDidComplete -= value; }
    }

    public static bool IsSupported() { return true; }
    public static bool IsRecordingSupported() { return true; }
    public static bool IsSingleCoreDevice() { return false; }
    public static void SetDisableSingleCoreDevices(bool disable) { S.disableSingleCore = disable; }

    public static bool IsRecording() { return S.recording; }
    public static void StartRecording() { S.recording = true; S.metadata.Clear(); Debug.Log("Everyplay: start recording"); }
    public static void StopRecording()
    {
        if (!S.recording) return;
        S.recording = false;
        S.hasSession = true;
        Debug.Log("Everyplay: stop recording");
    }

    public static void SetMetadata(string key, object value) { S.metadata[key] = value; }
    /// <summary>Host view: the metadata set for the current session.</summary>
    public static Dictionary<string, object> Metadata { get { return S.metadata; } }

    public static void ShowSharingModal()
    {
        var s = S;
        if (!s.hasSession) { Debug.Log("Everyplay: sharing modal, nothing recorded"); return; }
        int id = ++s.lastVideoId;
        Debug.Log("Everyplay: video " + id + " shared");
        foreach (var h in PluginState.Live(s.uploadDidComplete)) h(id);
    }
}

internal class EveryplayState : MonoBehaviour
{
    public bool recording, hasSession, disableSingleCore;
    public int lastVideoId;
    public readonly Dictionary<string, object> metadata = new Dictionary<string, object>();
    public Everyplay.ReadyForRecordingDelegate readyForRecording;
    public Everyplay.UploadDidCompleteDelegate uploadDidComplete;
}
