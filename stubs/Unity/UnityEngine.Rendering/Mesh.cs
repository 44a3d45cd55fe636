// Stand-in for Unity's Mesh, MeshFilter and IndexFormat (the engine can't be had here): they hold the data
// the scripts write; getters hand out copies as Unity does, normals and bounds are really computed.
using System;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum IndexFormat
    {
        UInt16 = 0,
        UInt32 = 1
    }
}

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];
        private Vector3[] m_Normals = new Vector3[0];
        private Vector2[] m_Uv = new Vector2[0];
        private Color32[] m_Colors32 = new Color32[0];
        private int[] m_Triangles = new int[0];
        private Bounds m_Bounds;

        // The MeshFilter whose own instance this is (MeshFilter.mesh copies once per filter).
        internal MeshFilter m_Owner;

        public IndexFormat indexFormat { get; set; } = IndexFormat.UInt16;

        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
            set
            {
                Vector3[] v = value ?? new Vector3[0];
                if (indexFormat == IndexFormat.UInt16 && v.Length > 65535)
                {
                    Debug.LogError("Mesh.vertices is too large. A mesh may not have more than 65535 vertices when using the 16 bit index format.");
                    return;
                }
                if (v.Length != m_Vertices.Length)
                {
                    // Unity keeps the other vertex attributes, resized to the new count.
                    ResizeIfSet(ref m_Normals, v.Length);
                    ResizeIfSet(ref m_Uv, v.Length);
                    ResizeIfSet(ref m_Colors32, v.Length);
                }
                m_Vertices = (Vector3[])v.Clone();
                RecalculateBounds();
            }
        }

        public int[] triangles
        {
            get { return (int[])m_Triangles.Clone(); }
            set
            {
                int[] t = value ?? new int[0];
                if (t.Length % 3 != 0)
                {
                    Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3.");
                    return;
                }
                foreach (int index in t)
                {
                    if (index < 0 || index >= m_Vertices.Length)
                    {
                        Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices. IndexCount: " + t.Length + ", VertexCount: " + m_Vertices.Length);
                        return;
                    }
                }
                m_Triangles = (int[])t.Clone();
            }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])m_Uv.Clone(); }
            set { SetAttribute(ref m_Uv, value, "uv"); }
        }

        public Color32[] colors32
        {
            get { return (Color32[])m_Colors32.Clone(); }
            set { SetAttribute(ref m_Colors32, value, "colors32"); }
        }

        public Vector3[] normals
        {
            get { return (Vector3[])m_Normals.Clone(); }
            set { SetAttribute(ref m_Normals, value, "normals"); }
        }

        /// <summary>
        /// The bounds can only be read here and are recomputed whenever vertices are set. In Unity,
        /// Mesh.bounds can also be assigned.
        /// </summary>
        public Bounds bounds
        {
            get { return m_Bounds; }
        }

        // Each vertex gets the normalised sum of the area-weighted normals of the triangles that use it;
        // clockwise triangles face the viewer, as in Unity's left-handed space.
        public void RecalculateNormals()
        {
            var sums = new Vector3[m_Vertices.Length];
            for (int i = 0; i + 2 < m_Triangles.Length; i += 3)
            {
                int a = m_Triangles[i], b = m_Triangles[i + 1], c = m_Triangles[i + 2];
                Vector3 n = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                sums[a] += n;
                sums[b] += n;
                sums[c] += n;
            }
            for (int i = 0; i < sums.Length; i++)
                sums[i] = sums[i].normalized;
            m_Normals = sums;
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0)
            {
                m_Bounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            var b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (Vector3 v in m_Vertices)
                b.Encapsulate(v);
            m_Bounds = b;
        }

        private void SetAttribute<T>(ref T[] field, T[] value, string attribute)
        {
            T[] v = value ?? new T[0];
            if (v.Length != 0 && v.Length != m_Vertices.Length)
            {
                Debug.LogError("Mesh." + attribute + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
                return;
            }
            field = (T[])v.Clone();
        }

        private static void ResizeIfSet<T>(ref T[] field, int count)
        {
            if (field.Length != 0)
                Array.Resize(ref field, count);
        }

        internal override Object CloneObject()
        {
            var copy = (Mesh)base.CloneObject();
            copy.m_Owner = null;
            return copy;
        }
    }

    public sealed class MeshFilter : Component
    {
        private Mesh m_SharedMesh;

        public Mesh sharedMesh
        {
            get { return m_SharedMesh; }
            set { m_SharedMesh = value; }
        }

        // As Unity: reading .mesh gives this filter its own copy of a mesh it doesn't own yet (an empty mesh
        // if there is none), and keeps it.
        public Mesh mesh
        {
            get
            {
                if (m_SharedMesh == null)
                {
                    m_SharedMesh = new Mesh();
                    m_SharedMesh.m_Owner = this;
                }
                else if (m_SharedMesh.m_Owner != this)
                {
                    Mesh copy = (Mesh)m_SharedMesh.CloneObject();
                    copy.name = m_SharedMesh.name + " Instance";
                    copy.m_Owner = this;
                    m_SharedMesh = copy;
                }
                return m_SharedMesh;
            }
            set { m_SharedMesh = value; }
        }
    }
}
