// Stand-in for Unity's UnityEngine.Plane (the engine can't be had here): only the members the scripts use.
using System;

namespace UnityEngine
{
    public struct Plane
    {
        private Vector3 m_Normal;
        private float m_Distance;

        // The normal is normalized; distance = -Dot(normal, inPoint), as Unity.
        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            m_Normal = inNormal.normalized;
            m_Distance = -Vector3.Dot(m_Normal, inPoint);
        }

        public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }

        public float distance { get { return m_Distance; } set { m_Distance = value; } }

        // As Unity: false with enter = 0 when the ray is parallel; otherwise enter is the signed
        // distance along the ray and the result is whether it is in front (enter > 0).
        public bool Raycast(Ray ray, out float enter)
        {
            float vdot = Vector3.Dot(ray.direction, m_Normal);
            float ndot = -Vector3.Dot(ray.origin, m_Normal) - m_Distance;
            if (Math.Abs(vdot) < float.Epsilon * 8)
            {
                enter = 0.0F;
                return false;
            }
            enter = ndot / vdot;
            return enter > 0.0F;
        }
    }
}
