// Stand-in for Unity's rigidbody simulation: gravity, velocity and spin, and coming to rest on a
// collider below. A body at rest is turned so that the face nearest the top (the child object
// whose direction from the body's centre points most upward) points straight up.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Each Step adds gravity, moves and spins every active rigidbody, then lifts it onto the first
    /// solid collider of another root that it overlaps and whose top is no higher than its own.
    /// Bounce (0.3) and damping (0.8) are fixed rather than set by Unity's physic materials, and
    /// contacts from the side are not resolved, unlike Unity.
    /// </summary>
    static class PhysicsWorld
    {
        const float Gravity = -9.81f;
        static readonly HashSet<Rigidbody> grounded = new HashSet<Rigidbody>();

        internal static void Reset() { grounded.Clear(); }

        /// <summary>Moves every body a step, against the scene's colliders.</summary>
        internal static void Step(float dt, List<Collider> colliders)
        {
            List<Collider> solids = colliders.Where(c => !c.isTrigger).ToList();
            foreach (Rigidbody body in EngineLoop.SceneObjects().Where(go => go.activeInHierarchy).SelectMany(go => go.GetComponents<Rigidbody>()).ToList())
            {
                Transform t = body.transform;
                if (body.useGravity) body.velocity = body.velocity + new Vector3(0, Gravity * dt, 0);
                t.position = t.position + body.velocity * dt;
                Vector3 w = body.angularVelocity * (dt * Mathf.Rad2Deg);
                if (w.magnitude > 0) t.rotation = Quaternion.Euler(w.x, w.y, w.z) * t.rotation;

                Collider own = body.GetComponent<Collider>();
                if (own == null || own.isTrigger) continue;
                Collider ground = solids.FirstOrDefault(c => c.transform.root != t.root && own.Overlaps(c) && c.Max.y <= own.Max.y);
                if (ground == null)
                {
                    grounded.Remove(body);
                    continue;
                }
                t.position = t.position + new Vector3(0, ground.Max.y - own.Min.y, 0);
                Vector3 v = body.velocity;
                float bounce = v.y < 0 ? -v.y * 0.3f : v.y;
                body.velocity = new Vector3(v.x * 0.8f, bounce < 0.5f ? 0 : bounce, v.z * 0.8f);
                body.angularVelocity = body.angularVelocity * 0.8f;
                if (grounded.Add(body)) Physics.Tell(body.gameObject, "OnCollisionEnter");
                if (body.velocity.magnitude < 0.05f && body.angularVelocity.magnitude < 0.05f)
                {
                    body.velocity = Vector3.zero;
                    body.angularVelocity = Vector3.zero;
                    Vector3 top = Vector3.zero;
                    for (int i = 0; i < t.childCount; i++)
                    {
                        Vector3 d = t.GetChild(i).position - t.position;
                        if (d.magnitude > 0 && (top.magnitude == 0 || d.y / d.magnitude > top.y / top.magnitude)) top = d;
                    }
                    if (top.magnitude > 0) t.rotation = TurnUp(top) * t.rotation;
                }
            }
        }

        /// <summary>The turn that points that direction straight up.</summary>
        static Quaternion TurnUp(Vector3 direction)
        {
            Vector3 f = direction * (1 / direction.magnitude);
            Vector3 axis = new Vector3(-f.z, 0, f.x);
            if (axis.magnitude < 1e-6f) return f.y > 0 ? Quaternion.identity : new Quaternion(1, 0, 0, 0);
            float half = (float)System.Math.Acos(Mathf.Max(-1, Mathf.Min(1, f.y))) / 2;
            axis = axis * (Mathf.Sin(half) / axis.magnitude);
            return new Quaternion(axis.x, axis.y, axis.z, Mathf.Cos(half));
        }
    }
}
