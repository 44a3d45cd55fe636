// Stand-in for the native Windows window calls (no desktop window here): prints what it would do.
using UnityEngine;

namespace SysaTix.Native.WINDOWS
{
    public static class WindowsController
    {
        public static void Minimize()
        {
            Debug.Log("[WindowsController] Minimize");
        }
    }
}
