/*
 * Static helpers that read zip archives into memory, write folders into password-capable zip files
 * and unpack archives to disk, reporting the outcome through bool callbacks. Reading goes through
 * a desktop file browser or the iOS document picker; it loads the chosen file's bytes and fills
 * the caller's list with one entry per file. Compression and extraction each come in a blocking
 * form and a coroutine form. The coroutine form handles one file per frame and reports (done,
 * total) progress. Extraction skips any entry whose resolved path falls outside the target folder.
 * Most entry points set the zip name code page to the system default before touching an archive.
 */
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using SysaTix.Core.Defines;
using SysaTix.Core.Files;
using SysaTix.Native.IOS;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace SysaTix.Core.Zip
{
    public static class ZipFileLoaderEX
    {
        #region UnZip
        /// <summary>
        /// Opens the archive over an in-memory stream and fills the caller's list with each file
        /// entry's name, extension and bytes; directory entries are skipped. Null or empty input
        /// reports false without touching the list.
        /// </summary>
        private static void UnZipMemoryStream(byte[] bytes, List<ZipFileInfo> fileInfoList, Action<bool> call)
        {
            if (bytes == null || bytes.Length == 0)
            {
                if (call != null)
                    call(false);

                return;
            }

            ZipStrings.CodePage = ZipStrings.SystemDefaultCodePage;
            ZipFile zipfile = null;

            try
            {
                using (MemoryStream fileStream = new MemoryStream(bytes))
                {
                    zipfile = new ZipFile(fileStream);

                    // The list is cleared only after the archive opens. An exception while reading
                    // entries therefore leaves the entries gathered so far in the list while
                    // reporting false.
                    fileInfoList.Clear();

                    foreach (ZipEntry item in zipfile)
                    {
                        if (item.IsFile)
                        {
                            string[] nameParts = item.Name.Split('.');
                            // The extension is the text after the last dot. A name without a dot,
                            // such as README, yields the whole name.
                            string ext = nameParts[nameParts.Length - 1];

                            using (BinaryReader br = new BinaryReader(zipfile.GetInputStream(item)))
                            {
                                var info = new ZipFileInfo();
                                info.name = item.Name;
                                info.ext = ext;
                                // Reads exactly the entry's uncompressed Size, cast to int.
                                info.bytes = br.ReadBytes((int)item.Size);

                                fileInfoList.Add(info);
                            }
                        }
                    }

                    if (call != null)
                        call(true);
                }
            }
            catch (Exception ex)
            {
                Debug.Log("GetZipFile Error: " + ex.Message);

                if (call != null)
                    call(false);
            }
            finally
            {
                if (zipfile != null)
                {
                    // Marking the ZipFile as stream owner makes Close also close the underlying
                    // MemoryStream.
                    zipfile.IsStreamOwner = true;
                    zipfile.Close();
                }
            }
        }

        /// <summary>
        /// Shows a single-file browser rooted at directory and filtered to the backup extensions,
        /// then hands the file's bytes to UnZipMemoryStream. An empty directory or a cancelled
        /// dialog reports false.
        /// </summary>
        public static void GetZipFile(string directory, List<ZipFileInfo> fileInfoList, Action<bool> call)
        {
            if (string.IsNullOrEmpty(directory))
            {
                Debug.Log("GetZipFile - Error");

                if (call != null)
                    call(false);

                return;
            }

            var extensions = new Crosstales.FB.ExtensionFilter[]
            {
                new Crosstales.FB.ExtensionFilter("zip", ConstFileValue.BackFileExts),
            };

            ZipStrings.CodePage = ZipStrings.SystemDefaultCodePage;

            string path = Crosstales.FB.FileBrowser.Instance.OpenSingleFile("Zip file", directory, string.Empty, extensions);

            if (string.IsNullOrEmpty(path))
            {
                if (call != null)
                    call(false);

                return;
            }

            // The chosen path is copied character by character into a new string before the file
            // is loaded.
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < path.Length; i++)
                sb.Append(path[i]);

            byte[] zipBytes = FileManager.Instance.LoadLocalFileBytes(sb.ToString());

            UnZipMemoryStream(zipBytes, fileInfoList, call);
        }

        /// <summary>
        /// Opens the native document picker for any item type, so the extension check below is done
        /// by hand on the returned path. An empty path reports false.
        /// </summary>
        public static void GetZipFileOnIOS(List<ZipFileInfo> fileInfoList, Action<bool> call)
        {
            var extensions = new ExtensionInfo(title: "Zip File",
               utis: new string[] { "public.item" },
               extend: ConstFileValue.BackFileExts);

            ZipStrings.CodePage = ZipStrings.SystemDefaultCodePage;

            IOSController.OpenDocumentView(extensions.utis, new Action<string>(path =>
            {
                if (!string.IsNullOrEmpty(path))
                {
                    bool isFind = false;
                    for (int i = 0; i < extensions.extend.Length; i++)
                    {
                        // A match only needs the extension text to occur somewhere in the path,
                        // not necessarily at its end.
                        if (path.Contains(extensions.extend[i]))
                        {
                            isFind = true;
                            break;
                        }
                    }

                    if (!isFind)
                    {
                        call?.Invoke(false);
                        return;
                    }

                    byte[] zipBytes = FileManager.Instance.LoadLocalFileBytes(path);

                    UnZipMemoryStream(zipBytes, fileInfoList, call);
                }
                else
                {
                    call?.Invoke(false);
                }
            }));
        }
        #endregion

        #region Zip
        /// <summary>
        /// Writes every file under targetPath, recursively, into a new archive at desPath at
        /// compression level 1, creating desPath's folder if needed. Any exception is logged and
        /// reported as false, and the stream is closed in either case.
        /// </summary>
        public static void CompressFolder(string desPath, string password, string targetPath, Action<bool> onNext)
        {
            ZipStrings.CodePage = ZipStrings.SystemDefaultCodePage;
            ZipOutputStream zipStream = null;

            var dir = Path.GetDirectoryName(desPath);

            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);

            try
            {
                zipStream = new ZipOutputStream(File.Create(desPath));
                zipStream.SetLevel(1);
                zipStream.Password = password;

                // folderOffset strips the root folder and its separator from each entry name. For
                // C:/data (length 7) it is 8, so C:/data/a/b.txt becomes a/b.txt; for C:/data/ it
                // is also 8.
                int folderOffset = targetPath.Length + (targetPath.EndsWith("\\") || targetPath.EndsWith("/") ? 0 : 1);

                CompressFolder(targetPath, zipStream, folderOffset);

                onNext?.Invoke(true);
            }
            catch (Exception ex)
            {
                Debug.Log("CompressFolder fail : " + ex.Message);
                onNext?.Invoke(false);
            }
            finally
            {
                if (zipStream != null)
                {
                    zipStream.IsStreamOwner = true;
                    zipStream.Close();
                }
            }
        }

        /// <summary>
        /// Coroutine form of compression. A null behaviour or a missing source folder reports (0,
        /// 0) progress and false before any file is created. The full file list is collected up
        /// front, and the coroutine then writes at compression level 3.
        /// </summary>
        public static void CompressFolderAsync(MonoBehaviour behaviour, string desPath, string password, string targetPath, Action<int, int> progress, Action<bool> onNext)
        {
            if (behaviour == null || !Directory.Exists(targetPath))
            {
                progress?.Invoke(0, 0);
                onNext?.Invoke(false);
                return;
            }

            ZipStrings.CodePage = ZipStrings.SystemDefaultCodePage;

            var dir = Path.GetDirectoryName(desPath);

            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);

            var files = GetFileList(targetPath);

            FileStream fileStream = File.Create(desPath);
            ZipOutputStream zipStream = new ZipOutputStream(fileStream);
            zipStream.SetLevel(3);
            zipStream.Password = password;

            int folderOffset = targetPath.Length + (targetPath.EndsWith("\\") || targetPath.EndsWith("/") ? 0 : 1);

            behaviour.StartCoroutine(CompressFolderAsync(
                zipStream,
                folderOffset,
                files,
                progress,
            () =>
            {
                onNext?.Invoke(true);

                // Setting IsStreamOwner makes Close also close the FileStream created above; this
                // happens after onNext returns.
                if (zipStream != null)
                {
                    zipStream.IsStreamOwner = true;
                    zipStream.Close();
                }
            }));
        }

        /// <summary>
        /// Adds this folder's files first, then recurses into each subfolder with the same offset,
        /// so entry names stay relative to the top folder. Each entry carries the file's last write
        /// time and length.
        /// </summary>
        private static void CompressFolder(string targetPath, ZipOutputStream zipStream, int folderOffset)
        {
            string[] files = Directory.GetFiles(targetPath);
            ZipStrings.CodePage = ZipStrings.SystemDefaultCodePage;

            foreach (string file in files)
            {
                FileInfo fileInfo = new FileInfo(file);
                ZipEntry entry = new ZipEntry(ZipEntry.CleanName(file.Substring(folderOffset)));
                entry.DateTime = fileInfo.LastWriteTime;
                entry.Size = fileInfo.Length;

                zipStream.PutNextEntry(entry);

                byte[] buffer = new byte[4096];

                using (FileStream fs = File.OpenRead(file))
                {
                    StreamUtils.Copy(fs, zipStream, buffer);
                }

                zipStream.CloseEntry();
            }

            string[] folders = Directory.GetDirectories(targetPath);

            foreach (string item in folders)
            {
                CompressFolder(item, zipStream, folderOffset);
            }
        }

        /// <summary>
        /// An empty file list finishes at once without any progress report. Otherwise progress
        /// starts at (0, n), the coroutine waits one second, and then it adds one file per frame.
        /// With 3 files, callers see (0,3), (1,3), (2,3), (3,3) and then done.
        /// </summary>
        private static IEnumerator CompressFolderAsync(ZipOutputStream zipStream, int folderOffset, string[] files, Action<int, int> progress, Action done)
        {
            if (files == null || files.Length <= 0)
            {
                done?.Invoke();
                yield break;
            }

            int iMaxCount = files.Length;
            progress?.Invoke(0, iMaxCount);

            yield return new WaitForSeconds(1.0f);

            ZipStrings.CodePage = ZipStrings.SystemDefaultCodePage;

            for (int i = 0; i < files.Length; i++)
            {
                string file = files[i];

                FileInfo fileInfo = new FileInfo(file);
                ZipEntry entry = new ZipEntry(ZipEntry.CleanName(file.Substring(folderOffset)));
                entry.DateTime = fileInfo.LastWriteTime;
                entry.Size = fileInfo.Length;

                zipStream.PutNextEntry(entry);

                byte[] buffer = new byte[4096];

                using (FileStream fs = File.OpenRead(file))
                {
                    StreamUtils.Copy(fs, zipStream, buffer);
                }

                zipStream.CloseEntry();
                progress?.Invoke(i + 1, iMaxCount);
                yield return new WaitForEndOfFrame();
            }
            done?.Invoke();
        }
        #endregion

        #region Extract
        /// <summary>
        /// Blocking extraction. The password is set only when one is given. Each file entry is
        /// written under desPath, with its folders created as needed, and any exception reports
        /// false. Entries that resolve outside desPath are skipped without notice.
        /// </summary>
        public static void ExtractFolder(string fileName, string password, string desPath, Action<bool> onNext)
        {
            ZipFile zipFile = null;

            try
            {
                ZipStrings.CodePage = ZipStrings.SystemDefaultCodePage;

                zipFile = new ZipFile(File.OpenRead(fileName));
                if (!string.IsNullOrEmpty(password))
                {
                    zipFile.Password = password;
                }
                foreach (ZipEntry entry in zipFile)
                {
                    if (entry.IsFile)
                    {
                        string entryName = entry.Name;
                        byte[] buffer = new byte[4096];
                        string fileFullName = Path.Combine(desPath, entryName);
                        if (!IsInsideFolder(desPath, fileFullName))
                            continue;
                        Stream zipStream = zipFile.GetInputStream(entry);
                        string directoryName = Path.GetDirectoryName(fileFullName);
                        if (!string.IsNullOrEmpty(directoryName))
                        {
                            Directory.CreateDirectory(directoryName);
                        }

                        using (FileStream streamWriter = File.Create(fileFullName))
                        {
                            StreamUtils.Copy(zipStream, streamWriter, buffer);
                        }
                    }
                }

                onNext?.Invoke(true);
            }
            catch (Exception ex)
            {
                Debug.Log("ExtractZipFile fail : " + ex.Message);
                onNext?.Invoke(false);
            }
            finally
            {
                if (zipFile != null)
                {
                    zipFile.IsStreamOwner = true;
                    zipFile.Close();
                }
            }
        }

        /// <summary>
        /// Runs the extraction coroutine through FileManager.RunSafely. The second lambda receives
        /// an exception, logs it and reports false, while normal completion reports true. A null
        /// behaviour reports (0, 0) and false at once.
        /// </summary>
        public static void ExtractFolderAsync(MonoBehaviour behaviour, string fileName, string password, string desPath, Action<int, int> progress, Action<bool> onNext)
        {
            if (behaviour == null)
            {
                progress?.Invoke(0, 0);
                onNext?.Invoke(false);
                return;
            }

            behaviour.StartCoroutine(FileManager.RunSafely(ExtractFolderAsync(
                fileName,
                password,
                desPath,
                progress,
            () =>
            {
                onNext?.Invoke(true);
            }), ex =>
            {
                Debug.Log("ExtractZipFile fail : " + ex.Message);
                onNext?.Invoke(false);
            }));
        }

        /// <summary>
        /// Progress counts every archive entry, directories included, but is reported only after a
        /// file is written, so the numbers can jump. For example, entries [folder/, folder/a.txt]
        /// give (0, 2) and then (2, 2). Entries skipped by IsInsideFolder report nothing.
        /// </summary>
        private static IEnumerator ExtractFolderAsync(string fileName, string password, string desPath, Action<int, int> progress, Action done)
        {
            var stream = File.OpenRead(fileName);
            ZipFile zipFile = null;
            try
            {
                zipFile = new ZipFile(stream);

                if (!string.IsNullOrEmpty(password))
                {
                    zipFile.Password = password;
                }

                int iMaxCount = (int)zipFile.Count;
                progress?.Invoke(0, iMaxCount);

                yield return new WaitForSeconds(1.0f);

                ZipStrings.CodePage = ZipStrings.SystemDefaultCodePage;

                int iCount = 0;
                foreach (ZipEntry entry in zipFile)
                {
                    iCount++;

                    if (entry.IsFile)
                    {
                        string entryName = entry.Name;
                        byte[] buffer = new byte[4096];
                        string fileFullName = Path.Combine(desPath, entryName);
                        if (!IsInsideFolder(desPath, fileFullName))
                            continue;
                        Stream zipStream = zipFile.GetInputStream(entry);
                        string directoryName = Path.GetDirectoryName(fileFullName);
                        if (!string.IsNullOrEmpty(directoryName))
                        {
                            Directory.CreateDirectory(directoryName);
                        }

                        using (FileStream streamWriter = File.Create(fileFullName))
                        {
                            StreamUtils.Copy(zipStream, streamWriter, buffer);
                        }
                        progress?.Invoke(iCount, iMaxCount);
                        yield return new WaitForEndOfFrame();
                    }
                }
            }
            finally
            {
                // If the ZipFile constructor threw, the raw FileStream is closed directly;
                // otherwise closing the owning ZipFile closes it.
                if (zipFile != null)
                {
                    zipFile.IsStreamOwner = true;
                    zipFile.Close();
                }
                else
                    stream.Close();
            }

            // done runs only after a full pass; an exception leaves the coroutine before reaching
            // it.
            done?.Invoke();
        }
        #endregion

        /// <summary>
        /// Resolves both paths to absolute form and checks the prefix with a case-sensitive ordinal
        /// comparison. The separator appended to root keeps a sibling such as /data/out2 from
        /// matching /data/out. An entry named ../x.txt resolves above root and returns false. An
        /// empty folder means the current directory.
        /// </summary>
        internal static bool IsInsideFolder(string folder, string fullName)
        {
            string root = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()) && !root.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
                root += Path.DirectorySeparatorChar;

            return Path.GetFullPath(fullName).StartsWith(root, StringComparison.Ordinal);
        }

        /// <summary>
        /// Counts the files in path and in all nested folders, recursing depth-first.
        /// </summary>
        private static int GetFileCount(string path)
        {
            var fileCount = Directory.GetFiles(path).Length;
            var directories = Directory.GetDirectories(path);

            if (directories.Length != 0)
            {
                foreach (var item in directories)
                {
                    fileCount += GetFileCount(item);
                }
            }

            return fileCount;
        }

        /// <summary>
        /// Returns this folder's files, followed by each subfolder's files in depth-first order.
        /// The array grows by a copy for each subfolder that contains files.
        /// </summary>
        private static string[] GetFileList(string path)
        {
            string[] files = Directory.GetFiles(path);
            string[] folders = Directory.GetDirectories(path);

            if (folders.Length != 0)
            {
                foreach (var item in folders)
                {
                    string[] subFiles = GetFileList(item);
                    if (subFiles.Length != 0)
                    {
                        int index = files.Length;
                        string[] newFiles = new string[index + subFiles.Length];

                        files.CopyTo(newFiles, 0);
                        for (int i = 0; i < subFiles.Length; i++)
                            newFiles[index + i] = subFiles[i];
                        files = newFiles;
                    }
                }
            }

            return files;
        }
    }
}
