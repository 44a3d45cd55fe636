// Stand-in for Unity's UnityEngine.Bounds (the engine can't be had here): only the members the stand-in needs (Physics.RaycastAll).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's Bounds, this has no == operator, Contains, Intersects, Expand, SetMinMax or
    /// ClosestPoint.
    /// </summary>
    public struct Bounds
    {
        private Vector3 m_Center;
        private Vector3 m_Extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            m_Center = center;
            m_Extents = size * 0.5F;
        }

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }

        public Vector3 size { get { return m_Extents * 2.0F; } set { m_Extents = value * 0.5F; } }

        public Vector3 extents { get { return m_Extents; } set { m_Extents = value; } }

        public Vector3 min { get { return m_Center - m_Extents; } }

        public Vector3 max { get { return m_Center + m_Extents; } }

        public void Encapsulate(Vector3 point)
        {
            Vector3 lo = min;
            Vector3 hi = max;
            lo = new Vector3(Math.Min(lo.x, point.x), Math.Min(lo.y, point.y), Math.Min(lo.z, point.z));
            hi = new Vector3(Math.Max(hi.x, point.x), Math.Max(hi.y, point.y), Math.Max(hi.z, point.z));
            m_Extents = (hi - lo) * 0.5F;
            m_Center = lo + m_Extents;
        }

        // Slab test. distance is where the ray enters the box (negative when the origin is inside),
        // as Unity; false when the box is missed or lies wholly behind the origin.
        public bool IntersectRay(Ray ray, out float distance)
        {
            float tmin = float.NegativeInfinity;
            float tmax = float.PositiveInfinity;
            Vector3 t = m_Center - ray.origin;
            Vector3 d = ray.direction;
            float[] ta = { t.x, t.y, t.z };
            float[] ea = { m_Extents.x, m_Extents.y, m_Extents.z };
            float[] da = { d.x, d.y, d.z };
            distance = 0.0F;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(da[i]) > 1e-6F)
                {
                    float f = 1.0F / da[i];
                    float t0 = (ta[i] + ea[i]) * f;
                    float t1 = (ta[i] - ea[i]) * f;
                    if (t0 > t1)
                    {
                        float tmp = t0;
                        t0 = t1;
                        t1 = tmp;
                    }
                    if (t0 > tmin)
                    {
                        tmin = t0;
                    }
                    if (t1 < tmax)
                    {
                        tmax = t1;
                    }
                    if (tmin > tmax || tmax < 0.0F)
                    {
                        return false;
                    }
                }
                else if (-ta[i] - ea[i] > 0.0F || -ta[i] + ea[i] < 0.0F)
                {
                    return false;
                }
            }
            distance = tmin;
            return true;
        }
    }
}
