// Stand-in for the native iOS document picker (no iOS here): the file dialog of the console device
// (Crosstales FileBrowser) answers in its place.
using System;
using Crosstales.FB;

namespace SysaTix.Native.IOS
{
    public static class IOSController
    {
        public static void OpenDocumentView(string[] utis, Action<string> onPicked)
        {
            string path = FileBrowser.Instance.OpenSingleFile("Document", string.Empty, string.Empty, new ExtensionFilter(string.Join(",", utis ?? new string[0]), "*"));
            onPicked?.Invoke(path);
        }
    }
}
