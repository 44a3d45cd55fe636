/*
 * Builds root folder strings from Unity's streaming-assets and persistent-data locations, each
 * ending in a forward slash, and converts an absolute path into one relative to a base path.
 */
using System.Text;
using UnityEngine;

namespace SysaTix.Core.Defines
{


    static public class FilePath
    {
        /// <summary>
        /// Returns exactly the same string as GetStreamingAssetsPath below.
        /// </summary>
        static public string GetStreamingAssetsFilePath()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(Application.streamingAssetsPath);
            sb.Append(@"/");
            return sb.ToString();
        }

        static public string GetStreamingAssetsPath()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(Application.streamingAssetsPath);
            sb.Append(@"/");
            return sb.ToString();
        }

        static public string GetPersistentFilePath()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(@"File://");
            sb.Append(Application.persistentDataPath);
            sb.Append(@"/");
            return sb.ToString();
        }

        static public string GetPersistentPath()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(Application.persistentDataPath);
            sb.Append(@"/");
            return sb.ToString();
        }

        /// <summary>
        /// Both arguments must be absolute, or the Uri constructor throws. For example, base
        /// "C:/data/" and "C:/data/PROJECT/a.proj" give "PROJECT\a.proj" on Windows, with escapes
        /// such as %20 turned back into characters. Without a trailing slash, the base's last
        /// segment is treated as a file name.
        /// </summary>
        static public string GetRelativePath(string basePath, string fullPath)
        {
            System.Uri baseUri = new System.Uri(basePath);
            System.Uri fileUri = new System.Uri(fullPath);
            return System.Uri.UnescapeDataString(baseUri.MakeRelativeUri(fileUri).ToString().Replace('/', System.IO.Path.DirectorySeparatorChar));
        }
    }
}
