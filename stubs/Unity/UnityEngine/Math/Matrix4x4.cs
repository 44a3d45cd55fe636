// Stand-in for Unity's UnityEngine.Matrix4x4 (the engine can't be had here): only the members the scripts use.
namespace UnityEngine
{
    // Column-major like Unity: mRC is row R, column C; points are column vectors (M * p).
    public struct Matrix4x4
    {
        public float m00;
        public float m10;
        public float m20;
        public float m30;

        public float m01;
        public float m11;
        public float m21;
        public float m31;

        public float m02;
        public float m12;
        public float m22;
        public float m32;

        public float m03;
        public float m13;
        public float m23;
        public float m33;

        public static Matrix4x4 identity
        {
            get
            {
                return new Matrix4x4 { m00 = 1F, m11 = 1F, m22 = 1F, m33 = 1F };
            }
        }

        // Translation * Rotation * Scale.
        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            float x = q.x * 2F;
            float y = q.y * 2F;
            float z = q.z * 2F;
            float xx = q.x * x;
            float yy = q.y * y;
            float zz = q.z * z;
            float xy = q.x * y;
            float xz = q.x * z;
            float yz = q.y * z;
            float wx = q.w * x;
            float wy = q.w * y;
            float wz = q.w * z;

            Matrix4x4 m;
            m.m00 = (1F - (yy + zz)) * s.x;
            m.m10 = (xy + wz) * s.x;
            m.m20 = (xz - wy) * s.x;
            m.m30 = 0F;

            m.m01 = (xy - wz) * s.y;
            m.m11 = (1F - (xx + zz)) * s.y;
            m.m21 = (yz + wx) * s.y;
            m.m31 = 0F;

            m.m02 = (xz + wy) * s.z;
            m.m12 = (yz - wx) * s.z;
            m.m22 = (1F - (xx + yy)) * s.z;
            m.m32 = 0F;

            m.m03 = pos.x;
            m.m13 = pos.y;
            m.m23 = pos.z;
            m.m33 = 1F;
            return m;
        }

        public static Matrix4x4 Rotate(Quaternion q)
        {
            return TRS(Vector3.zero, q, Vector3.one);
        }

        public void SetTRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            this = TRS(pos, q, s);
        }

        /// <summary>
        /// Unity's Matrix4x4 also has MultiplyPoint, which divides by w, and MultiplyVector; only
        /// this affine form, which ignores the bottom row, is present.
        /// </summary>
        public Vector3 MultiplyPoint3x4(Vector3 point)
        {
            return new Vector3(
                m00 * point.x + m01 * point.y + m02 * point.z + m03,
                m10 * point.x + m11 * point.y + m12 * point.z + m13,
                m20 * point.x + m21 * point.y + m22 * point.z + m23);
        }

        // General inverse (Gauss-Jordan with partial pivoting); the zero matrix when singular, as Unity.
        public Matrix4x4 inverse
        {
            get
            {
                double[,] a = new double[4, 8];
                for (int r = 0; r < 4; r++)
                {
                    for (int c = 0; c < 4; c++)
                    {
                        a[r, c] = Get(r, c);
                    }
                    a[r, 4 + r] = 1.0;
                }
                for (int col = 0; col < 4; col++)
                {
                    int pivot = col;
                    for (int r = col + 1; r < 4; r++)
                    {
                        if (System.Math.Abs(a[r, col]) > System.Math.Abs(a[pivot, col]))
                        {
                            pivot = r;
                        }
                    }
                    if (a[pivot, col] == 0.0)
                    {
                        return new Matrix4x4();
                    }
                    if (pivot != col)
                    {
                        for (int c = 0; c < 8; c++)
                        {
                            double tmp = a[col, c];
                            a[col, c] = a[pivot, c];
                            a[pivot, c] = tmp;
                        }
                    }
                    double inv = 1.0 / a[col, col];
                    for (int c = 0; c < 8; c++)
                    {
                        a[col, c] *= inv;
                    }
                    for (int r = 0; r < 4; r++)
                    {
                        if (r == col || a[r, col] == 0.0)
                        {
                            continue;
                        }
                        double f = a[r, col];
                        for (int c = 0; c < 8; c++)
                        {
                            a[r, c] -= f * a[col, c];
                        }
                    }
                }
                Matrix4x4 res = new Matrix4x4();
                for (int r = 0; r < 4; r++)
                {
                    for (int c = 0; c < 4; c++)
                    {
                        res.Set(r, c, (float)a[r, 4 + c]);
                    }
                }
                return res;
            }
        }

        /// <summary>
        /// Unity also defines Matrix4x4 * Vector4, == and !=, transpose and determinant; none of
        /// them exist here, so only matrix-by-matrix products are available.
        /// </summary>
        public static Matrix4x4 operator *(Matrix4x4 lhs, Matrix4x4 rhs)
        {
            Matrix4x4 res;
            res.m00 = lhs.m00 * rhs.m00 + lhs.m01 * rhs.m10 + lhs.m02 * rhs.m20 + lhs.m03 * rhs.m30;
            res.m01 = lhs.m00 * rhs.m01 + lhs.m01 * rhs.m11 + lhs.m02 * rhs.m21 + lhs.m03 * rhs.m31;
            res.m02 = lhs.m00 * rhs.m02 + lhs.m01 * rhs.m12 + lhs.m02 * rhs.m22 + lhs.m03 * rhs.m32;
            res.m03 = lhs.m00 * rhs.m03 + lhs.m01 * rhs.m13 + lhs.m02 * rhs.m23 + lhs.m03 * rhs.m33;

            res.m10 = lhs.m10 * rhs.m00 + lhs.m11 * rhs.m10 + lhs.m12 * rhs.m20 + lhs.m13 * rhs.m30;
            res.m11 = lhs.m10 * rhs.m01 + lhs.m11 * rhs.m11 + lhs.m12 * rhs.m21 + lhs.m13 * rhs.m31;
            res.m12 = lhs.m10 * rhs.m02 + lhs.m11 * rhs.m12 + lhs.m12 * rhs.m22 + lhs.m13 * rhs.m32;
            res.m13 = lhs.m10 * rhs.m03 + lhs.m11 * rhs.m13 + lhs.m12 * rhs.m23 + lhs.m13 * rhs.m33;

            res.m20 = lhs.m20 * rhs.m00 + lhs.m21 * rhs.m10 + lhs.m22 * rhs.m20 + lhs.m23 * rhs.m30;
            res.m21 = lhs.m20 * rhs.m01 + lhs.m21 * rhs.m11 + lhs.m22 * rhs.m21 + lhs.m23 * rhs.m31;
            res.m22 = lhs.m20 * rhs.m02 + lhs.m21 * rhs.m12 + lhs.m22 * rhs.m22 + lhs.m23 * rhs.m32;
            res.m23 = lhs.m20 * rhs.m03 + lhs.m21 * rhs.m13 + lhs.m22 * rhs.m23 + lhs.m23 * rhs.m33;

            res.m30 = lhs.m30 * rhs.m00 + lhs.m31 * rhs.m10 + lhs.m32 * rhs.m20 + lhs.m33 * rhs.m30;
            res.m31 = lhs.m30 * rhs.m01 + lhs.m31 * rhs.m11 + lhs.m32 * rhs.m21 + lhs.m33 * rhs.m31;
            res.m32 = lhs.m30 * rhs.m02 + lhs.m31 * rhs.m12 + lhs.m32 * rhs.m22 + lhs.m33 * rhs.m32;
            res.m33 = lhs.m30 * rhs.m03 + lhs.m31 * rhs.m13 + lhs.m32 * rhs.m23 + lhs.m33 * rhs.m33;
            return res;
        }

        /// <summary>
        /// Maps row + column * 4 to a field in the same layout as Unity's indexer. Unity throws
        /// IndexOutOfRangeException for an index outside 0–15, but here any index that isn't 0–14
        /// falls to the default case and gives m33. Both this and Set are private, so unlike Unity,
        /// callers have no this[row, column].
        /// </summary>
        private float Get(int row, int col)
        {
            switch (row + col * 4)
            {
                case 0: return m00;
                case 1: return m10;
                case 2: return m20;
                case 3: return m30;
                case 4: return m01;
                case 5: return m11;
                case 6: return m21;
                case 7: return m31;
                case 8: return m02;
                case 9: return m12;
                case 10: return m22;
                case 11: return m32;
                case 12: return m03;
                case 13: return m13;
                case 14: return m23;
                default: return m33;
            }
        }

        private void Set(int row, int col, float value)
        {
            switch (row + col * 4)
            {
                case 0: m00 = value; break;
                case 1: m10 = value; break;
                case 2: m20 = value; break;
                case 3: m30 = value; break;
                case 4: m01 = value; break;
                case 5: m11 = value; break;
                case 6: m21 = value; break;
                case 7: m31 = value; break;
                case 8: m02 = value; break;
                case 9: m12 = value; break;
                case 10: m22 = value; break;
                case 11: m32 = value; break;
                case 12: m03 = value; break;
                case 13: m13 = value; break;
                case 14: m23 = value; break;
                default: m33 = value; break;
            }
        }
    }
}
