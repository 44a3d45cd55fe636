// Stand-in for Unity's Renderer, MeshRenderer, LineRenderer and their UnityEngine.Rendering enums (the
// engine can't be had here): nothing is drawn; they keep the materials, flags and line points the scripts set.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1,
        TwoSided = 2,
        ShadowsOnly = 3
    }

    public enum LightProbeUsage
    {
        Off = 0,
        BlendProbes = 1
    }

    public enum ReflectionProbeUsage
    {
        Off = 0,
        BlendProbes = 1
    }
}

namespace UnityEngine
{
    // Not abstract, so that a scene builder can wire a plain Renderer field (e.g. CTSectionManager's quads).
    public class Renderer : Component
    {
        /// <summary>
        /// Unity's sharedMaterial and materials do not exist here, so only material reads or writes
        /// this field.
        /// </summary>
        private Material m_SharedMaterial;

        public bool enabled { get; set; } = true;

        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;

        public bool receiveShadows { get; set; } = true;

        public LightProbeUsage lightProbeUsage { get; set; } = LightProbeUsage.BlendProbes;

        public ReflectionProbeUsage reflectionProbeUsage { get; set; } = ReflectionProbeUsage.BlendProbes;

        // As Unity: the first read clones the shared material into this renderer's own instance and keeps it,
        // so later reads (and changes through them) stay with this renderer. A renderer that has no material
        // yet gets a default one, as the scene's objects all carry one.
        public Material material
        {
            get
            {
                if (m_SharedMaterial == null)
                {
                    m_SharedMaterial = new Material(Shader.Find("Standard")) { name = "Default-Material (Instance)" };
                    m_SharedMaterial.m_Owner = this;
                }
                else if (m_SharedMaterial.m_Owner != this)
                {
                    Material copy = (Material)m_SharedMaterial.CloneObject();
                    copy.name = m_SharedMaterial.name + " (Instance)";
                    copy.m_Owner = this;
                    m_SharedMaterial = copy;
                }
                return m_SharedMaterial;
            }
            set { m_SharedMaterial = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    /// <summary>
    /// Unlike Unity, there is no GetPosition, GetPositions or SetPositions, so the points can only
    /// be written, one at a time.
    /// </summary>
    public class LineRenderer : Renderer
    {
        // A new line runs from the origin one unit along z, as Unity's.
        private List<Vector3> m_Positions = new List<Vector3> { Vector3.zero, Vector3.forward };

        public float startWidth { get; set; } = 1f;

        public float endWidth { get; set; } = 1f;

        public Color startColor { get; set; } = Color.white;

        public Color endColor { get; set; } = Color.white;

        public bool useWorldSpace { get; set; } = true;

        public int positionCount
        {
            get { return m_Positions.Count; }
            set
            {
                int count = value < 0 ? 0 : value;
                if (count < m_Positions.Count)
                    m_Positions.RemoveRange(count, m_Positions.Count - count);
                while (m_Positions.Count < count)
                    m_Positions.Add(Vector3.zero);
            }
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Count)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            m_Positions[index] = position;
        }
    }
}
