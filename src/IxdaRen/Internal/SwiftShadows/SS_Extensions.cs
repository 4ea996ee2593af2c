using UnityEngine;

namespace IxdaRen.Internal.SwiftShadows {
    public static class SS_Extensions {
        public static void SetActive(GameObject go, bool active) {
            go.SetActive(active);
        }

        public static bool IsActiveInHierarchy(GameObject gameObject) {
#if UNITY_3_5
            return gameObject.activeInHierarchy && gameObject.active;
#else
            return gameObject.activeInHierarchy;
#endif
        }
    }
}
