using System.IO;

namespace SysaTix.Core.Defines
{
    public static class FileEX
    {
        /// <summary>
        /// Creates the folder of a file path if it does not exist
        /// </summary>
        public static void CreateEmptyFolder(string path)
        {
            string folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
                Directory.CreateDirectory(folder);
        }
    }
}
