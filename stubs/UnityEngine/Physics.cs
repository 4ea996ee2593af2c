// Stand-in for the Unity 4 engine (UnityEngine): plain physics, not a physics engine.
// Rigidbodies integrate velocity and forces; wheel colliders push their body forward by
// motorTorque while they stand on ground (a body with no wheel on the ground falls); colliders are
// boxes (or spheres) for raycasts, trigger enter/exit (a rigidbody on one side, layer pairs the
// project ignores left out) and OnMouseDown.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
    [Flags] public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126 }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity, centerOfMass;
        public float mass = 1f, drag, angularDrag = 0.05f;
        public bool isKinematic, useGravity = true, detectCollisions = true;
        public RigidbodyConstraints constraints;
        internal Vector3 force;
        public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: force += f; break;
                case ForceMode.Acceleration: force += f * mass; break;
                case ForceMode.Impulse: velocity += f / mass; break;
                default: velocity += f; break;
            }
        }
        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddForce(new Vector3(x, y, z), mode); }
        public void AddRelativeForce(Vector3 f, ForceMode mode = ForceMode.Force) { AddForce(transform.TransformDirection(f), mode); }
        /// <summary>
        /// The position is ignored, while Unity would also add the torque that comes from its
        /// offset to the centre of mass.
        /// </summary>
        public void AddForceAtPosition(Vector3 f, Vector3 position, ForceMode mode = ForceMode.Force) { AddForce(f, mode); }
        /// <summary>
        /// Unlike Unity, torque is divided by mass rather than applied through the inertia tensor.
        /// </summary>
        public void AddTorque(Vector3 t, ForceMode mode = ForceMode.Force) { angularVelocity += t / mass * (mode == ForceMode.Force ? Time.deltaTime : 1f); }
        public void MovePosition(Vector3 p) { transform.position = p; }
        public void MoveRotation(Quaternion r) { transform.rotation = r; }
        /// <summary>
        /// Unlike Unity, nothing stays asleep: this only zeroes the velocities, and the next Step
        /// integrates forces and gravity again.
        /// </summary>
        public void Sleep() { velocity = angularVelocity = Vector3.zero; }
        public void WakeUp() { }
        public Vector3 worldCenterOfMass { get { return transform.TransformPoint(centerOfMass); } }
    }

    public class Collider : Component
    {
        public bool enabled = true, isTrigger;
        public Material material;
        public Rigidbody attachedRigidbody { get { for (Transform t = transform; t != null; t = t.parent) { var r = t.GetComponent<Rigidbody>(); if (r != null) return r; } return null; } }
        internal virtual Vector3 HalfSize { get { return Vector3.one * 0.5f; } }
        internal virtual Vector3 Center { get { return Vector3.zero; } }
        public Bounds bounds
        {
            get
            {
                Vector3 c = transform.TransformPoint(Center), h = Vector3.Scale(HalfSize, transform.lossyScale), e = Vector3.zero;
                Quaternion r = transform.rotation;
                foreach (Vector3 axis in new[] { r * new Vector3(h.x, 0, 0), r * new Vector3(0, h.y, 0), r * new Vector3(0, 0, h.z) })
                    e += new Vector3(Mathf.Abs(axis.x), Mathf.Abs(axis.y), Mathf.Abs(axis.z));
                return new Bounds(c, e * 2f);
            }
        }
        /// <summary>
        /// Tests the world axis-aligned bounds rather than the oriented shape as Unity does, and
        /// leaves hit.normal at zero.
        /// </summary>
        public bool Raycast(Ray ray, out RaycastHit hit, float distance)
        {
            hit = new RaycastHit();
            Bounds b = bounds;
            float tmin = 0f, tmax = distance;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i], lo = b.min[i], hi = b.max[i];
                if (Mathf.Abs(d) < 1e-8f) { if (o < lo || o > hi) return false; continue; }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                tmin = Mathf.Max(tmin, t1); tmax = Mathf.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            hit.collider = this; hit.distance = tmin; hit.point = ray.GetPoint(tmin);
            return true;
        }
    }
    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        internal override Vector3 HalfSize { get { return size * 0.5f; } }
        internal override Vector3 Center { get { return center; } }
    }
    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        /// <summary>
        /// The sphere is a cube of side 2·radius here, unlike Unity's true sphere.
        /// </summary>
        internal override Vector3 HalfSize { get { return Vector3.one * radius; } }
        internal override Vector3 Center { get { return center; } }
    }
    /// <summary>
    /// height is unused, so a capsule acts as that box, and a MeshCollider ignores its mesh and is
    /// a unit box.
    /// </summary>
    public class CapsuleCollider : SphereCollider { public float height = 2f; }
    public class MeshCollider : Collider { public Mesh sharedMesh; public bool convex; }

    public struct WheelFrictionCurve
    {
        public float extremumSlip, extremumValue, asymptoteSlip, asymptoteValue, stiffness;
    }
    public struct WheelHit
    {
        public Vector3 point, normal, forwardDir, sidewaysDir;
        public float force, forwardSlip, sidewaysSlip;
        public Collider collider;
    }
    public class WheelCollider : Collider
    {
        public Vector3 center;
        /// <summary>
        /// Only radius, suspensionDistance and motorTorque act in Step, while brakeTorque,
        /// steerAngle, mass and the friction curves do nothing, unlike Unity.
        /// </summary>
        public float radius = 0.5f, suspensionDistance = 0.1f, mass = 1f, motorTorque, brakeTorque, steerAngle, rpm;
        public WheelFrictionCurve forwardFriction, sidewaysFriction;
        internal bool grounded;
        public bool isGrounded { get { return enabled && grounded; } }
        public bool GetGroundHit(out WheelHit hit)
        {
            // Unlike Unity, the collider stays null, force and forwardSlip stay zero, and
            // sidewaysSlip is just the velocity along right divided by 10.
            hit = new WheelHit { point = transform.position - transform.up * radius, normal = transform.up, forwardDir = transform.forward, sidewaysDir = transform.right };
            Rigidbody body = attachedRigidbody;
            if (body != null) hit.sidewaysSlip = Vector3.Dot(body.velocity, transform.right) / 10f;
            return isGrounded;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Transform transform { get { return collider == null ? null : collider.transform; } }
        public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        static readonly HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();
        static readonly HashSet<int> ignoredLayers = new HashSet<int>();

        internal static void Reset() { touching.Clear(); ignoredLayers.Clear(); gravity = new Vector3(0f, -9.81f, 0f); }

        /// <summary>The layer collision matrix of the project's physics settings.</summary>
        public static void IgnoreLayerCollision(int layer1, int layer2) { ignoredLayers.Add(Pair(layer1, layer2)); }
        static int Pair(int layer1, int layer2) { return Math.Min(layer1, layer2) * 32 + Math.Max(layer1, layer2); }
        static bool Ignored(Collider a, Collider b) { return ignoredLayers.Contains(Pair(a.gameObject.layer, b.gameObject.layer)); }

        static IEnumerable<Collider> Colliders()
        {
            return Host.SceneComponents(typeof(Collider)).Cast<Collider>().Where(c => c.enabled);
        }

        /// <summary>
        /// Triggers are always skipped, and the default mask -1 includes the Ignore Raycast layer
        /// that Unity's default mask leaves out.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hit, float distance = Mathf.Infinity, int layerMask = -1)
        {
            hit = new RaycastHit();
            bool found = false;
            foreach (var c in Colliders())
            {
                if (c.isTrigger || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                RaycastHit h;
                if (c.Raycast(ray, out h, distance) && (!found || h.distance < hit.distance)) { hit = h; found = true; }
            }
            return found;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance = Mathf.Infinity, int layerMask = -1)
        {
            return Raycast(new Ray(origin, direction), out hit, distance, layerMask);
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = -1)
        {
            RaycastHit h; return Raycast(new Ray(origin, direction), out h, distance, layerMask);
        }

        /// <summary>OnMouseDown to the scripts on the collider under a mouse press (taps count as presses), seen from the main camera.</summary>
        internal static void MouseEvents()
        {
            Camera cam = Camera.main;
            RaycastHit hit;
            if (!Input.GetMouseButtonDown(0) || cam == null || !Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, cam.cullingMask)) return;
            foreach (var mb in hit.collider.GetComponents<MonoBehaviour>()) if (mb.enabled) Host.Send(mb, "OnMouseDown");
        }

        /// <summary>
        /// Unlike Unity, solid bodies never collide, no OnCollision or OnTriggerStay message is
        /// sent, angular drag and rotation freezes are ignored, and gravity stops while any wheel
        /// is grounded.
        /// </summary>
        internal static void Step(float dt)
        {
            foreach (Rigidbody b in Host.SceneComponents(typeof(Rigidbody)).Cast<Rigidbody>().ToArray())
            {
                if (b.isKinematic) { b.force = Vector3.zero; continue; }
                var wheels = b.GetComponentsInChildren<WheelCollider>();
                foreach (var w in wheels) w.grounded = OnGround(w, b);
                bool standing = wheels.Any(w => w.isGrounded);
                foreach (var w in wheels)
                    if (w.isGrounded && w.radius > 0f) b.force += b.transform.forward * (w.motorTorque / w.radius);
                Vector3 acc = b.force / b.mass + (b.useGravity && !standing ? gravity : Vector3.zero);
                b.velocity = (b.velocity + acc * dt) * Mathf.Clamp01(1f - b.drag * dt);
                if (standing && b.velocity.y < 0f) b.velocity = new Vector3(b.velocity.x, 0f, b.velocity.z);
                b.force = Vector3.zero;
                var c = b.constraints;
                b.velocity = new Vector3((c & RigidbodyConstraints.FreezePositionX) != 0 ? 0f : b.velocity.x, (c & RigidbodyConstraints.FreezePositionY) != 0 ? 0f : b.velocity.y, (c & RigidbodyConstraints.FreezePositionZ) != 0 ? 0f : b.velocity.z);
                b.transform.position += b.velocity * dt;
                if (b.angularVelocity != Vector3.zero)
                    b.transform.rotation = Quaternion.Euler(b.angularVelocity * Mathf.Rad2Deg * dt) * b.transform.rotation;
                float forward = Vector3.Dot(b.velocity, b.transform.forward);
                foreach (var w in wheels) w.rpm = w.radius > 0f ? forward / (2f * Mathf.PI * w.radius) * 60f : 0f;
            }
            var all = Colliders().ToArray();
            var now = new HashSet<KeyValuePair<Collider, Collider>>();
            for (int i = 0; i < all.Length; i++)
                for (int j = i + 1; j < all.Length; j++)
                {
                    Collider a = all[i], c = all[j];
                    if (!(a.isTrigger || c.isTrigger) || a.attachedRigidbody == c.attachedRigidbody || Ignored(a, c)) continue;
                    if (a.bounds.Intersects(c.bounds)) now.Add(new KeyValuePair<Collider, Collider>(a, c));
                }
            foreach (var p in now) if (!touching.Contains(p)) Notify(p, "OnTriggerEnter");
            foreach (var p in touching.ToArray())
                if (!now.Contains(p)) { if (p.Key != null && p.Value != null) Notify(p, "OnTriggerExit"); }
            touching.Clear();
            touching.UnionWith(now);
        }

        /// <summary>Ground under a wheel: a solid collider of another body within its radius and suspension.</summary>
        static bool OnGround(WheelCollider w, Rigidbody body)
        {
            var ray = new Ray(w.transform.position, -w.transform.up);
            RaycastHit h;
            return Colliders().Any(c => !c.isTrigger && !(c is WheelCollider) && c.attachedRigidbody != body && !Ignored(c, w)
                && c.Raycast(ray, out h, w.radius + w.suspensionDistance));
        }

        static void Notify(KeyValuePair<Collider, Collider> p, string message)
        {
            Send(p.Key, p.Value, message);
            if (p.Key != null && p.Value != null) Send(p.Value, p.Key, message);
        }
        static void Send(Collider self, Collider other, string message)
        {
            if (self == null || other == null) return;
            var targets = new List<GameObject> { self.gameObject };
            Rigidbody body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject) targets.Add(body.gameObject);
            foreach (var go in targets)
                foreach (var mb in go.GetComponents<MonoBehaviour>())
                    if (mb.enabled && go.activeInHierarchy) Host.Send(mb, message, other);
        }
    }

    public class NavMeshPath
    {
        public Vector3[] corners = new Vector3[0];
        public void ClearCorners() { corners = new Vector3[0]; }
    }
    public static class NavMesh
    {
        /// <summary>
        /// This always returns true with a straight line from source to target, ignoring
        /// passableMask and the NavMesh, unlike Unity.
        /// </summary>
        public static bool CalculatePath(Vector3 source, Vector3 target, int passableMask, NavMeshPath path)
        {
            path.corners = new[] { source, target };
            return true;
        }
    }
}

namespace UnityEngine
{
    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 extents { get { return size * 0.5f; } }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }
        public bool Intersects(Bounds b)
        {
            return min.x <= b.max.x && max.x >= b.min.x && min.y <= b.max.y && max.y >= b.min.y && min.z <= b.max.z && max.z >= b.min.z;
        }
        public bool Contains(Vector3 p) { return p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y && p.z >= min.z && p.z <= max.z; }
    }
}
