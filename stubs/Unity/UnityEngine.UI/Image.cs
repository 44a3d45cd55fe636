// Stand-in for Unity's UnityEngine.UI.Image (the engine can't be had here): keeps its sprite and colour.
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        [SerializeField]
        private Sprite m_Sprite;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }
    }
}
