/*
 * Backs up and restores the persistent PROJECT folder, and reads mesh pack headers from .smd
 * files. Restore starts in RestoreProject, which lets the user pick a file and sends it, by its
 * extension, to a zip extractor, a BinaryFormatter dictionary reader or the streamed archive
 * reader. Backup starts in StartBackup, which writes that streamed archive. The streamed backup
 * and restore share the isBackupInProgress flag, so only one of them runs at a time. Both run as
 * Unity coroutines that yield to keep frames responsive, and they report progress and a final
 * result through callbacks that drive the download popup. The SMD helpers fill the shared
 * _projSTLPackHeaders dictionary that IsExistSMDPackHeader queries, and they can patch start
 * indices in raw header bytes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SysaTix.Core.Defines;
using SysaTix.Core.Zip;
using System.Text;
using System.IO;
using Crosstales.FB;
using SysaTix.Content.Popup;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading.Tasks;

namespace SysaTix.Core.Files
{
    public partial class FileManager : MonoBehaviour
    {
        /// <summary>
        /// Lets the user pick one backup file and restores it into the persistent PROJECT folder;
        /// the picker filter lists the extensions in ConstFileValue.BackFileExts. A cancelled
        /// dialog only logs, while a name or extension that does not match shows the failure popup.
        /// </summary>
        public void RestoreProject()
        {
            ExtensionInfo extensionInfo = new ExtensionInfo("Backup File", new string[] { "public.item" }, ConstFileValue.BackFileExts);
            ExtensionFilter extension = new ExtensionFilter(extensionInfo.title, extensionInfo.extend);

            // The dialog opens in the persistent path; an empty result means nothing was chosen.
            string fileName = FileBrowser.Instance.OpenSingleFile(this.GetLanguageData(80023), FilePath.GetPersistentPath(), string.Empty, extension);

            if (string.IsNullOrEmpty(fileName))
            {
                Debug.Log(string.Format("Restore - Error 00001"));
                return;
            }

            // Copies the chosen path character by character, so builder.ToString() always equals
            // fileName.
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < fileName.Length; i++)
            {
                builder.Append(fileName[i]);
            }

            // The fixed prefix is searched for anywhere in the full path, including folder names,
            // not only at the start of the file name; StartBackup gives its archives this prefix.
            if (builder.ToString().Contains("SysaTix_") == false)
            {
                StringBuilder backMsg = new StringBuilder();
                backMsg.AppendLine(this.GetLanguageData(80023));
                backMsg.AppendLine();
                backMsg.AppendLine(this.GetLanguageData(91092));
                UIPopupManager.Instance.PopupOpen(PopupButtonType.CHECK, backMsg.ToString(), null);
                return;
            }



            // The extension is lowercased and matched with Contains, a substring test, so the
            // branches are tried in the order 0, 2, 4 and the first match wins.
            var fileExtension = System.IO.Path.GetExtension(builder.ToString()).ToLower();

            if (fileExtension.Contains(ConstFileValue.BackFileExts[0]))
            {
                // Index 0 goes to the zip extractor, index 2 to the BinaryFormatter dictionary
                // coroutine and index 4 to the streamed archive reader that matches StartBackup's
                // format; all three restore into the PROJECT folder that StartBackup reads.
                RestoreProjectToZip(builder.ToString(), FilePath.GetPersistentPath() + "PROJECT/");
            }
            else if (fileExtension.Contains(ConstFileValue.BackFileExts[2]))
            {
                StartCoroutine(RestoreProjectToBinary(builder.ToString(), FilePath.GetPersistentPath() + "PROJECT/"));
            }
            else if (fileExtension.Contains(ConstFileValue.BackFileExts[4]))
            {
                StartRestore(builder.ToString(), FilePath.GetPersistentPath() + "PROJECT/");
            }
            else
            {
                Debug.Log(string.Format("restore failed {0}", builder.ToString()));
                StringBuilder backMsg = new StringBuilder();
                backMsg.AppendLine(this.GetLanguageData(80023));
                backMsg.AppendLine();
                backMsg.AppendLine(this.GetLanguageData(91092));
                UIPopupManager.Instance.PopupOpen(PopupButtonType.CHECK, backMsg.ToString(), null);
            }
        }

        /// <summary>
        /// Extracts a zip backup asynchronously into destPath while the download popup shows
        /// progress; the result popup opens from the completion callback, after the download popup
        /// has closed.
        /// </summary>
        public void RestoreProjectToZip(string fileName, string destPath)
        {
            UIPopupManager.Instance.DownloadOpen(this.GetLanguageData(80023));

            ZipFileLoaderEX.ExtractFolderAsync(this, fileName, null, destPath, (current, maxCount) =>
            {
                // Progress is a percentage, e.g. current 3 of maxCount 12 gives 25.
                float fProgress = ((float)current / (float)maxCount) * 100f;

                UIPopupManager.Instance.DownloadProgress(string.Format("{0} / {1}", current, maxCount), fProgress);
            },

            (isSuccess) =>
            {
                UIPopupManager.Instance.DownloadClose();

                if (isSuccess)
                {
                    StringBuilder backMsg = new StringBuilder();
                    backMsg.AppendLine(this.GetLanguageData(80023));
                    backMsg.AppendLine();
                    backMsg.AppendLine(this.GetLanguageData(91091));
                    UIPopupManager.Instance.PopupOpen(PopupButtonType.CHECK, backMsg.ToString(), null);
                }
                else
                {
                    StringBuilder backMsg = new StringBuilder();
                    backMsg.AppendLine(this.GetLanguageData(80023));
                    backMsg.AppendLine();
                    backMsg.AppendLine(this.GetLanguageData(91092));
                    UIPopupManager.Instance.PopupOpen(PopupButtonType.CHECK, backMsg.ToString(), null);
                }
            });
        }


        /// <summary>
        /// Restores a backup stored as one BinaryFormatter-serialized Dictionary&lt;string,
        /// byte[]&gt; that maps a path relative to destPath to that file's bytes. The whole file is
        /// read into memory first. Each entry is then written out in its own step with a 0.1 s
        /// wait, and a single result popup reports whether every step succeeded.
        /// </summary>
        public IEnumerator RestoreProjectToBinary(string fileName, string destPath)
        {
            UIPopupManager.Instance.DownloadOpen(this.GetLanguageData(80023));

            bool isSuccess = true;

            BinaryFormatter binaryFormatter = new BinaryFormatter();
            // The binder limits which types the deserializer may bind; a refused type throws, and
            // the catch below turns that into a failed restore.
            binaryFormatter.Binder = new RestoreDictionaryBinder();

            using (MemoryStream mStream = new MemoryStream())
            {
                Dictionary<string, byte[]> dicFiles = null;

                try
                {
                    byte[] bytes = File.ReadAllBytes(fileName);
                    mStream.Write(bytes, 0, bytes.Length);
                    // Rewinds after writing so Deserialize reads from the first byte.
                    mStream.Position = 0;

                    // The as cast leaves dicFiles null when the graph is some other type, and the
                    // loop below is then skipped.
                    dicFiles = binaryFormatter.Deserialize(mStream) as Dictionary<string, byte[]>;
                }
                catch (Exception exe)
                {
                    Debug.Log(string.Format("restore file load failed : {0} msg : {1}", fileName, exe.Message));
                    isSuccess = false;
                }

                int count = 0;

                if (dicFiles != null)
                {
                    var iter = dicFiles.GetEnumerator();

                    while (iter.MoveNext())
                    {
                        string contentsPath = iter.Current.Key;

                        // Each key is checked with IsInsideFolder before anything is written. A
                        // refused entry marks the restore failed, still advances count, and is
                        // skipped without a progress update.
                        if (ZipFileLoaderEX.IsInsideFolder(destPath, destPath + contentsPath) == false)
                        {
                            Debug.Log(string.Format("restory file path not allowed : {0}", contentsPath));
                            isSuccess = false;
                            count = count + 1;
                            continue;
                        }

                        // Missing parent folders are created first, because WriteAllBytes would
                        // fail for a key in a nested folder that does not exist yet.
                        string directoryName = Path.GetDirectoryName(destPath + contentsPath);
                        string fullPath = Path.GetFullPath(destPath + contentsPath);

                        if (Directory.Exists(directoryName) == false)
                            Directory.CreateDirectory(directoryName);

                        try
                        {
                            // A write failure marks the restore failed, but the loop goes on with
                            // the remaining entries.
                            File.WriteAllBytes(fullPath, iter.Current.Value);
                        }
                        catch (Exception exe)
                        {
                            Debug.Log(string.Format("restory file save failed : {0} msg : {1}", fullPath, exe.Message));
                            isSuccess = false;
                        }

                        // Uses count + 1 because count is advanced only afterwards, e.g. the first
                        // of 4 files shows 1 / 4 and 25.
                        float fProgress = ((float)(count + 1) / (float)dicFiles.Count) * 100f;
                        UIPopupManager.Instance.DownloadProgress(string.Format("{0} / {1}", count + 1, dicFiles.Count), fProgress);

                        count = count + 1;

                        // Waiting 0.1 s per file means 50 files take at least 5 seconds.
                        yield return new WaitForSeconds(0.1f);
                    }
                }

                UIPopupManager.Instance.DownloadClose();

                if (isSuccess)
                {
                    StringBuilder backMsg = new StringBuilder();
                    backMsg.AppendLine(this.GetLanguageData(80023));
                    backMsg.AppendLine();
                    backMsg.AppendLine(this.GetLanguageData(91091));
                    UIPopupManager.Instance.PopupOpen(PopupButtonType.CHECK, backMsg.ToString(), null);
                }
                else
                {
                    StringBuilder backMsg = new StringBuilder();
                    backMsg.AppendLine(this.GetLanguageData(80023));
                    backMsg.AppendLine();
                    backMsg.AppendLine(this.GetLanguageData(91092));
                    UIPopupManager.Instance.PopupOpen(PopupButtonType.CHECK, backMsg.ToString(), null);
                }

                dicFiles?.Clear();

                binaryFormatter = null;
            }
        }

        /// <summary>
        /// 백업 파일 역직렬화 시 허용 타입 제한
        /// </summary>
        private sealed class RestoreDictionaryBinder : SerializationBinder
        {
            /// <summary>
            /// Resolves a type only when its assembly name starts with mscorlib, its type name lies
            /// under System.Collections.Generic, and IsAllowedType accepts the resolved type. Every
            /// other request throws SerializationException, so Deserialize fails instead of
            /// creating the object.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (assemblyName.StartsWith("mscorlib") && typeName.StartsWith("System.Collections.Generic."))
                {
                    Type type = Type.GetType(string.Format("{0}, {1}", typeName, assemblyName));
                    if (type != null && IsAllowedType(type))
                        return type;
                }

                throw new SerializationException("restore type not allowed : " + typeName);
            }

            /// <summary>
            /// Accepts string, byte[], arrays of accepted types, and System.Collections.Generic
            /// types whose generic arguments are all accepted. Dictionary&lt;string, byte[]&gt;
            /// passes because the namespace matches and both arguments pass, while
            /// Dictionary&lt;string, int&gt; fails on int. A type in that namespace with no generic
            /// arguments also passes.
            /// </summary>
            private static bool IsAllowedType(Type type)
            {
                if (type == typeof(string) || type == typeof(byte[]))
                    return true;

                if (type.IsArray)
                    return IsAllowedType(type.GetElementType());

                if (type.Namespace != "System.Collections.Generic")
                    return false;

                foreach (Type argument in type.GetGenericArguments())
                {
                    if (IsAllowedType(argument) == false)
                        return false;
                }

                return true;
            }
        }

        /// <summary>
        /// 대용량 파일 백업 시작 (멀티스레드 + 비동기 처리)
        /// </summary>
        public void StartBackup()
        {
            // Backup and restore share this flag, so a backup is refused while either is running;
            // the coroutine sets and clears it.
            if (isBackupInProgress)
            {
                Debug.LogWarning("백업이 이미 진행 중입니다.");
                return;
            }

            var path = FilePath.GetPersistentPath();
            var sourceFolder = $"PROJECT/";
            var backuppath = $"BACKUP/";
            // Names the archive with the fixed prefix, a yyyyMMdd_HHmmss local timestamp and
            // extension index 4; RestoreProject checks for these and routes the file to
            // StartRestore.
            var backupFile = $"{"SysaTix_"}{DateTime.Now.ToString("yyyyMMdd_HHmmss")}_backup.{ConstFileValue.BackFileExts[4]}";

            UIPopupManager.Instance.DownloadOpen(this.GetLanguageData((int)LanguageID.DOWNLOAD_017));

            StartCoroutine(BackupToBinaryCoroutine(path + sourceFolder, path + backuppath + backupFile,
            (fileCount, progress) =>
            {
                // The coroutine reports a "done/total" text and a 0 to 1 fraction, which the popup
                // receives as a percentage.
                UIPopupManager.Instance.DownloadProgress(fileCount, progress * 100);
            },
            async (isSuccess) =>
            {
                // This lambda is async and is passed as Action<bool>, so it runs as async void.
                // The waits keep the popup up for a moment before it closes, and again before the
                // folder or the failure popup opens.
                await Task.Delay(1000);

                UIPopupManager.Instance.DownloadClose();

                await Task.Delay(100);

                if (isSuccess)
                {
                    // On success the backup folder is opened in the system file browser.
                    OpenInFileBrowser.Open(path + backuppath);
                }
                else
                {
                    StringBuilder backMsg = new StringBuilder();
                    backMsg.AppendLine(this.GetLanguageData(80023));
                    backMsg.AppendLine();
                    backMsg.AppendLine(this.GetLanguageData(91098));
                    UIPopupManager.Instance.PopupOpen(PopupButtonType.CHECK, backMsg.ToString(), null);
                }
            }));
        }

        /// <summary>
        /// 단일 바이너리 백업 코루틴
        /// </summary>
        private IEnumerator BackupToBinaryCoroutine(string sourceFolder, string backupFile, Action<string, float> progress = null, Action<bool> done = null)
        {
            // Builds the archive in three steps: collect file entries, write the header and data,
            // then confirm the output exists. Every early exit clears isBackupInProgress and
            // reports false through done.
            isBackupInProgress = true;

            // 소스 폴더 존재 확인
            if (!Directory.Exists(sourceFolder))
            {
                Debug.LogError($"소스 폴더가 존재하지 않습니다: {sourceFolder}");
                isBackupInProgress = false;
                done?.Invoke(false);
                yield break;
            }

            // 백업 파일 경로 확인
            try
            {
                // An exception from FileEX.CreateEmptyFolder ends the backup before any scanning.
                FileEX.CreateEmptyFolder(backupFile);
            }
            catch (Exception e)
            {
                Debug.LogError($"디렉토리 생성 실패: {e.Message}");
                isBackupInProgress = false;
                done?.Invoke(false);
                yield break;
            }

            Debug.Log($"백업 시작: {sourceFolder} -> {backupFile}");

            // 1. 파일 목록 수집 (비동기) - 별도 코루틴으로 분리
            List<FileEntry> fileEntries = new List<FileEntry>();

            // Yielding the nested IEnumerator makes Unity run it to the end before this coroutine
            // continues; fileEntries is filled in place.
            yield return CollectFilesCoroutine(sourceFolder, sourceFolder, fileEntries);

            // An empty source folder counts as a failed backup, and no archive is written.
            if (fileEntries.Count == 0)
            {
                Debug.LogWarning("백업할 파일이 없습니다.");
                isBackupInProgress = false;
                done?.Invoke(false);
                yield break;
            }

            Debug.Log($"총 {fileEntries.Count}개 파일을 백업합니다.");

            // 2. 바이너리 파일 작성 (비동기)
            yield return WriteBinaryArchiveCoroutine(backupFile, fileEntries, progress);

            // 3. 최종 완료 확인
            try
            {
                // WriteBinaryArchiveCoroutine returns no result of its own. When it fails it
                // deletes the partial archive, so reading Length here throws and the backup is
                // reported as failed.
                long finalSize = new FileInfo(backupFile).Length;
                Debug.Log($"백업 완료! 파일: {backupFile} (크기: {finalSize})");
                done?.Invoke(true);
            }
            catch (Exception e)
            {
                Debug.LogError($"백업 파일 확인 실패: {e.Message}");
                done?.Invoke(false);
            }

            isBackupInProgress = false;
        }

        /// <summary>
        /// 파일 목록 수집 코루틴
        /// </summary>
        private IEnumerator CollectFilesCoroutine(string currentDir, string baseDir, List<FileEntry> fileEntries)
        {
            // Walks the tree breadth-first from currentDir using a queue instead of recursion,
            // adding one FileEntry per readable file with its path relative to baseDir. The sizes
            // and times captured here become the archive index, and restore splits the data stream
            // by these sizes, so each file must keep this length until its bytes are copied.
            Queue<string> directories = new Queue<string>();
            directories.Enqueue(currentDir);
            int processedDirs = 0;

            while (directories.Count > 0)
            {
                string dir = directories.Dequeue();

                // 디렉토리 내 파일 처리
                string[] files = null;
                string[] subDirs = null;

                try
                {
                    files = Directory.GetFiles(dir);
                    subDirs = Directory.GetDirectories(dir);
                }
                catch (Exception e)
                {
                    Debug.LogWarning($"디렉토리 접근 오류: {dir} - {e.Message}");
                    // A folder that cannot be listed is skipped together with everything under it,
                    // because its subfolders never reach the queue.
                    continue;
                }

                // 파일 처리
                foreach (string file in files)
                {
                    try
                    {
                        // A file whose info cannot be read is logged and left out, so it appears
                        // in neither the index nor the data.
                        FileInfo fileInfo = new FileInfo(file);
                        string relativePath = FilePath.GetRelativePath(baseDir, file);

                        var entry = new FileEntry
                        {
                            RelativePath = relativePath,
                            FullPath = file,
                            FileSize = fileInfo.Length,
                            CreationTime = fileInfo.CreationTime,
                            LastWriteTime = fileInfo.LastWriteTime
                        };

                        fileEntries.Add(entry);
                    }
                    catch (Exception e)
                    {
                        Debug.LogWarning($"파일 정보 읽기 오류: {file} - {e.Message}");
                    }
                }

                // 하위 디렉토리 큐에 추가
                foreach (string subDir in subDirs)
                {
                    directories.Enqueue(subDir);
                }

                processedDirs++;

                // 10개 디렉토리 처리마다 프레임 양보
                if (processedDirs % 10 == 0)
                {
                    // Yields one frame after every tenth folder, e.g. 25 folders give yields after
                    // the 10th and the 20th.
                    yield return null;
                }
            }
        }

        /// <summary>
        /// 바이너리 아카이브 작성 코루틴
        /// </summary>
        private IEnumerator WriteBinaryArchiveCoroutine(string targetFile, List<FileEntry> fileEntries, Action<string, float> progress = null)
        {
            // Writes the archive as a header, an index and then the file contents. The header is
            // three Int32 version numbers (1, 0, 0) and an Int32 entry count. Each index entry is
            // a length-prefixed UTF-8 path, an Int64 size and two Int64 DateTime.ToBinary values.
            // After the index, every file's raw bytes follow back to back in index order, with no
            // separators.
            FileStream fs = null;
            BinaryWriter writer = null;

            try
            {
                // FileMode.Create truncates an existing file of the same name, and FileShare.None
                // stops others from opening it while it is being written.
                fs = new FileStream(targetFile, FileMode.Create, FileAccess.Write, FileShare.None, BUFFER_SIZE);
                writer = new BinaryWriter(fs, System.Text.Encoding.UTF8);

                writer.Write(1);  // 주 버전
                writer.Write(0);  // 부 버전
                writer.Write(0);  // 서브 버전
                writer.Write(fileEntries.Count); // 파일 개수

                foreach (var entry in fileEntries)
                {
                    writer.Write(entry.RelativePath);
                    writer.Write(entry.FileSize);
                    writer.Write(entry.CreationTime.ToBinary());
                    writer.Write(entry.LastWriteTime.ToBinary());
                }
            }
            catch (Exception e)
            {
                Debug.LogError($"백업 파일 헤더 작성 실패: {e.Message}");
                // Any header failure closes the streams and deletes the partial file.
                DiscardIncompleteBackup(writer, fs, targetFile);
                yield break;
            }

            // 실제 파일 데이터 작성 (비동기)
            int processedFiles = 0;

            Exception writeError = null;

            foreach (var entry in fileEntries)
            {
                // RunSafely turns an exception from one file's copy into writeError, and the first
                // such error discards the whole archive.
                yield return RunSafely(WriteFileDataCoroutine(writer, entry), e => writeError = e);

                if (writeError != null)
                {
                    Debug.LogError($"백업 파일 데이터 작성 실패: {writeError.Message}");
                    DiscardIncompleteBackup(writer, fs, targetFile);
                    yield break;
                }

                processedFiles++;

                string progressFileCount = $"{processedFiles}/{fileEntries.Count}";
                // The fraction goes from 0 to 1, e.g. 3 of 12 files gives 0.25.
                float progressMax = (float)processedFiles / (float)fileEntries.Count;

                progress?.Invoke(progressFileCount, progressMax);
            }

            // The streams are closed here only on success; the error paths close them through
            // DiscardIncompleteBackup.
            writer?.Close();
            fs?.Close();
        }

        /// <summary>
        /// 개별 파일 데이터 작성 코루틴
        /// </summary>
        private IEnumerator WriteFileDataCoroutine(BinaryWriter writer, FileEntry entry)
        {
            // Copies one file's bytes into the archive in BUFFER_SIZE chunks. A file that cannot
            // be opened throws on the first MoveNext, which RunSafely reports to the caller.
            FileStream sourceStream = OpenFileForRead(entry.FullPath);
            if (sourceStream == null)
            {
                Debug.LogError($"파일 열기 실패: {entry.FullPath}");
                throw new IOException($"파일 열기 실패: {entry.FullPath}");
            }

            byte[] buffer = new byte[BUFFER_SIZE];
            long totalBytesRead = 0;
            int bytesRead;

            // Read may return fewer bytes than requested, and only the bytes actually read are
            // written, so the archive receives exactly the file's current length.
            while ((bytesRead = sourceStream.Read(buffer, 0, buffer.Length)) > 0)
            {
                writer.Write(buffer, 0, bytesRead);
                totalBytesRead += bytesRead;

                // 1MB마다 프레임 양보
                if (totalBytesRead % (1024 * 1024) < BUFFER_SIZE)
                {
                    // The test holds when the running total has passed a 1 MiB boundary by less
                    // than one buffer, giving about one yield per MiB. A first read shorter than
                    // BUFFER_SIZE also passes, so a small file yields once.
                    yield return null;
                }
            }

            sourceStream?.Close();
        }

        /// <summary>
        /// 읽기용 파일스트림 생성
        /// </summary>
        private FileStream OpenFileForRead(string filePath)
        {
            try
            {
                // Returns null instead of throwing when the file cannot be opened; FileShare.Read
                // still lets other readers open it.
                return new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read, BUFFER_SIZE);
            }
            catch (Exception e)
            {
                Debug.LogError($"파일 열기 실패: {filePath} - {e.Message}");
                return null;
            }
        }

        /// <summary>
        /// 대용량 파일 복원 시작 (멀티스레드 + 비동기 처리)
        /// </summary>
        public void StartRestore(string backupFile, string restoreFolder)
        {
            // Shares the backup flag, so a restore is refused while a backup or another restore is
            // running.
            if (isBackupInProgress)
            {
                Debug.LogWarning("작업이 이미 진행 중입니다.");
                return;
            }

            UIPopupManager.Instance.DownloadOpen(this.GetLanguageData(80023));

            // Both callbacks mirror StartBackup: the progress fraction becomes a percentage, and
            // the async result handler waits briefly, closes the popup, then shows the result
            // popup.
            StartCoroutine(RestoreFromBinaryCoroutine(backupFile, restoreFolder,
            (fileCount, progress) =>
            {
                UIPopupManager.Instance.DownloadProgress(fileCount, progress * 100);
            },
            async (isSuccess) =>
            {
                await Task.Delay(300);

                UIPopupManager.Instance.DownloadClose();

                await Task.Delay(100);

                if (isSuccess)
                {
                    StringBuilder backMsg = new StringBuilder();
                    backMsg.AppendLine(this.GetLanguageData(80023));
                    backMsg.AppendLine();
                    backMsg.AppendLine(this.GetLanguageData(91091));
                    UIPopupManager.Instance.PopupOpen(PopupButtonType.CHECK, backMsg.ToString(), null);
                }
                else
                {
                    StringBuilder backMsg = new StringBuilder();
                    backMsg.AppendLine(this.GetLanguageData(80023));
                    backMsg.AppendLine();
                    backMsg.AppendLine(this.GetLanguageData(91092));
                    UIPopupManager.Instance.PopupOpen(PopupButtonType.CHECK, backMsg.ToString(), null);
                }
            }));
        }

        /// <summary>
        /// 바이너리 파일에서 복원하는 코루틴
        /// </summary>
        private IEnumerator RestoreFromBinaryCoroutine(string backupFile, string restoreFolder, Action<string, float> progress = null, Action<bool> done = null)
        {
            // Reads the archive written by WriteBinaryArchiveCoroutine: the header, then the whole
            // index, then each file's bytes in index order, which must match the write order
            // exactly. The first failure closes the reader, clears the flag and reports false, and
            // files already restored stay on disk.
            isBackupInProgress = true;

            // 백업 파일 확인
            if (!File.Exists(backupFile))
            {
                Debug.LogError($"백업 파일이 존재하지 않습니다: {backupFile}");
                isBackupInProgress = false;
                done?.Invoke(false);
                yield break;
            }

            Debug.Log($"복원 시작: {backupFile} -> {restoreFolder}");

            FileStream fs;
            BinaryReader reader;

            try
            {
                fs = new FileStream(backupFile, FileMode.Open, FileAccess.Read, FileShare.Read, BUFFER_SIZE);
                reader = new BinaryReader(fs, System.Text.Encoding.UTF8);
            }
            catch (Exception e)
            {
                Debug.LogError($"백업 파일 열기 실패: {e.Message}");
                isBackupInProgress = false;
                done?.Invoke(false);
                yield break;
            }

            // 백업 파일 헤더 읽기
            int majorVersion = 0, minorVersion = 0, subVersion = 0, fileCount = 0;

            try
            {
                // The version numbers are only logged, so any file that starts with four readable
                // Int32 values passes this step.
                majorVersion = reader.ReadInt32();
                minorVersion = reader.ReadInt32();
                subVersion = reader.ReadInt32();
                fileCount = reader.ReadInt32();

                Debug.Log($"백업 파일 버전: {majorVersion}.{minorVersion}.{subVersion}, 파일 개수: {fileCount}");
            }
            catch (Exception e)
            {
                Debug.LogError($"백업 파일 헤더 읽기 실패: {e.Message}");
                reader?.Close();
                fs?.Close();
                isBackupInProgress = false;
                done?.Invoke(false);
                yield break;
            }

            // 파일 인덱스 읽기
            List<FileEntry> fileEntries = new List<FileEntry>();

            try
            {
                // ReadString reads the same length prefix that BinaryWriter.Write(string) wrote,
                // and FromBinary turns the ToBinary values back into DateTime.
                for (int i = 0; i < fileCount; i++)
                {
                    var entry = new FileEntry
                    {
                        RelativePath = reader.ReadString(),
                        FileSize = reader.ReadInt64(),
                        CreationTime = DateTime.FromBinary(reader.ReadInt64()),
                        LastWriteTime = DateTime.FromBinary(reader.ReadInt64())
                    };

                    fileEntries.Add(entry);
                }
            }
            catch (Exception e)
            {
                Debug.LogError($"파일 인덱스 읽기 실패: {e.Message}");
                reader?.Close();
                fs?.Close();
                isBackupInProgress = false;
                done?.Invoke(false);
                yield break;
            }

            // 실제 데이터 복원 (비동기)
            int restoredFiles = 0;

            Exception restoreError = null;

            foreach (var entry in fileEntries)
            {
                // Path.Combine returns RelativePath alone when it is rooted, so the combined path
                // goes through IsInsideFolder before any write; a refused path ends the restore.
                string targetPath = Path.Combine(restoreFolder, entry.RelativePath);

                if (ZipFileLoaderEX.IsInsideFolder(restoreFolder, targetPath))
                    yield return RunSafely(ReadFileDataCoroutine(reader, targetPath, entry), e => restoreError = e);
                else
                    restoreError = new IOException($"복원 경로 허용 안 됨: {entry.RelativePath}");

                // Only exceptions thrown by ReadFileDataCoroutine arrive here. A folder or file it
                // cannot create is logged there and its bytes are skipped, so the restore
                // continues and can still report success.
                if (restoreError != null)
                {
                    Debug.LogError($"파일 복원 실패: {restoreError.Message}");
                    reader?.Close();
                    fs?.Close();
                    isBackupInProgress = false;
                    done?.Invoke(false);
                    yield break;
                }

                restoredFiles++;

                string progressFileCount = $"{restoredFiles}/{fileCount}";
                // fileCount and fileEntries.Count are equal here, because the index loop either
                // read fileCount entries or ended the restore.
                float progressMax = (float)restoredFiles / (float)fileEntries.Count;

                progress?.Invoke(progressFileCount, progressMax);
            }

            reader?.Close();
            fs?.Close();

            Debug.Log($"복원 완료! 위치: {restoreFolder}");
            isBackupInProgress = false;
            done?.Invoke(true);
        }

        /// <summary>
        /// 개별 파일 데이터 읽기
        /// </summary>
        private IEnumerator ReadFileDataCoroutine(BinaryReader reader, string targetPath, FileEntry entry)
        {
            // Restores one file from the current reader position, which must sit at the start of
            // this entry's bytes. Every path that returns normally consumes entry.FileSize bytes,
            // so the next entry still starts at the right place.
            string directory = Path.GetDirectoryName(targetPath);

            if (!CreateDirectoryIfNeeded(directory))
            {
                Debug.LogError($"디렉토리 생성 실패: {directory}");

                // 디렉토리 생성 실패 시에도 데이터는 읽고 넘어감
                byte[] skipBuffer = new byte[BUFFER_SIZE];
                // Reads and drops this entry's bytes so the reader stays aligned with the next
                // file; an early end of stream simply stops the skip.
                long skipBytes = entry.FileSize;

                while (skipBytes > 0)
                {
                    int bytesToRead = (int)System.Math.Min(skipBuffer.Length, skipBytes);
                    int bytesRead = reader.Read(skipBuffer, 0, bytesToRead);

                    if (bytesRead == 0)
                        break;

                    skipBytes -= bytesRead;
                }
                yield break;
            }

            FileStream targetStream = OpenFileForWrite(targetPath);
            if (targetStream == null)
            {
                Debug.LogError($"파일 생성 실패: {targetPath}");

                // 파일 생성 실패 시에도 데이터는 읽고 넘어감
                byte[] skipBuffer = new byte[BUFFER_SIZE];
                // Same skip as above, used when the target file cannot be opened.
                long skipBytes = entry.FileSize;

                while (skipBytes > 0)
                {
                    int bytesToRead = (int)System.Math.Min(skipBuffer.Length, skipBytes);
                    int bytesRead = reader.Read(skipBuffer, 0, bytesToRead);

                    if (bytesRead == 0)
                        break;

                    skipBytes -= bytesRead;
                }
                yield break;
            }

            byte[] buffer = new byte[BUFFER_SIZE];
            long remainingBytes = entry.FileSize;

            while (remainingBytes > 0)
            {
                int bytesToRead = (int)System.Math.Min(buffer.Length, remainingBytes);
                // BinaryReader.Read may return fewer bytes than requested, so each pass asks only
                // for the bytes still owed, e.g. 2.5 buffers take three reads, the last for half a
                // buffer.
                int bytesRead = reader.Read(buffer, 0, bytesToRead);

                // Zero bytes before FileSize is reached means the archive is shorter than its
                // index claims; the partial file is closed and the exception reaches RunSafely.
                if (bytesRead == 0)
                {
                    Debug.LogError($"예상치 못한 파일 종료: {targetPath}");
                    targetStream.Close();
                    throw new EndOfStreamException($"예상치 못한 파일 종료: {targetPath}");
                }

                targetStream.Write(buffer, 0, bytesRead);
                remainingBytes -= bytesRead;

                // 1MB마다 프레임 양보
                if ((entry.FileSize - remainingBytes) % 1048576L < BUFFER_SIZE)
                {
                    // Same yield of about once per MiB as the backup copy, measured by the bytes
                    // written so far.
                    yield return null;
                }
            }

            targetStream.Close();
            // Timestamps are applied only after the stream is closed, so no buffered write lands
            // after them; a failure there only logs a warning.
            SetFileTimestamps(targetPath, entry.CreationTime, entry.LastWriteTime);
        }

        // ═══════════════════════════════════════════════════
        // 헬퍼 메서드들
        // ═══════════════════════════════════════════════════

        private FileStream OpenFileForWrite(string filePath)
        {
            try
            {
                // FileMode.Create overwrites a file already at the target path. On failure null is
                // returned, and the caller then skips the entry's bytes.
                return new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None, BUFFER_SIZE);
            }
            catch (Exception e)
            {
                Debug.LogError($"파일 생성 실패: {filePath} - {e.Message}");
                return null;
            }
        }

        /// <summary>
        /// Returns true when the folder already exists or was created, and false after a logged
        /// failure.
        /// </summary>
        private bool CreateDirectoryIfNeeded(string directory)
        {
            if (Directory.Exists(directory))
                return true;

            try
            {
                Directory.CreateDirectory(directory);
                return true;
            }
            catch (Exception e)
            {
                Debug.LogError($"디렉토리 생성 실패: {directory} - {e.Message}");
                return false;
            }
        }


        /// <summary>
        /// 파일 타임스탬프 설정
        /// </summary>
        private void SetFileTimestamps(string filePath, DateTime creationTime, DateTime lastWriteTime)
        {
            // Failures here only log a warning, so a restore never fails because of timestamps.
            try
            {
                File.SetCreationTime(filePath, creationTime);
                File.SetLastWriteTime(filePath, lastWriteTime);
            }
            catch (Exception e)
            {
                Debug.LogWarning($"타임스탬프 설정 실패: {filePath} - {e.Message}");
            }
        }

        /// <summary>
        /// Runs a coroutine step by step, and if MoveNext throws, passes the exception to onError
        /// and ends, so the calling coroutine is not stopped. C# does not allow yield return inside
        /// a try that has a catch, so each step's value is captured inside the try and yielded
        /// after it. Nested IEnumerators that the routine yields are passed on unchanged, so
        /// exceptions inside them are not caught here.
        /// </summary>
        internal static IEnumerator RunSafely(IEnumerator routine, Action<Exception> onError)
        {
            while (true)
            {
                object current;
                try
                {
                    if (routine.MoveNext() == false)
                        yield break;
                    current = routine.Current;
                }
                catch (Exception e)
                {
                    onError?.Invoke(e);
                    yield break;
                }
                yield return current;
            }
        }

        /// <summary>
        /// Closes and then deletes a partial archive. Each step has its own try, so a failed close
        /// still leads to the delete attempt, and both steps only log on failure.
        /// </summary>
        private void DiscardIncompleteBackup(BinaryWriter writer, FileStream fs, string filePath)
        {
            try
            {
                writer?.Close();
                fs?.Close();
            }
            catch (Exception e)
            {
                Debug.LogWarning($"백업 파일 닫기 실패: {filePath} - {e.Message}");
            }

            try
            {
                File.Delete(filePath);
            }
            catch (Exception e)
            {
                Debug.LogWarning($"백업 파일 삭제 실패: {filePath} - {e.Message}");
            }
        }


        /// <summary>
        /// Lowers each component of vDest to the smallest of itself and the three vectors, e.g.
        /// vDest (5,5,5) with (1,9,3), (4,2,8) and (6,7,0) becomes (1,2,0).
        /// </summary>
        private static void MinimumVector(ref Vector3 vDest, Vector3 v1, Vector3 v2, Vector3 v3)
        {
            vDest.x = Mathf.Min(vDest.x, Mathf.Min(v3.x, Mathf.Min(v1.x, v2.x)));
            vDest.y = Mathf.Min(vDest.y, Mathf.Min(v3.y, Mathf.Min(v1.y, v2.y)));
            vDest.z = Mathf.Min(vDest.z, Mathf.Min(v3.z, Mathf.Min(v1.z, v2.z)));
        }

        /// <summary>
        /// Does the same per-component fold with Max; the example above gives (6,9,8).
        /// </summary>
        private static void MaximumVector(ref Vector3 vDest, Vector3 v1, Vector3 v2, Vector3 v3)
        {
            vDest.x = Mathf.Max(vDest.x, Mathf.Max(v3.x, Mathf.Max(v1.x, v2.x)));
            vDest.y = Mathf.Max(vDest.y, Mathf.Max(v3.y, Mathf.Max(v1.y, v2.y)));
            vDest.z = Mathf.Max(vDest.z, Mathf.Max(v3.z, Mathf.Max(v1.z, v2.z)));
        }

        /// <summary>
        /// Looks for m_&lt;fileName&gt;.smd under PROJECT/&lt;orderNo&gt;/ in the persistent path,
        /// falls back to the same path under streaming assets, then parses the file's header into
        /// _projSTLPackHeaders. The result goes to call synchronously: LOAD_FAIL for empty input, a
        /// missing file or a parse error, HASHING_FAIL for a failed hash check, and BUFFER_SUCCESS
        /// otherwise.
        /// </summary>
        public void SMDPackHeaderLoadBytes(string orderNo, string fileName, Action<FileLoadState> call)
        {
            if (string.IsNullOrEmpty(orderNo) || string.IsNullOrEmpty(fileName))
            {
                call?.Invoke(FileLoadState.LOAD_FAIL);
                return;
            }

            StringBuilder path = new StringBuilder();
            path.Append(FilePath.GetPersistentPath());
            path.Append("PROJECT/");
            path.Append(orderNo);
            path.Append("/");
            path.Append("m_");
            path.Append(fileName);
            path.Append(".smd");

            if (File.Exists(path.ToString()) == false)
            {
                // Clears the builder and rebuilds the same relative path under streaming assets.
                path.Remove(0, path.Length);
                path.Append(FilePath.GetStreamingAssetsPath());
                path.Append("PROJECT/");
                path.Append(orderNo);
                path.Append("/");
                path.Append("m_");
                path.Append(fileName);
                path.Append(".smd");
            }

            if (File.Exists(path.ToString()) == false)
            {
                call?.Invoke(FileLoadState.LOAD_FAIL);
                return;
            }

            bool bParse = false;
            
            try
            {
                byte[] bytesAll = File.ReadAllBytes(path.ToString());

                int hashIndex;
                bool hashCheck;

                // A first Int32 of zero marks a hashed file, e.g. a file that starts with four
                // zero bytes gets hashIndex 1 and hashCheck true; any other value means the bytes
                // are loaded as they are. A file shorter than four bytes makes BitConverter throw,
                // which ends in LOAD_FAIL.
                if (BitConverter.ToInt32(bytesAll, 0) != 0)
                {
                    hashIndex = 0;
                }
                else
                {
                    hashIndex = 1;
                }
                hashCheck = hashIndex == 1 ? true : false;

                // 파일 해시체크
                byte[] bytesBody = null;

                if (hashCheck) // 해시체크 후 완료(원시파일 로드)
                {
                    // On a failed check the method returns from inside the try, so this path skips
                    // the final callback and UnloadUnusedAssets.
                    if (CryptoEX.CheckMD5ofSMDorCTD(bytesAll, out bytesBody) == false)
                    {
                        call?.Invoke(FileLoadState.HASHING_FAIL);
                        return;
                    }
                }
                else
                {
                    // 해시체크 없는 파일(AB번들파일) 로드 및 파싱
                    bytesBody = bytesAll;
                }

                // 파일 헤더 파싱
                bParse = IsSMDHeaderParsing(bytesBody, hashCheck);
            }
            catch (Exception e)
            {
                Debug.Log("SMDPackHeaderLoadBytes fail ! : " + e.Message);
            }

            call?.Invoke(bParse ? FileLoadState.BUFFER_SUCCESS : FileLoadState.LOAD_FAIL);

            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Parses a pack header into _projSTLPackHeaders, keyed by pack name. After an optional
        /// 4-byte skip for hashed files, the layout is Int32 high and low version, a 4-byte
        /// checksum and an Int32 pack count. Each pack has a PackNameSize-byte name, then either a
        /// PackNameSize-byte texture name and an Int32 type (version 101 and up) or 48 skipped
        /// bytes, then an Int32 face count, an Int32 start index and 4 skipped bytes.
        /// </summary>
        private bool IsSMDHeaderParsing(byte[] assetBytes, bool isHash)
        {
            if (assetBytes == null || assetBytes.Length == 0)
                return false;

            uint verHigh = 0;
            uint verLow = 0;
            uint verAll = 0;
            int iPackCount = 0;
            byte[] bytePackName = null;
            byte[] byteTexName = null;
            string packName = string.Empty; // 메쉬 이름 캐스팅

            // The dictionary is cleared before parsing, so after an exception it keeps the packs
            // read up to that point.
            _projSTLPackHeaders.Clear();

            try
            {
                using (BinaryReader br = new BinaryReader(new MemoryStream(assetBytes)))
                {
                    if (isHash)
                    {
                        br.BaseStream.Seek(4, SeekOrigin.Current);
                    }

                    verHigh = (uint)br.ReadInt32(); // 버전 파일 상위
                    verLow = (uint)br.ReadInt32(); // 버전 파일 하위
                    // Combines the two parts into one number, e.g. 1 and 1 give 101 and 1 and 0
                    // give 100; this number selects the per-pack layout below.
                    verAll = verHigh * 100 + verLow; // 버전 파일 번호

                    br.BaseStream.Seek(4, SeekOrigin.Current); // 체크 섬
                    iPackCount = br.ReadInt32(); // 팩 수

                    for (int i = 0; i < iPackCount; i++)
                    {
                        ModelPackHeader header = new ModelPackHeader
                        {
                            verHigh = verHigh,
                            verLow = verLow
                        };

                        bytePackName = br.ReadBytes(PackNameSize); // 서브 메쉬 이름
                        packName = System.Text.Encoding.UTF8.GetString(bytePackName);
                        packName = packName.Trim(new char[] { ' ', '\r', '\n', '\0' });
                        // Trim only strips the ends, so the split also cuts at the first interior
                        // NUL, e.g. "  ab\0x" becomes "ab".
                        packName = packName.Split('\0')[0];

                        if (verAll >= 101) // 버전체크
                        {
                            byteTexName = br.ReadBytes(PackNameSize); // 서브 메쉬 텍스쳐 이름
                            header.texture = System.Text.Encoding.UTF8.GetString(byteTexName);
                            header.texture = header.texture.Trim(new char[] { ' ', '\r', '\n', '\0' });
                            header.texture = header.texture.Split('\0')[0];

                            header.type = (SMDModelType)br.ReadInt32(); // 정점데이터 형태(SMDFiles, SMDModelType)
                        }
                        else
                        {
                            br.BaseStream.Seek(48, SeekOrigin.Current);
                        }

                        header.faceCount = br.ReadInt32(); // 정점 점수
                        header.startIndex = br.ReadInt32();

                        br.BaseStream.Seek(4, SeekOrigin.Current);

                        // A repeated name keeps its first header; later headers with that name are
                        // read but dropped.
                        if (_projSTLPackHeaders.ContainsKey(packName) == false)
                        {
                            _projSTLPackHeaders.Add(packName, header);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.Log("project stl pack load fail : " + System.Environment.TickCount + " / " + ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Adds interval, in place, to two consecutive Int32 values in each pack record of raw
        /// header bytes. iVersionSize is where the pack count sits: 16 with the 4-byte hash prefix
        /// and 12 without, matching the version, version and checksum fields that
        /// IsSMDHeaderParsing reads.
        /// </summary>
        public bool ChangeStartIndexInSMDHeaderForMPack(ref byte[] bytes, bool isHash, int interval)
        {
            if (bytes == null || bytes.Length == 0)
                return false;

            int iVersionSize = isHash ? 16 : 12;
            int iReadPackCount = 0;
            int iFaceCount = 0;
            int iBeforeStartIndex = 0;
            int iChangeStartIndex = 0;
            int iPos = 0;

            try
            {
                iReadPackCount = System.BitConverter.ToInt32(bytes, iVersionSize);
                for (int i = 0; i < iReadPackCount; i++)
                {
                    // The offset works out to iVersionSize + 4 + 208 + 216 * i, e.g. with a hash
                    // prefix the first pack's values are at 228 and 232 and the second pack's at
                    // 444 and 448.
                    iPos = iVersionSize + 4 + (208 * (i + 1)) + (i * 8);

                    iBeforeStartIndex = System.BitConverter.ToInt32(bytes, iPos);
                    iFaceCount = System.BitConverter.ToInt32(bytes, iPos + 4);

                    // 변경
                    iChangeStartIndex = iBeforeStartIndex + interval;
                    int iChangeEndIndex = iFaceCount + interval;

                    // 저장
                    System.Buffer.BlockCopy(System.BitConverter.GetBytes(iChangeStartIndex), 0, bytes, iPos, 4);
                    // Both values are written back where they were read. A record that would run
                    // past the end of the array throws, which returns false with the earlier packs
                    // already changed.
                    System.Buffer.BlockCopy(System.BitConverter.GetBytes(iChangeEndIndex), 0, bytes, iPos + 4, 4);
                }
            }
            catch (Exception ex)
            {
                Debug.Log("smd header start index change fail : " + System.Environment.TickCount + " / " + ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Looks up a name among the headers stored by the last IsSMDHeaderParsing call, and
        /// returns false for a null or empty name.
        /// </summary>
        public bool IsExistSMDPackHeader(string stlName)
        {
            if (string.IsNullOrEmpty(stlName))
                return false;

            return _projSTLPackHeaders.ContainsKey(stlName);
        }
    }
}
