// Stand-in for Unity's Shader and Material (the engine can't be had here): nothing is drawn, a material
// keeps the shader and the property values the scripts set, so they can be read back.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        private Shader(string shaderName)
        {
            name = shaderName;
        }

        // Every name is found: the stand-in has no shader files to miss. The same name gives the same shader.
        public static Shader Find(string name)
        {
            if (name == null)
                return null;
            lock (s_Shaders)
            {
                if (!s_Shaders.TryGetValue(name, out Shader shader))
                    s_Shaders[name] = shader = new Shader(name);
                return shader;
            }
        }
    }

    public class Material : Object
    {
        private Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        private Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        private Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
        private Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();

        // The renderer whose own instance this is (Renderer.material clones once per renderer).
        internal Renderer m_Owner;

        public Material(Shader shader)
        {
            this.shader = shader;
            // The built-in shaders declare _Color white.
            m_Colors["_Color"] = Color.white;
        }

        public Shader shader { get; set; }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public void SetFloat(string name, float value)
        {
            m_Floats[name] = value;
        }

        public float GetFloat(string name)
        {
            return m_Floats.TryGetValue(name, out float value) ? value : 0f;
        }

        public void SetColor(string name, Color value)
        {
            m_Colors[name] = value;
        }

        public Color GetColor(string name)
        {
            return m_Colors.TryGetValue(name, out Color value) ? value : Color.clear;
        }

        public void SetVector(string name, Vector4 value)
        {
            m_Vectors[name] = value;
        }

        public void SetTexture(string name, Texture value)
        {
            m_Textures[name] = value;
        }

        public Texture GetTexture(string name)
        {
            return m_Textures.TryGetValue(name, out Texture value) ? value : null;
        }

        internal override Object CloneObject()
        {
            var copy = (Material)base.CloneObject();
            copy.m_Floats = new Dictionary<string, float>(m_Floats);
            copy.m_Colors = new Dictionary<string, Color>(m_Colors);
            copy.m_Vectors = new Dictionary<string, Vector4>(m_Vectors);
            copy.m_Textures = new Dictionary<string, Texture>(m_Textures);
            copy.m_Owner = null;
            return copy;
        }
    }
}
