// Stand-in for the Swift Shadows plugin (SwiftShadow component, IxdaRen.SwiftShadows.SS_ShadowManager):
// nothing is drawn. An enabled SwiftShadow registers with the manager; the manager, told before each
// camera culls (SS_CameraEvents.OnPreCull), records the camera and how many shadows it would draw
// (registered, enabled, active). The manager is made on demand, so it is never reported destroyed,
// and it resets with the world.
using System.Collections.Generic;
using UnityEngine;

public class SwiftShadow : MonoBehaviour
{
    void OnEnable() { IxdaRen.SwiftShadows.SS_ShadowManager.Instance.RegisterShadow(this); }
    void OnDisable()
    {
        var manager = PluginState.Find<IxdaRen.SwiftShadows.SS_ShadowManager>();
        if (manager != null) manager.UnregisterShadow(this);
    }
}

namespace IxdaRen.SwiftShadows
{
    public class SS_ShadowManager : MonoBehaviour
    {
        public static SS_ShadowManager Instance { get { return PluginState.Get<SS_ShadowManager>(); } }
        public static bool IsDestroyed { get { return false; } }

        public readonly List<SwiftShadow> Shadows = new List<SwiftShadow>();
        public Camera LastCamera;
        public int PreCullCount, VisibleShadowCount;

        public void RegisterShadow(SwiftShadow shadow) { if (!Shadows.Contains(shadow)) Shadows.Add(shadow); }
        public void UnregisterShadow(SwiftShadow shadow) { Shadows.Remove(shadow); }

        public void OnCameraPreCull(Camera camera)
        {
            Shadows.RemoveAll(s => PluginState.Gone(s));
            LastCamera = camera;
            PreCullCount++;
            VisibleShadowCount = Shadows.FindAll(s => s.enabled && s.gameObject.activeInHierarchy).Count;
        }
    }
}
