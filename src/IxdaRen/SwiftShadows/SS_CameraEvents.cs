/*
 * Each time the camera on this object is about to cull, it is passed to SS_ShadowManager.Instance,
 * unless the manager reports itself destroyed. The camera is fetched once in Start.
 */
using IxdaRen.Internal.SwiftShadows;
using UnityEngine;

namespace IxdaRen.SwiftShadows {
    public class SS_CameraEvents : MonoBehaviour {
        private Camera _camera;

        private void Start() {
            _camera = gameObject.GetComponent<Camera>();
        }

        private void OnPreCull() {
            if (!SS_ShadowManager.IsDestroyed) {
                SS_ShadowManager.Instance.OnCameraPreCull(_camera);
            }
        }
    }
}
