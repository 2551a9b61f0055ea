// Stand-in for UnityEngine.Transform: the parent/child tree and a plain position, rotation and
// scale (a child's position is its parent's position plus its local offset).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Vector3 localPosition { get; set; }
        /// <summary>
        /// For a child this is the rotation relative to its parent, since WorldRotation composes
        /// it; in Unity, rotation is the world rotation.
        /// </summary>
        public Quaternion rotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);

        public Transform parent { get { return parentTransform; } set { SetParent(value); } }

        public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }

        /// <summary>
        /// localPosition is kept, so the world position moves with the new parent; Unity's
        /// SetParent keeps the world position by default.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (newParent != null) newParent.children.Add(this);
        }

        /// <summary>The parent's position plus the local offset, turned and scaled as the parent is.</summary>
        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.position + parentTransform.WorldRotation * Scaled(localPosition, parentTransform.LossyScale, false); }
            set
            {
                if (parentTransform == null) { localPosition = value; return; }
                Quaternion r = parentTransform.WorldRotation;
                Vector3 d = new Quaternion(-r.x, -r.y, -r.z, r.w) * (value - parentTransform.position);
                localPosition = Scaled(d, parentTransform.LossyScale, true);
            }
        }

        internal Quaternion WorldRotation { get { return parentTransform == null ? rotation : parentTransform.WorldRotation * rotation; } }

        internal Vector3 LossyScale { get { return parentTransform == null ? localScale : Scaled(localScale, parentTransform.LossyScale, false); } }

        static Vector3 Scaled(Vector3 v, Vector3 s, bool divide)
        {
            return divide ? new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z)
                : new Vector3(v.x * s.x, v.y * s.y, v.z * s.z);
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value.x, value.y, value.z); } }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) { return children[index]; }

        public void SetAsLastSibling()
        {
            if (parentTransform == null) return;
            parentTransform.children.Remove(this);
            parentTransform.children.Add(this);
        }

        public void Rotate(Vector3 eulers) { rotation = rotation * Quaternion.Euler(eulers.x, eulers.y, eulers.z); }

        public void LookAt(Transform target)
        {
            Vector3 d = target.position - position;
            float yaw = Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg;
            float pitch = -Mathf.Atan2(d.y, Mathf.Sqrt(d.x * d.x + d.z * d.z)) * Mathf.Rad2Deg;
            rotation = Quaternion.Euler(pitch, yaw, 0);
        }
    }
}
