// Stand-in for the Crosstales File Browser asset (no OS dialog here): a dialog answers with the path the
// Player gave for it (its `file PATH` command sets FileBrowser.NextAnswer); no answer means cancelled.
using UnityEngine;

namespace Crosstales.FB
{
    public struct ExtensionFilter
    {
        public string Name;
        public string[] Extensions;

        public ExtensionFilter(string filterName, params string[] filterExtensions)
        {
            Name = filterName;
            Extensions = filterExtensions;
        }
    }

    public class FileBrowser
    {
        private static readonly FileBrowser s_Instance = new FileBrowser();
        private static string s_NextAnswer;

        public static FileBrowser Instance
        {
            get { return s_Instance; }
        }

        /// <summary>Player side: the answer of the next file dialog, used once.</summary>
        public static string NextAnswer
        {
            get { return s_NextAnswer; }
            set { s_NextAnswer = value; }
        }

        public string OpenSingleFile(string title, string directory, string defaultName, params ExtensionFilter[] extensions)
        {
            string[] names = new string[extensions == null ? 0 : extensions.Length];
            for (int i = 0; i < names.Length; i++)
                names[i] = extensions[i].Name + " (" + string.Join(", ", extensions[i].Extensions ?? new string[0]) + ")";
            return Answer("Open file '" + title + "' in " + directory + " [" + string.Join("; ", names) + "]");
        }

        public string SaveFile(string defaultName = "", params string[] extensions)
        {
            return Answer("Save file '" + defaultName + "' [" + string.Join(", ", extensions ?? new string[0]) + "]");
        }

        private static string Answer(string dialog)
        {
            string answer = s_NextAnswer ?? string.Empty;
            s_NextAnswer = null;
            Debug.Log("[FileBrowser] " + dialog + ": " + (answer.Length == 0 ? "cancelled" : answer));
            return answer;
        }
    }
}
