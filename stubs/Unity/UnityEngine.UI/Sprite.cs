// Stand-in for Unity's UnityEngine.Sprite (the engine can't be had here): a plain named asset; nothing is drawn.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        public Sprite()
        {
        }

        public Sprite(string name)
        {
            this.name = name;
        }
    }
}
