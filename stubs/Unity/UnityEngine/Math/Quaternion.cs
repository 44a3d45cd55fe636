// Stand-in for Unity's UnityEngine.Quaternion (the engine can't be had here): only the members the scripts use.
using System;

namespace UnityEngine
{
    public struct Quaternion : IEquatable<Quaternion>
    {
        private const double Deg2Rad = Math.PI / 180.0;
        private const double Rad2Deg = 180.0 / Math.PI;

        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity { get { return new Quaternion(0F, 0F, 0F, 1F); } }

        // Rotates about Z, then X, then Y (q = qY * qX * qZ), angles in degrees.
        public static Quaternion Euler(float x, float y, float z)
        {
            double hx = x * Deg2Rad * 0.5;
            double hy = y * Deg2Rad * 0.5;
            double hz = z * Deg2Rad * 0.5;
            double cx = Math.Cos(hx), sx = Math.Sin(hx);
            double cy = Math.Cos(hy), sy = Math.Sin(hy);
            double cz = Math.Cos(hz), sz = Math.Sin(hz);
            return new Quaternion(
                (float)(cy * sx * cz + sy * cx * sz),
                (float)(sy * cx * cz - cy * sx * sz),
                (float)(cy * cx * sz - sy * sx * cz),
                (float)(cy * cx * cz + sy * sx * sz));
        }

        public static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }

        // The Z-X-Y decomposition in degrees, each angle made positive as Unity does
        // (angles just below 0, down to -0.0001 rad, are left as they are).
        public Vector3 eulerAngles
        {
            // Only a getter is defined here, unlike Unity, whose eulerAngles also has a setter
            // that rebuilds the rotation from the given angles.
            get
            {
                double qx = x, qy = y, qz = z, qw = w;
                double test = qx * qw - qy * qz;
                double ex, ey, ez;
                if (test > 0.499999)
                {
                    ex = Math.PI * 0.5;
                    ey = Math.Atan2(2.0 * (qx * qy - qw * qz), 1.0 - 2.0 * (qy * qy + qz * qz));
                    ez = 0.0;
                }
                else if (test < -0.499999)
                {
                    ex = -Math.PI * 0.5;
                    ey = Math.Atan2(-2.0 * (qx * qy - qw * qz), 1.0 - 2.0 * (qy * qy + qz * qz));
                    ez = 0.0;
                }
                else
                {
                    ex = Math.Asin(Math.Clamp(2.0 * test, -1.0, 1.0));
                    ey = Math.Atan2(2.0 * (qy * qw + qx * qz), qz * qz - qy * qy - qx * qx + qw * qw);
                    ez = Math.Atan2(2.0 * (qz * qw + qx * qy), qy * qy - qz * qz - qx * qx + qw * qw);
                }
                return new Vector3(MakePositive(ex * Rad2Deg), MakePositive(ey * Rad2Deg), MakePositive(ez * Rad2Deg));
            }
        }

        private static float MakePositive(double degrees)
        {
            const double negativeFlip = -0.0001 * Rad2Deg;
            const double positiveFlip = 360.0 + negativeFlip;
            if (degrees < negativeFlip)
            {
                degrees += 360.0;
            }
            else if (degrees > positiveFlip)
            {
                degrees -= 360.0;
            }
            return (float)degrees;
        }

        // Identity for an axis shorter than 1e-6, as Unity.
        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            double mag = Math.Sqrt((double)axis.x * axis.x + (double)axis.y * axis.y + (double)axis.z * axis.z);
            if (mag > 0.000001)
            {
                double half = angle * Deg2Rad * 0.5;
                double s = Math.Sin(half) / mag;
                return new Quaternion((float)(s * axis.x), (float)(s * axis.y), (float)(s * axis.z), (float)Math.Cos(half));
            }
            return identity;
        }

        // The conjugate, as Unity (rotations are unit quaternions).
        public static Quaternion Inverse(Quaternion rotation)
        {
            return new Quaternion(-rotation.x, -rotation.y, -rotation.z, rotation.w);
        }

        // t is clamped to [0,1]; the shorter way round; close rotations are lerped and normalized.
        public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            t = Mathf.Clamp(t, 0F, 1F);
            float dot = Dot(a, b);
            if (dot < 0.0F)
            {
                dot = -dot;
                b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
            }
            if (dot < 0.95F)
            {
                float angle = (float)Math.Acos(dot);
                float sinadiv = 1.0F / (float)Math.Sin(angle);
                float sinat = (float)Math.Sin(angle * t);
                float sinaomt = (float)Math.Sin(angle * (1.0F - t));
                return new Quaternion(
                    (a.x * sinaomt + b.x * sinat) * sinadiv,
                    (a.y * sinaomt + b.y * sinat) * sinadiv,
                    (a.z * sinaomt + b.z * sinat) * sinadiv,
                    (a.w * sinaomt + b.w * sinat) * sinadiv);
            }
            return Normalize(new Quaternion(
                a.x + t * (b.x - a.x),
                a.y + t * (b.y - a.y),
                a.z + t * (b.z - a.z),
                a.w + t * (b.w - a.w)));
        }

        public static Quaternion LookRotation(Vector3 forward)
        {
            return LookRotation(forward, Vector3.up);
        }

        // As Unity: z along forward, x = up x z; when up is parallel to forward, the shortest
        // rotation from Vector3.forward to forward; identity for a zero forward.
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            float mag = (float)Math.Sqrt(forward.x * forward.x + forward.y * forward.y + forward.z * forward.z);
            // A zero forward gives identity here without any message, unlike Unity, which also
            // logs that the look rotation viewing vector is zero.
            if (mag < 0.00001F)
            {
                return identity;
            }
            Vector3 vz = forward / mag;
            Vector3 vx = Vector3.Cross(upwards, vz);
            float xmag = (float)Math.Sqrt(vx.x * vx.x + vx.y * vx.y + vx.z * vx.z);
            if (xmag >= 0.00001F)
            {
                vx = vx / xmag;
                Vector3 vy = Vector3.Cross(vz, vx);
                return FromMatrix(vx.x, vy.x, vz.x, vx.y, vy.y, vz.y, vx.z, vy.z, vz.z);
            }
            return FromToRotation(Vector3.forward, vz);
        }

        public static Quaternion operator *(Quaternion lhs, Quaternion rhs)
        {
            return new Quaternion(
                lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
                lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
                lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
                lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
        }

        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            float x = rotation.x * 2F;
            float y = rotation.y * 2F;
            float z = rotation.z * 2F;
            float xx = rotation.x * x;
            float yy = rotation.y * y;
            float zz = rotation.z * z;
            float xy = rotation.x * y;
            float xz = rotation.x * z;
            float yz = rotation.y * z;
            float wx = rotation.w * x;
            float wy = rotation.w * y;
            float wz = rotation.w * z;
            return new Vector3(
                (1F - (yy + zz)) * point.x + (xy - wz) * point.y + (xz + wy) * point.z,
                (xy + wz) * point.x + (1F - (xx + zz)) * point.y + (yz - wx) * point.z,
                (xz - wy) * point.x + (yz + wx) * point.y + (1F - (xx + yy)) * point.z);
        }

        public override bool Equals(object other) { return other is Quaternion q && Equals(q); }

        /// <summary>
        /// Components are compared exactly, as Unity's Equals does. This stub defines no ==
        /// operator, unlike Unity, whose == counts two quaternions as equal when their dot product
        /// is within a small tolerance of 1.
        /// </summary>
        public bool Equals(Quaternion other)
        {
            return x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z) && w.Equals(other.w);
        }

        public override int GetHashCode()
        {
            return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
        }

        private static float Dot(Quaternion a, Quaternion b)
        {
            return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
        }

        private static Quaternion Normalize(Quaternion q)
        {
            float mag = (float)Math.Sqrt(Dot(q, q));
            if (mag < float.Epsilon)
            {
                return identity;
            }
            return new Quaternion(q.x / mag, q.y / mag, q.z / mag, q.w / mag);
        }

        // Rotation matrix (row-major arguments) to quaternion, Shoemake's method as Unity.
        private static Quaternion FromMatrix(float m00, float m01, float m02, float m10, float m11, float m12,
            float m20, float m21, float m22)
        {
            float[,] m = { { m00, m01, m02 }, { m10, m11, m12 }, { m20, m21, m22 } };
            float[] q = new float[4];
            float trace = m00 + m11 + m22;
            if (trace > 0.0F)
            {
                float root = (float)Math.Sqrt(trace + 1.0F);
                q[3] = 0.5F * root;
                root = 0.5F / root;
                q[0] = (m21 - m12) * root;
                q[1] = (m02 - m20) * root;
                q[2] = (m10 - m01) * root;
            }
            else
            {
                int[] next = { 1, 2, 0 };
                int i = 0;
                if (m11 > m00)
                {
                    i = 1;
                }
                if (m22 > m[i, i])
                {
                    i = 2;
                }
                int j = next[i];
                int k = next[j];
                float root = (float)Math.Sqrt(m[i, i] - m[j, j] - m[k, k] + 1.0F);
                q[i] = 0.5F * root;
                root = 0.5F / root;
                q[3] = (m[k, j] - m[j, k]) * root;
                q[j] = (m[j, i] + m[i, j]) * root;
                q[k] = (m[k, i] + m[i, k]) * root;
            }
            return Normalize(new Quaternion(q[0], q[1], q[2], q[3]));
        }

        // Möller and Hughes' rotation of one unit vector onto another, as Unity's fallback.
        private static Quaternion FromToRotation(Vector3 from, Vector3 to)
        {
            float[] f = { from.x, from.y, from.z };
            float[] t = { to.x, to.y, to.z };
            float[,] m = new float[3, 3];
            Vector3 cross = Vector3.Cross(from, to);
            float[] v = { cross.x, cross.y, cross.z };
            float e = Vector3.Dot(from, to);
            float absE = e < 0 ? -e : e;
            if (absE > 1.0F - 0.000001F)
            {
                float[] ax = { Math.Abs(f[0]), Math.Abs(f[1]), Math.Abs(f[2]) };
                float[] near;
                if (ax[0] < ax[1])
                {
                    near = ax[2] < ax[0] ? new float[] { 0, 0, 1 } : new float[] { 1, 0, 0 };
                }
                else
                {
                    near = ax[2] < ax[1] ? new float[] { 0, 0, 1 } : new float[] { 0, 1, 0 };
                }
                float[] u = { near[0] - f[0], near[1] - f[1], near[2] - f[2] };
                float[] w = { near[0] - t[0], near[1] - t[1], near[2] - t[2] };
                float c1 = 2.0F / (u[0] * u[0] + u[1] * u[1] + u[2] * u[2]);
                float c2 = 2.0F / (w[0] * w[0] + w[1] * w[1] + w[2] * w[2]);
                float c3 = c1 * c2 * (u[0] * w[0] + u[1] * w[1] + u[2] * w[2]);
                for (int i = 0; i < 3; i++)
                {
                    for (int j = 0; j < 3; j++)
                    {
                        m[i, j] = -c1 * u[i] * u[j] - c2 * w[i] * w[j] + c3 * w[i] * u[j];
                    }
                    m[i, i] += 1.0F;
                }
            }
            else
            {
                float h = 1.0F / (1.0F + e);
                float hvx = h * v[0];
                float hvz = h * v[2];
                float hvxy = hvx * v[1];
                float hvxz = hvx * v[2];
                float hvyz = hvz * v[1];
                m[0, 0] = e + hvx * v[0];
                m[0, 1] = hvxy - v[2];
                m[0, 2] = hvxz + v[1];
                m[1, 0] = hvxy + v[2];
                m[1, 1] = e + h * v[1] * v[1];
                m[1, 2] = hvyz - v[0];
                m[2, 0] = hvxz - v[1];
                m[2, 1] = hvyz + v[0];
                m[2, 2] = e + hvz * v[2];
            }
            return FromMatrix(m[0, 0], m[0, 1], m[0, 2], m[1, 0], m[1, 1], m[1, 2], m[2, 0], m[2, 1], m[2, 2]);
        }
    }
}
