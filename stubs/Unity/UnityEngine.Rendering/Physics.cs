// Stand-in for Unity's colliders, Physics.RaycastAll and RaycastHit (the engine can't be had here): no
// physics engine, but a ray really is tested against each active collider's shape: boxes and mesh bounds
// in the collider's own (rotated, scaled) frame, spheres as spheres. A collider added beside a MeshFilter
// fits that mesh, as Unity fits it when it is added.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        public bool isTrigger { get; set; }

        internal virtual Bounds LocalBounds()
        {
            return new Bounds(Vector3.zero, Vector3.zero);
        }

        // Entry point of the ray into the collider; false when missed or when the ray starts inside it, as
        // Unity's raycasts do not report colliders they start in.
        internal virtual bool Raycast(Ray ray, out Vector3 point, out float distance)
        {
            Matrix4x4 toLocal = transform.worldToLocalMatrix;
            Vector3 localOrigin = toLocal.MultiplyPoint3x4(ray.origin);
            Vector3 localDir = toLocal.MultiplyPoint3x4(ray.origin + ray.direction) - localOrigin;
            point = Vector3.zero;
            distance = 0f;
            if (float.IsNaN(localOrigin.x + localOrigin.y + localOrigin.z + localDir.x + localDir.y + localDir.z))
                return false;
            var localRay = new Ray(localOrigin, localDir);
            if (!LocalBounds().IntersectRay(localRay, out float enter) || enter < 0f)
                return false;
            point = transform.localToWorldMatrix.MultiplyPoint3x4(localRay.GetPoint(enter));
            distance = Vector3.Dot(point - ray.origin, ray.direction);
            return true;
        }

        internal Mesh FilterMesh()
        {
            MeshFilter filter = GetComponent<MeshFilter>();
            return filter != null ? filter.sharedMesh : null;
        }
    }

    public class BoxCollider : Collider
    {
        private bool m_Fitted;
        private Vector3 m_Center;
        private Vector3 m_Size;

        public Vector3 center
        {
            get { Fit(); return m_Center; }
            set { Fit(); m_Center = value; }
        }

        public Vector3 size
        {
            get { Fit(); return m_Size; }
            set { Fit(); m_Size = value; }
        }

        internal override Bounds LocalBounds()
        {
            return new Bounds(center, size);
        }

        /// <summary>
        /// The fit happens on the first read or write of center or size, not when the collider is
        /// added, so it takes the mesh as it is at that moment. Unity fits the box to the mesh when
        /// the component is added. The sphere and mesh colliders' Fit work the same lazy way.
        /// </summary>
        private void Fit()
        {
            if (m_Fitted)
                return;
            m_Fitted = true;
            Mesh mesh = FilterMesh();
            m_Center = mesh != null ? mesh.bounds.center : Vector3.zero;
            m_Size = mesh != null ? mesh.bounds.size : Vector3.one;
        }
    }

    public class SphereCollider : Collider
    {
        private bool m_Fitted;
        private Vector3 m_Center;
        private float m_Radius;

        public Vector3 center
        {
            get { Fit(); return m_Center; }
            set { Fit(); m_Center = value; }
        }

        public float radius
        {
            get { Fit(); return m_Radius; }
            set { Fit(); m_Radius = value; }
        }

        internal override Bounds LocalBounds()
        {
            return new Bounds(center, Vector3.one * (2f * radius));
        }

        internal override bool Raycast(Ray ray, out Vector3 point, out float distance)
        {
            Vector3 scale = transform.lossyScale;
            float r = radius * Math.Max(Math.Abs(scale.x), Math.Max(Math.Abs(scale.y), Math.Abs(scale.z)));
            Vector3 c = transform.localToWorldMatrix.MultiplyPoint3x4(center);
            Vector3 m = ray.origin - c;
            float b = Vector3.Dot(m, ray.direction);
            float k = Vector3.Dot(m, m) - r * r;
            point = Vector3.zero;
            distance = 0f;
            float disc = b * b - k;
            if (k > 0f && b > 0f || disc < 0f)
                return false;
            distance = -b - (float)Math.Sqrt(disc);
            if (distance < 0f)
                return false;
            point = ray.GetPoint(distance);
            return true;
        }

        private void Fit()
        {
            if (m_Fitted)
                return;
            m_Fitted = true;
            Mesh mesh = FilterMesh();
            if (mesh == null)
            {
                m_Radius = 0.5f;
                return;
            }
            Vector3 e = mesh.bounds.extents;
            m_Center = mesh.bounds.center;
            m_Radius = Math.Max(e.x, Math.Max(e.y, e.z));
        }
    }

    // Tested against the mesh's bounds in the collider's frame (a convex stand-in for the mesh itself).
    public class MeshCollider : Collider
    {
        private bool m_Fitted;
        private Mesh m_SharedMesh;

        public Mesh sharedMesh
        {
            get { Fit(); return m_SharedMesh; }
            set { m_Fitted = true; m_SharedMesh = value; }
        }

        /// <summary>
        /// The value is only stored and changes nothing in raycasts, which always test the mesh's
        /// bounds. In Unity, a convex MeshCollider uses the mesh's convex hull.
        /// </summary>
        public bool convex { get; set; }

        internal override Bounds LocalBounds()
        {
            Mesh mesh = sharedMesh;
            return mesh != null ? mesh.bounds : new Bounds(Vector3.zero, Vector3.zero);
        }

        internal override bool Raycast(Ray ray, out Vector3 point, out float distance)
        {
            point = Vector3.zero;
            distance = 0f;
            return sharedMesh != null && base.Raycast(ray, out point, out distance);
        }

        private void Fit()
        {
            if (m_Fitted)
                return;
            m_Fitted = true;
            m_SharedMesh = FilterMesh();
        }
    }

    public struct RaycastHit
    {
        internal Collider m_Collider;
        internal float m_Distance;

        public Transform transform
        {
            get { return m_Collider != null ? m_Collider.transform : null; }
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        // Every enabled collider of an active object on the mask's layers, triggers included (Unity's
        // queriesHitTriggers default), nearest first.
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit>();
            foreach (GameObject go in Engine.AllGameObjects())
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0)
                    continue;
                foreach (Component c in go.m_Components)
                {
                    if (c is Collider collider && collider.enabled && !collider.m_Destroyed
                        && collider.Raycast(ray, out Vector3 point, out float distance) && distance <= maxDistance)
                    {
                        hits.Add(new RaycastHit { m_Collider = collider, m_Distance = distance });
                    }
                }
            }
            // Sorting nearest first belongs to this stub. Unity's RaycastAll returns its hits in
            // no guaranteed order.
            hits.Sort((a, b) => a.m_Distance.CompareTo(b.m_Distance));
            return hits.ToArray();
        }
    }
}
