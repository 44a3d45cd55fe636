// Stand-in for the app's Unity scenes (scene files can't be had here): one builder a scene, data only —
// which objects and components a scene holds and the values its scene file would set.
using UnityEngine;

namespace SysaTix.Player
{
    public static class Scenes
    {
        public static void Register(string server)
        {
        }
    }
}
