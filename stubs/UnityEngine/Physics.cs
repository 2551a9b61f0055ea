// Stand-in for Unity's physics: sphere and box colliders, OverlapSphere, Raycast, trigger
// enter/exit between colliders, and a Rigidbody (see PhysicsWorld for the simulation step).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public struct LayerMask
    {
        public int value { get; set; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { value = intVal }; }
        public static implicit operator int(LayerMask mask) { return mask.value; }
    }

    public struct Ray
    {
        /// <summary>
        /// The direction is kept as given, unlike Unity, whose Ray normalizes it.
        /// </summary>
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
        public Vector3 origin { get; set; }
        public Vector3 direction { get; set; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public float distance { get; internal set; }
        public Vector3 point { get; internal set; }
    }

    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        internal bool Live { get { return enabled && !destroyed && gameObject.activeInHierarchy && !transform.root.gameObject.isPrefab; } }

        internal abstract Vector3 Min { get; }
        internal abstract Vector3 Max { get; }
        internal abstract Vector3 Closest(Vector3 p);
        internal abstract bool RayHit(Vector3 origin, Vector3 dir, out float distance);

        internal static float Scale(Transform t)
        {
            Vector3 s = t.LossyScale;
            return Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
        }

        internal bool Overlaps(Collider other)
        {
            if (other is SphereCollider s) return (s.WorldCenter - Closest(s.WorldCenter)).magnitude <= s.WorldRadius;
            if (this is SphereCollider) return other.Overlaps(this);
            return Min.x <= other.Max.x && Max.x >= other.Min.x && Min.y <= other.Max.y && Max.y >= other.Min.y && Min.z <= other.Max.z && Max.z >= other.Min.z;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        /// <summary>
        /// The center offset is added in world space, neither scaled nor turned, unlike Unity,
        /// where center is local to the transform.
        /// </summary>
        internal Vector3 WorldCenter { get { return transform.position + center; } }
        internal float WorldRadius { get { return radius * Scale(transform); } }
        internal override Vector3 Min { get { return WorldCenter - new Vector3(1, 1, 1) * WorldRadius; } }
        internal override Vector3 Max { get { return WorldCenter + new Vector3(1, 1, 1) * WorldRadius; } }

        internal override Vector3 Closest(Vector3 p)
        {
            Vector3 d = p - WorldCenter;
            float m = d.magnitude;
            return m <= WorldRadius ? p : WorldCenter + d * (WorldRadius / m);
        }

        internal override bool RayHit(Vector3 origin, Vector3 dir, out float distance)
        {
            Vector3 oc = origin - WorldCenter;
            float b = Vector3.Dot(oc, dir), c = Vector3.Dot(oc, oc) - WorldRadius * WorldRadius;
            float disc = b * b - c;
            distance = -b - Mathf.Sqrt(disc);
            return c > 0 && disc >= 0 && distance >= 0;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = new Vector3(1, 1, 1);

        Vector3 Half
        {
            get
            {
                Vector3 s = transform.LossyScale;
                return new Vector3(size.x * Mathf.Abs(s.x), size.y * Mathf.Abs(s.y), size.z * Mathf.Abs(s.z)) * 0.5f;
            }
        }
        /// <summary>
        /// The box stays aligned with the world axes and its center is not scaled, unlike Unity,
        /// whose box collider turns and scales with its transform.
        /// </summary>
        internal override Vector3 Min { get { return transform.position + center - Half; } }
        internal override Vector3 Max { get { return transform.position + center + Half; } }

        internal override Vector3 Closest(Vector3 p)
        {
            Vector3 min = Min, max = Max;
            return new Vector3(Clamp(p.x, min.x, max.x), Clamp(p.y, min.y, max.y), Clamp(p.z, min.z, max.z));
        }

        static float Clamp(float v, float lo, float hi) { return v < lo ? lo : v > hi ? hi : v; }

        internal override bool RayHit(Vector3 origin, Vector3 dir, out float distance)
        {
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            float[] o = { origin.x, origin.y, origin.z }, d = { dir.x, dir.y, dir.z };
            Vector3 mn = Min, mx = Max;
            float[] lo = { mn.x, mn.y, mn.z }, hi = { mx.x, mx.y, mx.z };
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-6f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) { distance = 0; return false; }
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            distance = near;
            return near > 0 && near <= far;
        }
    }

    public static class Physics
    {
        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction == QueryTriggerInteraction.Ignore);
        }

        /// <summary>
        /// Trigger enter and exit between overlapping colliders, at least one of them a trigger;
        /// colliders of one hierarchy (one body) do not meet.
        /// </summary>
        internal static void Simulate(float deltaTime)
        {
            List<Collider> all = Colliders().ToList();
            PhysicsWorld.Step(deltaTime, all);
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider a = all[i], b = all[j];
                    // No Rigidbody is needed for a trigger pair and no OnTriggerStay is sent,
                    // unlike Unity, which needs a Rigidbody on one side and sends OnTriggerStay
                    // each step.
                    if ((a.isTrigger || b.isTrigger) && a.transform.root != b.transform.root && a.Overlaps(b)) now.Add((a, b));
                }
            foreach ((Collider a, Collider b) in now.Where(p => !touching.Contains(p)).ToList())
            {
                Tell(a.gameObject, "OnTriggerEnter", b);
                Tell(b.gameObject, "OnTriggerEnter", a);
            }
            foreach ((Collider a, Collider b) in touching.Where(p => !now.Contains(p) && p.Item1.Live && p.Item2.Live).ToList())
            {
                Tell(a.gameObject, "OnTriggerExit", b);
                Tell(b.gameObject, "OnTriggerExit", a);
            }
            touching.Clear();
            touching.UnionWith(now);
        }

        internal static void Reset() { touching.Clear(); }

        internal static void Tell(GameObject go, string message, params object[] args)
        {
            foreach (MonoBehaviour script in go.GetComponents<MonoBehaviour>())
                if (script.started || script.awoken) EngineLoop.Send(script, message, args);
        }

        internal static IEnumerable<Collider> Colliders()
        {
            return EngineLoop.SceneObjects().SelectMany(go => go.GetComponents<Collider>()).Where(c => c.Live).ToList();
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            return Colliders().Where(c => (c.Closest(position) - position).magnitude <= radius).ToArray();
        }

        /// <summary>The nearest collider the ray enters; one it starts inside is not hit.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Raycast(origin, direction, out hitInfo, maxDistance, layerMask, false);
        }

        static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, bool ignoreTriggers)
        {
            hitInfo = new RaycastHit();
            Vector3 dir = direction * (1 / direction.magnitude);
            float best = maxDistance;
            // layerMask is never read, so any live collider can be hit, unlike Unity, which tests
            // only colliders on layers in the mask.
            foreach (Collider c in Colliders())
                if (!(ignoreTriggers && c.isTrigger) && c.RayHit(origin, dir, out float d) && d <= best)
                {
                    best = d;
                    hitInfo = new RaycastHit { collider = c, distance = d, point = origin + dir * d };
                }
            return hitInfo.collider != null;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool useGravity { get; set; } = true;

        public void AddForce(Vector3 force, ForceMode mode)
        {
            // Velocity changes at once, with mass taken as 1 and Time.deltaTime as the step for
            // Force and Acceleration. Unity adds the force during its next physics step and
            // divides Force and Impulse by the body's mass.
            velocity = velocity + force * (mode == ForceMode.Force || mode == ForceMode.Acceleration ? Time.deltaTime : 1f);
        }

        public void AddTorque(Vector3 torque, ForceMode mode)
        {
            angularVelocity = angularVelocity + torque * (mode == ForceMode.Force || mode == ForceMode.Acceleration ? Time.deltaTime : 1f);
        }
    }
}
