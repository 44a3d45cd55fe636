// Stand-in for Unity's UnityEngine.UI.Scrollbar (the engine can't be had here): a value kept within 0..1.
using System;

namespace UnityEngine.UI
{
    public class Scrollbar : Selectable
    {
        [SerializeField]
        private float m_Value;

        public float value
        {
            get { return m_Value; }
            set { m_Value = Math.Max(0f, Math.Min(1f, value)); }
        }
    }
}
