// Stand-in for the engine's physics types (Collider, BoxCollider, SphereCollider, CapsuleCollider, MeshCollider, Rigidbody, Physics, LayerMask): no simulation; rays hit the colliders that exist.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        private bool _enabled = true;

        public bool enabled { get { return _enabled; } set { _enabled = value; } }
        public bool isTrigger { get; set; }

        /// <summary>The world-space box the collider covers.</summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        internal virtual bool Raycast(Ray ray, out float distance)
        {
            distance = 0f;
            return false;
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            float d;
            hitInfo = new RaycastHit();
            if (!Raycast(ray, out d) || d > maxDistance) return false;
            hitInfo = new RaycastHit { _collider = this, distance = d, point = ray.GetPoint(d) };
            return true;
        }

        /// <summary>A ray against a box given in the collider's local space (center and size), through the transform.</summary>
        internal bool RaycastLocalBox(Ray ray, Vector3 center, Vector3 size, out float distance)
        {
            Transform t = transform;
            Matrix4x4 toLocal = t.worldToLocalMatrix;
            Vector3 o = toLocal.MultiplyPoint3x4(ray.origin);
            Vector3 d = toLocal.MultiplyVector(ray.direction);
            Bounds b = new Bounds(center, size);
            float localDistance;
            distance = 0f;
            if (d.sqrMagnitude == 0f) return false;
            // A ray that starts inside the box hits here at distance 0; Unity's physics raycasts
            // do not report colliders the ray starts inside.
            if (!b.IntersectRay(new Ray(o, d), out localDistance)) return false;
            Vector3 localHit = o + d.normalized * localDistance;
            Vector3 worldHit = t.TransformPoint(localHit);
            distance = Vector3.Distance(ray.origin, worldHit);
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public override Bounds bounds { get { Vector3 s = transform.lossyScale; return new Bounds(transform.TransformPoint(center), Vector3.Scale(size, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)))); } }
        internal override bool Raycast(Ray ray, out float distance) => RaycastLocalBox(ray, center, size, out distance);
    }

    /// <summary>Hit as the box around the capsule (its radius across, its height along its direction axis).</summary>
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;

        private Vector3 LocalSize
        {
            get
            {
                Vector3 s = Vector3.one * radius * 2f;
                s[direction] = Math.Max(height, radius * 2f);
                return s;
            }
        }

        public override Bounds bounds { get { Vector3 s = transform.lossyScale; return new Bounds(transform.TransformPoint(center), Vector3.Scale(LocalSize, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)))); } }
        internal override bool Raycast(Ray ray, out float distance) => RaycastLocalBox(ray, center, LocalSize, out distance);
    }

    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
    }

    public struct LayerMask
    {
        private static readonly string[] s_names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        private int _mask;

        public int value { get { return _mask; } set { _mask = value; } }

        public static implicit operator LayerMask(int intVal) => new LayerMask { _mask = intVal };

        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < s_names.Length; i++) if (s_names[i].Length > 0 && s_names[i] == layerName) return i;
            return -1;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;

        /// <summary>Every hit of the ray against the enabled colliders of active objects in the mask, nearest first.</summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (GameObject g in Engine.LiveObjects())
            {
                if (!g.activeInHierarchy || ((1 << g.layer) & layerMask) == 0) continue;
                foreach (Component c in g._components)
                {
                    Collider col = c as Collider;
                    if ((object)col == null || !col.enabled || col._destroyed) continue;
                    RaycastHit hit;
                    if (col.Raycast(ray, out hit, maxDistance)) hits.Add(hit);
                }
            }
            // This stub sorts hits nearest first; Unity's RaycastAll returns hits in no set order.
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }
    }
}
