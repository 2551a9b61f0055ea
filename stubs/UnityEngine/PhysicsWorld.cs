// Stand-in for Unity's rigidbody simulation: gravity, velocity and spin, and coming to rest on a
// collider below. A body at rest is turned so that one of its faces points straight up.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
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
                    Vector3 e = t.eulerAngles;
                    t.eulerAngles = new Vector3(Snap(e.x), e.y, Snap(e.z));
                }
            }
        }

        static float Snap(float angle) { return (float)System.Math.Round(angle / 90f) * 90f; }
    }
}
