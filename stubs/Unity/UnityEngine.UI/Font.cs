// Stand-in for Unity's UnityEngine.Font (the engine can't be had here): a plain named asset; nothing is drawn.
namespace UnityEngine
{
    public sealed class Font : Object
    {
        public Font()
        {
        }

        public Font(string name)
        {
            this.name = name;
        }
    }
}
