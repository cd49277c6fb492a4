// A plain stand-in for the Unity engine's physics: axis-aligned boxes, gravity, push-out, contact
// and trigger messages, ray and box casts. It is not the engine.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool isTrigger;
        /// <summary>
        /// Bounds are centred on transform.position and ignore rotation, whereas Unity's box
        /// colliders turn with the transform and honour their center offset.
        /// </summary>
        internal Vector3 Center => transform.position;
        internal virtual Vector3 Half => Vector3.zero;
        internal bool Live => !destroyed && gameObject.activeInHierarchy;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        internal override Vector3 Half
        {
            get
            {
                Vector3 s = transform.localScale;
                return new Vector3(size.x * Math.Abs(s.x), size.y * Math.Abs(s.y), size.z * Math.Abs(s.z)) * 0.5f;
            }
        }
    }

    /// <summary>Taken as the box around the sphere.</summary>
    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        /// <summary>
        /// Only localScale.x scales the radius; Unity uses the largest absolute scale axis.
        /// </summary>
        internal override Vector3 Half => Vector3.one * radius * Math.Abs(transform.localScale.x);
    }

    public class Rigidbody : Component
    {
        /// <summary>
        /// Simulate never reads angularVelocity or angularDrag, so bodies never spin in this stub,
        /// unlike Unity.
        /// </summary>
        public Vector3 velocity, angularVelocity;
        public float angularDrag;
        public bool isKinematic;
        public RigidbodyConstraints constraints;
        /// <summary>
        /// Moves the transform at once; Unity applies MovePosition during the next physics step.
        /// </summary>
        public void MovePosition(Vector3 position) => transform.position = position;
        internal bool Frozen(int axis) => (constraints & (RigidbodyConstraints)(2 << axis)) != 0;
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotation = 112
    }

    public class Collision
    {
        public Collider collider;
        public Transform transform => collider.transform;
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
        public Vector3 point;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        internal static List<Collider> colliders = new List<Collider>();
        internal static List<Rigidbody> bodies = new List<Rigidbody>();
        static bool[,] ignored = new bool[32, 32];
        static Dictionary<(int, int), (Collider, Collider)> contacts = new Dictionary<(int, int), (Collider, Collider)>();
        static Dictionary<(int, int), (Collider, Collider)> triggers = new Dictionary<(int, int), (Collider, Collider)>();
        const float touch = 0.01f;

        public static void IgnoreLayerCollision(int a, int b, bool ignore = true) => ignored[a, b] = ignored[b, a] = ignore;

        internal static void Reset()
        {
            colliders.Clear();
            bodies.Clear();
            contacts.Clear();
            triggers.Clear();
            ignored = new bool[32, 32];
            gravity = new Vector3(0, -9.81f, 0);
        }

        static float Gap(Collider a, Collider b, int axis) =>
            Math.Abs(a.Center[axis] - b.Center[axis]) - (a.Half[axis] + b.Half[axis]);

        static bool Collide(Collider a, Collider b) =>
            b.Live && a.gameObject != b.gameObject && !ignored[a.gameObject.layer, b.gameObject.layer];

        static IEnumerable<Rigidbody> Moving() =>
            bodies.ToList().Where(rb => !rb.destroyed && !rb.isKinematic && rb.gameObject.activeInHierarchy);

        static IEnumerable<Collider> Own(Rigidbody rb) => rb.gameObject.components.OfType<Collider>();

        /// <summary>One step: gravity and velocity move the bodies, which are pushed out of solid colliders
        /// along the shallowest free axis; then contact and trigger messages.</summary>
        internal static void Simulate(float dt)
        {
            foreach (Rigidbody rb in Moving())
            {
                Vector3 v = rb.velocity;
                v += gravity * dt;
                for (int i = 0; i < 3; i++) if (rb.Frozen(i)) v[i] = 0;
                rb.velocity = v;
                rb.transform.position += v * dt;
                foreach (Collider a in Own(rb).Where(c => !c.isTrigger).ToList())
                    foreach (Collider b in colliders.Where(c => !c.isTrigger && Collide(a, c)).ToList())
                    {
                        int axis = -1;
                        float depth = float.MaxValue;
                        for (int i = 0; i < 3; i++)
                        {
                            float gap = Gap(a, b, i);
                            if (gap >= -1e-4f) { axis = -1; break; }
                            if (!rb.Frozen(i) && -gap < depth) { depth = -gap; axis = i; }
                        }
                        if (axis < 0) continue;
                        Vector3 p = rb.transform.position;
                        p[axis] += a.Center[axis] < b.Center[axis] ? -depth : depth;
                        rb.transform.position = p;
                        v = rb.velocity;
                        v[axis] = 0;
                        rb.velocity = v;
                    }
            }

            var touching = new Dictionary<(int, int), (Collider, Collider)>();
            var inside = new Dictionary<(int, int), (Collider, Collider)>();
            foreach (Rigidbody rb in Moving())
                foreach (Collider a in Own(rb).ToList())
                    foreach (Collider b in colliders.Where(c => Collide(a, c)).ToList())
                    {
                        var key = a.id < b.id ? (a.id, b.id) : (b.id, a.id);
                        float[] gaps = { Gap(a, b, 0), Gap(a, b, 1), Gap(a, b, 2) };
                        if (a.isTrigger || b.isTrigger)
                        {
                            if (gaps.All(g => g < 0)) inside[key] = (a, b);
                        }
                        else if (gaps.All(g => g <= touch) && gaps.Count(g => g < -touch) >= 2) touching[key] = (a, b);
                    }

            foreach (var pair in touching.Where(p => !contacts.ContainsKey(p.Key)).ToList())
                Notify(pair.Value, "OnCollisionEnter", c => new Collision { collider = c });
            foreach (var pair in contacts.Where(p => !touching.ContainsKey(p.Key) && p.Value.Item1.Live && p.Value.Item2.Live).ToList())
                Notify(pair.Value, "OnCollisionExit", c => new Collision { collider = c });
            // Triggers get only enter messages here: no OnTriggerExit or OnTriggerStay, and no
            // OnCollisionStay either, all of which Unity sends.
            foreach (var pair in inside.Where(p => !triggers.ContainsKey(p.Key)).ToList())
                Notify(pair.Value, "OnTriggerEnter", c => c);
            contacts = touching;
            triggers = inside;
        }

        static void Notify((Collider, Collider) pair, string message, Func<Collider, object> arg)
        {
            foreach (MonoBehaviour mb in pair.Item1.gameObject.components.OfType<MonoBehaviour>().ToList())
                Host.Send(mb, message, arg(pair.Item2));
            foreach (MonoBehaviour mb in pair.Item2.gameObject.components.OfType<MonoBehaviour>().ToList())
                Host.Send(mb, message, arg(pair.Item1));
        }

        static RaycastHit[] Cast(Vector3 origin, Vector3 direction, Vector3 extents, float maxDistance, int layerMask, bool skipInside)
        {
            Vector3 d = direction.normalized;
            var hits = new List<RaycastHit>();
            if (d.Equals(Vector3.zero)) return hits.ToArray();
            foreach (Collider c in colliders.Where(c => c.Live && (layerMask & (1 << c.gameObject.layer)) != 0))
            {
                Vector3 o = c.Center, h = c.Half + extents;
                float tmin = 0, tmax = float.MaxValue;
                bool hit = true, inside = true;
                for (int i = 0; i < 3 && hit; i++)
                {
                    inside &= Math.Abs(origin[i] - o[i]) < h[i];
                    if (Math.Abs(d[i]) < 1e-8f) hit = Math.Abs(origin[i] - o[i]) <= h[i];
                    else
                    {
                        float t1 = (o[i] - h[i] - origin[i]) / d[i], t2 = (o[i] + h[i] - origin[i]) / d[i];
                        tmin = Math.Max(tmin, Math.Min(t1, t2));
                        tmax = Math.Min(tmax, Math.Max(t1, t2));
                        hit = tmin <= tmax;
                    }
                }
                // For a box cast that starts inside a collider, point is the start centre here,
                // where Unity returns the zero vector; the orientation that BoxCastAll takes never
                // reaches this method, so boxes are cast unrotated.
                if (hit && !(skipInside && inside) && tmin <= maxDistance)
                    hits.Add(new RaycastHit { collider = c, distance = tmin, point = origin + d * tmin });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit[] hits = RaycastAll(origin, direction, maxDistance, layerMask);
            hit = hits.FirstOrDefault();
            return hits.Length > 0;
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Cast(origin, direction, Vector3.zero, maxDistance, layerMask, true);

        /// <summary>Colliders that overlap the box at the start come first, at distance 0.</summary>
        public static RaycastHit[] BoxCastAll(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Cast(center, direction, halfExtents, maxDistance, layerMask, false);
    }
}
