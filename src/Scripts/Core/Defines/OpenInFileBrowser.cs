// Stand-in for opening a folder in the OS file browser (no desktop here): prints the folder it would open.
using UnityEngine;

namespace SysaTix.Core.Defines
{
    public static class OpenInFileBrowser
    {
        public static void Open(string folder)
        {
            Debug.Log("[OpenInFileBrowser] " + folder);
        }
    }
}
