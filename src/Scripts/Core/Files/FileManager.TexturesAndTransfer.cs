/*
 * Loads binary asset packs from local storage and moves order files over HTTP. Anchor-pin meshes
 * are cut from a shared pack at offsets held in previously loaded headers, and project textures
 * come from a .std file in two steps: STDPackHeaderLoadBytes fills _projTexPackHeaders, then
 * SMDTextureLoadBytes looks textures up there by name. Downloads and uploads are coroutines that
 * report failure through the shared downloadState and uploadState fields and share one fileAsset
 * request. Version XML and update-history language packs follow a similar header-then-body
 * pattern, with history headers kept in _updateHistoryHeads for later body reads.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.Networking;
using SysaTix.Core.Defines;
using SysaTix.Core.Model;

namespace SysaTix.Core.Files
{
    public partial class FileManager : MonoBehaviour
    {
        /// <summary>
        /// Synchronously builds the mesh for the pin type in anchorPinData under
        /// anchorPinTransform. The callback gets LOAD_FAIL when the data is null, the pin name has
        /// no entry in _anchorPinData.anchorPinModelPackHeaders, reading or parsing throws, or
        /// Create3DModel returns false.
        /// </summary>
        public void AnchorPinModelLoadBytes(ProjectAnchorPinData anchorPinData, Transform anchorPinTransform, Action<FileLoadState> call)
        {
            if (anchorPinData == null)
            {
                call?.Invoke(FileLoadState.LOAD_FAIL);
                return;
            }

            // The pin-type name keys the header table, whose faceCount and startIndex locate this
            // pin's mesh inside the shared AnchorPin.pack.
            string pinResName = GetAnchorPinName(anchorPinData.currentPinType);
            ModelPackHeader infoData;
            if(false == _anchorPinData.anchorPinModelPackHeaders.TryGetValue(pinResName, out infoData))
            {
                call?.Invoke(FileLoadState.LOAD_FAIL);
                return;
            }

            // A copy in the persistent folder takes precedence over the bundled streaming-assets
            // copy. The fallback path is not checked for existence, so a missing file surfaces as
            // an exception in the try block below.
            var builder = new StringBuilder();
            builder.Append(FilePath.GetPersistentPath());
            builder.Append("ANCHORPIN/AnchorPin.pack");
            if (false == File.Exists(builder.ToString()))
            {
                builder.Remove(0, builder.Length);
                builder.Append(FilePath.GetStreamingAssetsPath());
                builder.Append("ANCHORPIN/AnchorPin.pack");
            }

            bool bResult = false;

            try
            {
                var bytes = File.ReadAllBytes(builder.ToString());

                // The whole pack is read and handed to the parser, which is given the face count
                // and start offset from the header and a zero offset vector.
                var rawData = ParseSMDPackBody(bytes, (uint)infoData.faceCount, infoData.startIndex, Vector3.zero);
                bResult = MeshEX.Create3DModel(rawData, anchorPinTransform, anchorPinData.anchorPinMaterial, true);
            }
            catch (Exception e)
            {
                Debug.Log("AnchorPinModelLoadBytes fail ! : " + e.Message);
            }

            // The callback fires exactly once on every path past the early returns, after which
            // unused assets are released.
            call?.Invoke(bResult == true ? FileLoadState.LOAD_OK : FileLoadState.LOAD_FAIL);
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Coroutine version of AnchorPinModelLoadBytes that fetches the pack through
        /// UnityWebRequest instead of File.ReadAllBytes. It reports through the callback in the
        /// same way once the request completes.
        /// </summary>
        public IEnumerator AnchorPinModelLoad(ProjectAnchorPinData anchorPinData, Transform anchorPinTransform, Action<FileLoadState> call)
        {
            if (anchorPinData == null)
            {
                call?.Invoke(FileLoadState.LOAD_FAIL);
                yield break;
            }

            string pinResName = GetAnchorPinName(anchorPinData.currentPinType);
            ModelPackHeader infoData;
            if (false == _anchorPinData.anchorPinModelPackHeaders.TryGetValue(pinResName, out infoData))
            {
                call?.Invoke(FileLoadState.LOAD_FAIL);
                yield break;
            }


            // Uses the ...FilePath variants of the folder getters, because this path is handed to
            // UnityWebRequest rather than to File.ReadAllBytes.
            var builder = new StringBuilder();
            builder.Append(FilePath.GetPersistentFilePath());
            builder.Append("ANCHORPIN/AnchorPin.pack");
            if (false == File.Exists(builder.ToString()))
            {
                builder.Remove(0, builder.Length);
                builder.Append(FilePath.GetStreamingAssetsFilePath());
                builder.Append("ANCHORPIN/AnchorPin.pack");
            }

            UnityWebRequest request = UnityWebRequest.Get(builder.ToString());
            yield return request.SendWebRequest();

            bool bResult = false;

            // Only connection and protocol errors skip parsing. Any other result goes on to parse
            // whatever bytes the download handler holds.
            if (request.result == UnityWebRequest.Result.ConnectionError ||
                request.result == UnityWebRequest.Result.ProtocolError)
                Debug.Log(request.error);
            else
            {
                try
                {
                    var rawData = ParseSMDPackBody(request.downloadHandler.data, (uint)infoData.faceCount, infoData.startIndex, Vector3.zero);
                    bResult = MeshEX.Create3DModel(rawData, anchorPinTransform, anchorPinData.anchorPinMaterial, true);
                }
                catch (Exception e)
                {
                    Debug.Log("AnchorPinModelLoad fail ! : " + e.Message);
                }
            }

            call?.Invoke(bResult == true ? FileLoadState.LOAD_OK : FileLoadState.LOAD_FAIL);
            Resources.UnloadUnusedAssets();
        }


        /// <summary>
        /// Loads the texture header table of the project's m_&lt;fileName&gt;.std file into
        /// _projTexPackHeaders. This must run before SMDTextureLoadBytes is called for the same
        /// file, or its texture lookups find nothing.
        /// </summary>
        public void STDPackHeaderLoadBytes(string orderNo, string fileName, Action<FileLoadState> call = null)
        {
            if (string.IsNullOrEmpty(orderNo) || string.IsNullOrEmpty(fileName))
            {
                call?.Invoke(FileLoadState.LOAD_FAIL);
                return;
            }

            var builder = new StringBuilder();
            builder.Append(FilePath.GetPersistentPath());
            builder.Append("PROJECT/");
            builder.Append(orderNo);
            builder.Append("/");
            builder.Append("m_");
            builder.Append(fileName);
            builder.Append(".std");
            if (false == File.Exists(builder.ToString()))
            {
                builder.Remove(0, builder.Length);
                builder.Append(FilePath.GetStreamingAssetsPath());
                builder.Append("PROJECT/");
                builder.Append(orderNo);
                builder.Append("/");
                builder.Append("m_");
                builder.Append(fileName);
                builder.Append(".std");
            }

            // Unlike the anchor-pin loaders, the fallback path is checked too, so a file missing
            // from both folders gives LOAD_FAIL without an exception.
            if (false == File.Exists(builder.ToString()))
            {
                call?.Invoke(FileLoadState.LOAD_FAIL);
                return;
            }

            bool bResult = false;

            try
            {
                var bytes = File.ReadAllBytes(builder.ToString());

                bResult = IsSTDHeaderParsing(bytes, false);
            }
            catch (Exception e)
            {
                Debug.Log("STDPackHeaderLoadBytes fail ! : " + e.Message);
            }

            // A file that exists but fails to parse is reported as NONE, not LOAD_FAIL, so callers
            // can tell it apart from a missing file or missing arguments.
            call?.Invoke(bResult == true ? FileLoadState.LOAD_OK : FileLoadState.NONE);
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Parses the texture header table from an unhashed .std layout; isHash skips a 4-byte
        /// prefix first. After two skipped ints comes the texture count, then per texture a
        /// 536-byte record: a 256-byte UTF-8 name, 256 skipped bytes, 4 skipped, width, height, 4
        /// skipped, body start offset, 4 skipped.
        /// </summary>
        private bool IsSTDHeaderParsing(byte[] bytes, bool isHash)
        {
            if (bytes == null || bytes.Length == 0)
                return false;

            int texCount = 0;
            string texName = string.Empty;

            // The table is cleared up front, so a parse that throws partway leaves only the
            // records read before the failure.
            _projTexPackHeaders.Clear();

            try
            {
                using (BinaryReader reader = new BinaryReader(new MemoryStream(bytes)))
                {
                    // With isHash the count sits at offset 12 instead of 8, matching the
                    // originIndex used by ChangeStartIndexInTexHeaderForMPack.
                    if (true == isHash)
                        reader.BaseStream.Seek(4, SeekOrigin.Current);

                    reader.BaseStream.Seek(4, SeekOrigin.Current);
                    reader.BaseStream.Seek(4, SeekOrigin.Current);

                    texCount = reader.ReadInt32();

                    for (int i = 0; i < texCount; ++i)
                    {
                        TexturePackHeader texHead = new TexturePackHeader();

                        // The fixed 256-byte name field is decoded, trimmed of spaces, line breaks
                        // and NULs, then cut at the first remaining NUL.
                        bytes = reader.ReadBytes(256);
                        texName = System.Text.Encoding.UTF8.GetString(bytes);
                        texName = texName.Trim(new char[] { ' ', '\r', '\n', '\0' });
                        texName = texName.Split('\0')[0];

                        // These skips together with the reads below keep the reader aligned to the
                        // 536-byte record stride.
                        reader.BaseStream.Seek(256, SeekOrigin.Current);
                        reader.BaseStream.Seek(4, SeekOrigin.Current);

                        texHead.width = reader.ReadInt32();
                        texHead.height = reader.ReadInt32();

                        reader.BaseStream.Seek(4, SeekOrigin.Current);

                        texHead.startIndex = reader.ReadInt32();

                        reader.BaseStream.Seek(4, SeekOrigin.Current);

                        // When names repeat, the first record wins and later ones are dropped
                        // silently.
                        if (false == _projTexPackHeaders.ContainsKey(texName))
                            _projTexPackHeaders.Add(texName, texHead);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.Log("project tex pack load fail : " + Environment.TickCount + " / " + e.Message);
                return false;
            }

            return true;
        }




        /// <summary>
        /// Adds interval in place to the start-offset int of every texture record, and to the int
        /// that follows it, in a raw .std header. Callers use this when the header ends up at a
        /// different position and its offsets must move by that amount. It returns false for empty
        /// input or when an index runs past the array, in which case records before the failing one
        /// are already changed.
        /// </summary>
        public bool ChangeStartIndexInTexHeaderForMPack(ref byte[] bytes, bool isHash, int interval)
        {
            if (bytes == null || bytes.Length == 0)
                return false;

            int originIndex = isHash == true ? 12 : 8;
            int texCount = 0;
            int value1 = 0;
            int value2 = 0;

            int idx = 0;

            try
            {
                texCount = BitConverter.ToInt32(bytes, originIndex);

                for (int i = 0; i < texCount; ++i)
                {
                    // Skips the 4-byte count, then 528 bytes into record i of the 536-byte stride
                    // (528 plus 8 per step). Without hash, i=0 gives 8+4+528=540 and i=1 gives
                    // 8+4+1056+8=1076, which is 536 further on.
                    idx = originIndex + 4 + (528 * (i + 1)) + (i * 8);

                    value1 = BitConverter.ToInt32(bytes, idx);
                    value2 = BitConverter.ToInt32(bytes, idx + 4);

                    // value1 is the field IsSTDHeaderParsing stores as startIndex; value2 is the 4
                    // bytes it skips right after.
                    int changeValue1 = value1 + interval;
                    int changeValue2 = value2 + interval;

                    Buffer.BlockCopy(BitConverter.GetBytes(changeValue1), 0, bytes, idx, 4);
                    Buffer.BlockCopy(BitConverter.GetBytes(changeValue2), 0, bytes, idx + 4, 4);
                }
            }
            catch (Exception e)
            {
                Debug.Log("std header start index change fail : " + Environment.TickCount + " / " + e.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds one texture from the project's .std file, using headers already loaded by
        /// STDPackHeaderLoadBytes. The callback gets LOAD_OK with the texture, or LOAD_FAIL with
        /// null on bad arguments, an unknown name, or a read or parse error.
        /// </summary>
        public void SMDTextureLoadBytes(string orderNo, string projFileName, string texFileName, Action<FileLoadState, Texture2D> onNext)
        {
            if (string.IsNullOrEmpty(orderNo) || string.IsNullOrEmpty(projFileName) || string.IsNullOrEmpty(texFileName))
            {
                onNext?.Invoke(FileLoadState.LOAD_FAIL, null);
                return;
            }

            var builder = new StringBuilder();
            builder.Append(FilePath.GetPersistentPath());
            builder.Append("PROJECT/");
            builder.Append(orderNo);
            builder.Append("/");
            builder.Append("m_");
            builder.Append(projFileName);
            builder.Append(".std");
            if (false == File.Exists(builder.ToString()))
            {
                builder.Remove(0, builder.Length);
                builder.Append(FilePath.GetStreamingAssetsPath());
                builder.Append("PROJECT/");
                builder.Append(orderNo);
                builder.Append("/");
                builder.Append("m_");
                builder.Append(projFileName);
                builder.Append(".std");
            }

            Texture2D texResult = null;

            try
            {
                var bytes = File.ReadAllBytes(builder.ToString());
               
                // The whole file is read again on each call, and ParseTextureBody seeks directly
                // to the requested texture's offset.
                texResult = ParseTextureBody(bytes, texFileName);
            }
            catch (Exception e)
            {
                Debug.Log("SMDTextureLoadBytes fail ! : " + e.Message);
            }

            onNext?.Invoke(texResult == null ? FileLoadState.LOAD_FAIL : FileLoadState.LOAD_OK, texResult);
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Decodes width*height 4-byte pixels starting at the header's absolute startIndex. A
        /// 256x128 texture, for example, reads 131072 bytes. Returns null when the name is not in
        /// _projTexPackHeaders or when the data ends early.
        /// </summary>
        private Texture2D ParseTextureBody(byte[] bytes, string texFileName)
        {
            if (bytes == null || bytes.Length == 0 || string.IsNullOrEmpty(texFileName))
                return null;

            Color col = Color.black;

            byte r = 0x0;
            byte g = 0x0;
            byte b = 0x0;
            byte alpha = 0x0;

            BinaryReader reader = null;
            TexturePackHeader texHead = null;

            if (false == _projTexPackHeaders.TryGetValue(texFileName, out texHead))
                return null;

            // The texture is created before reading, so on a read failure the allocated texture is
            // dropped and null is returned.
            Texture2D texture = new Texture2D(texHead.width, texHead.height, TextureFormat.RGBA32, false);

            try
            {
                reader = new BinaryReader(new MemoryStream(bytes));
                reader.BaseStream.Seek(texHead.startIndex, SeekOrigin.Begin);

                lock (texture)
                {
                    // Rows are filled from y=0 upward in file order, which in Unity texture
                    // coordinates is the bottom row first.
                    for (int h = 0; h < texHead.height; ++h)
                    {
                        for (int w = 0; w < texHead.width; ++w)
                        {
                            // Each pixel is stored as B, G, R, A and reordered into a Color32.
                            b = reader.ReadByte();
                            g = reader.ReadByte();
                            r = reader.ReadByte();
                            alpha = reader.ReadByte();

                            col = new Color32(r, g, b, alpha);
                            texture.SetPixel(w, h, col);
                        }
                    }

                    // Apply uploads the pixels set above to the GPU once all of them are written.
                    texture.Apply();
                }
            }
            catch (Exception e)
            {
                Debug.Log("std load fail : " + Environment.TickCount + " / " + e.Message);
                return null;
            }
            finally
            {
                if (null != reader)
                {
                    reader.Close();
                    reader = null;
                }
            }

            return texture;
        }

        /// <summary>
        /// Disposes the shared request used by the download and upload coroutines. Assets are
        /// unloaded only when a request existed.
        /// </summary>
        private void FileAssetInitialize()
        {
            if (null != fileAsset)
            {
                fileAsset.Dispose();
                fileAsset = null;

                Resources.UnloadUnusedAssets();
            }
        }

        /// <summary>
        /// Downloads url into fileAsset and saves the payload for orderNo. Failures are reported
        /// only by setting downloadState, and success leaves it unchanged. A .mpack payload is
        /// split by ReadMobilePack into per-extension entries, each saved separately; any other
        /// extension is saved as one file.
        /// </summary>
        public IEnumerator FileDownload(bool isDiagnosis, string orderNo, string url, string fileName, string fileExt, string info, Action<string, float> progress, Action warningSA)
        {
            if (false == NetworkEX.IsAlive())
            {
                downloadState = NetworkFileState.FAIL_NO_NETWORK;
                yield break;
            }

            // The request is started without being yielded on, so the loop below can poll progress
            // and detect stalls each frame.
            fileAsset = UnityWebRequest.Get(url);
            fileAsset.SendWebRequest();

            bool isStalled = false;
            int iPrevProgress = 0;
            int iProgress = 0;
            int iStalledTicks = 0;
            int iStartTick = 0;

            while (false == fileAsset.isDone)
            {
                // Progress is tracked in thousandths. A change smaller than 0.001 counts as no
                // progress; for example, 0.4123 and 0.4127 both become 412.
                iProgress = (int)(fileAsset.downloadProgress * 1000f);
                if (iPrevProgress != iProgress)
                {
                    iPrevProgress = iProgress;
                    isStalled = false;
                    iStalledTicks = 0;
                    iStartTick = 0;
                }
                else
                {
                    isStalled = true;
                    // The stall timer starts on the first frame without progress and is cleared as
                    // soon as progress changes again.
                    if (0 == iStartTick)
                        iStartTick = Environment.TickCount;
                }

                if (true == isStalled)
                {
                    iStalledTicks = Environment.TickCount - iStartTick;
                    // Progress unchanged for more than 30000 ms of TickCount aborts the download
                    // as FAIL_FILESAVE.
                    if (30000 < iStalledTicks)
                    {
                        downloadState = NetworkFileState.FAIL_FILESAVE;
                        FileAssetInitialize();
                        yield break;
                    }
                }

                progress?.Invoke(info, fileAsset.downloadProgress);
                yield return new WaitForEndOfFrame();
            }

            // Only connection errors are caught here. Other non-200 results fall through to the
            // responseCode check below.
            if (fileAsset.result == UnityWebRequest.Result.ConnectionError)
            {
                Debug.Log(fileAsset.error);
                downloadState = NetworkFileState.FAIL;
                FileAssetInitialize();
                yield break;
            }

            progress?.Invoke(info, 1.0f);

            if (fileAsset.responseCode != 200)
            {
                downloadState = NetworkFileState.FAIL_FILESAVE;
                FileAssetInitialize();
                yield break;
            }

            // A mobile pack must contain both .proj and .ctd entries, or nothing from it is saved.
            if (string.Equals(fileExt, ".mpack"))
            {
                var mpackAssetPair = ReadMobilePack(fileAsset.downloadHandler.data, warningSA);
                if (null == mpackAssetPair || mpackAssetPair.Count <= 0)
                {
                    downloadState = NetworkFileState.FAIL_FILESAVE;
                    FileAssetInitialize();
                    yield break;
                }
                else if(false == mpackAssetPair.ContainsKey(".proj")
                    || false == mpackAssetPair.ContainsKey(".ctd"))
                {
                    downloadState = NetworkFileState.FAIL_FILESAVE;
                    FileAssetInitialize();
                    yield break;
                }
                else
                {
                    foreach (var kv in mpackAssetPair)
                    {
                        // Outside diagnosis orders, .proj entries are left out while every other
                        // entry is saved. The result of each save is not checked in this branch.
                        if (false == isDiagnosis)
                        {
                            if (true == kv.Key.Contains(".proj"))
                                continue;
                        }

                        MobileDataFileSave(orderNo, fileName, kv.Key, kv.Value);
                    }
                }
                
            }
            else
            {
                if (false == MobileDataFileSave(orderNo, fileName, fileExt, fileAsset.downloadHandler.data))
                {
                    downloadState = NetworkFileState.FAIL_FILESAVE;
                    FileAssetInitialize();
                    yield break;
                }
            }

            FileAssetInitialize();
        }

        /// <summary>
        /// Downloads every file of an order in a fixed sequence: .smd, .ctd, .mpack, .proj, then
        /// the note as .txt. URLs that are empty are skipped. Each step runs only while
        /// downloadState is still NONE, so the first failure stops the rest, and done receives the
        /// final state.
        /// </summary>
        public IEnumerator FileDownloadAll(OrderInfoValue info, Action<string, float> progress, Action<NetworkFileState> done, Action warningSA)
        {
            // The order is rejected when it has no number, or when it has no mpack URL and lacks
            // either the proj or the ctd URL. The state is set to FAIL, and every step below is
            // then skipped.
            if (string.IsNullOrEmpty(info.OrderNo) ||
                (string.IsNullOrEmpty(info.projUrl) || string.IsNullOrEmpty(info.ctdUrl))
                && string.IsNullOrEmpty(info.mpackUrl))
            {
                downloadState = NetworkFileState.FAIL;
            }

            // The diagnosis flag is passed to each download so that .proj entries inside a mobile
            // pack are kept only for orders in Diagnose status.
            bool isDiagnosis = info.CurrentState == OBRANOR.Mobile.API.Lite.Services.Order.OrderStatusType.Diagnose;

            if (NetworkFileState.NONE == downloadState && false == string.IsNullOrEmpty(info.smdUrl))
            {
                yield return FileDownload(isDiagnosis, info.OrderNo, info.smdUrl, info.OrderNo, ".smd", "Download 3D Model Data", progress, null);
                // Each successful step is followed by a half-second pause before the next one
                // starts.
                yield return new WaitForSeconds(0.5f);
            }

            if (NetworkFileState.NONE == downloadState && false == string.IsNullOrEmpty(info.ctdUrl))
            {
                yield return FileDownload(isDiagnosis, info.OrderNo, info.ctdUrl, info.OrderNo, ".ctd", "Download CT Data", progress, null);
                yield return new WaitForSeconds(0.5f);
            }

            if (NetworkFileState.NONE == downloadState && false == string.IsNullOrEmpty(info.mpackUrl))
            {
                yield return FileDownload(isDiagnosis, info.OrderNo, info.mpackUrl, info.OrderNo, ".mpack", "Download Mobile Pack Data", progress, warningSA);
                yield return new WaitForSeconds(0.5f);
            }

            if (NetworkFileState.NONE == downloadState && false == string.IsNullOrEmpty(info.projUrl))
            {
                yield return FileDownload(isDiagnosis, info.OrderNo, info.projUrl, info.OrderNo, ".proj", "Download Project Data", progress, null);
                yield return new WaitForSeconds(0.5f);
            }

            if (NetworkFileState.NONE == downloadState && false == string.IsNullOrEmpty(info.noteUrl))
            {
                yield return FileDownload(isDiagnosis, info.OrderNo, info.noteUrl, info.OrderNo, ".txt", "Download Note Information Data", progress, null);
                yield return new WaitForSeconds(0.5f);
            }

            // After done is told the outcome, downloadState is set to OK.
            done?.Invoke(downloadState);
            downloadState = NetworkFileState.OK;
        }


        /// <summary>
        /// Posts bytes as a multipart form field named "file" under uploadFileName. Only failures
        /// are recorded, in uploadState: no network, bad arguments, or a request error.
        /// </summary>
        public IEnumerator FileUpload(string url, byte[] bytes, string uploadFileName)
        {
            if (false == NetworkEX.IsAlive())
            {
                uploadState = NetworkFileState.FAIL_NO_NETWORK;
                yield break;
            }

            if (string.IsNullOrEmpty(url) ||
                string.IsNullOrEmpty(uploadFileName) ||
                null == bytes || bytes.Length == 0)
            {
                uploadState = NetworkFileState.FAIL;
                yield break;
            }

            fileForm = new WWWForm();
            fileForm.AddBinaryData("file", bytes, uploadFileName);
            fileAsset = UnityWebRequest.Post(url, fileForm);

            yield return fileAsset.SendWebRequest();

            // Any error string fails the upload, clears the form and disposes the request.
            if (null != fileAsset.error)
            {
                Debug.Log(fileAsset.error);
                uploadState = NetworkFileState.FAIL;
                fileForm = null;
                FileAssetInitialize();
                yield break;
            }

            FileAssetInitialize();
        }

        /// <summary>
        /// Uploads each entry in list order, skipping entries without bytes. An upload is started
        /// only while uploadState is NONE, so after the first failure the rest are passed over. An
        /// empty or null list gives FAIL at once.
        /// </summary>
        public IEnumerator FileUploadAll(List<UploadInfoValue> uploads, Action<NetworkFileState> done)
        {
            if (null == uploads || uploads.Count <= 0)
            {
                uploadState = NetworkFileState.FAIL;
                done?.Invoke(uploadState);
                yield break;
            }

            var iter = uploads.GetEnumerator();
            while (iter.MoveNext())
            {
                string url = iter.Current.url;
                string uploadFileName = iter.Current.uploadName;
                byte[] bytes = iter.Current.bytes;

                if (null != bytes && bytes.Length > 0)
                {
                    if (NetworkFileState.NONE == uploadState)
                        yield return FileUpload(url, bytes, uploadFileName);
                }
            }

            done?.Invoke(uploadState);
            // As with downloads, the state becomes OK only after done has been called.
            uploadState = NetworkFileState.OK;
        }



        /// <summary>
        /// Reads the "win" attribute of the top-level Version element and passes it to done with
        /// true. Returns false without calling done for empty input, an empty document or any
        /// lookup that throws, such as a missing element or attribute.
        /// </summary>
        private bool IsVersionParsing(byte[] xmlBytes, Action<bool, string> done)
        {
            if (null == xmlBytes || xmlBytes.Length == 0)
                return false;

            string version = string.Empty;

            try
            {
                XmlDocument xmlDoc = XmlDocumentEX.LoadXmlDocument(xmlBytes);
                if (null == xmlDoc || false == xmlDoc.HasChildNodes)
                    return false;

                XmlNodeList nodeList = xmlDoc.SelectNodes("Version");
                XmlAttributeCollection attributes = nodeList.Item(0).Attributes;
                version = attributes.GetNamedItem("win").Value;

                done?.Invoke(true, version);
            }
            catch (Exception e)
            {
                Debug.Log("version parsing fail : " + Environment.TickCount + " / " + e.Message);
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Fetches the version XML and reports through done: false with an empty string on an empty
        /// URL, a request error or a parse failure.
        /// </summary>
        public IEnumerator FileDownloadVersionXML(string url, Action<bool, string> done)
        {
            if (string.IsNullOrEmpty(url))
            {
                done?.Invoke(false, string.Empty);
                yield break;
            }

            UnityWebRequest asset = UnityWebRequest.Get(url);

            yield return asset.SendWebRequest();

            if (null != asset.error)
            {
                Debug.Log(asset.error);
                done?.Invoke(false, string.Empty);
                asset.Dispose();
                Resources.UnloadUnusedAssets();
                yield break;
            }

            // IsVersionParsing calls done itself on success, so done is called here only when
            // parsing failed.
            if (false == IsVersionParsing(asset.downloadHandler.data, done))
                done?.Invoke(false, string.Empty);

            asset.Dispose();
            Resources.UnloadUnusedAssets();
        }



        /// <summary>
        /// Removes the downloaded history.lng from the persistent UPDATE folder if the folder
        /// exists. Test files named history_&lt;version&gt;.lng do not match the pattern and are
        /// kept.
        /// </summary>
        public void UpdateHistoryDelete()
        {
            var updatePath = new StringBuilder();
            updatePath.Append(FilePath.GetPersistentPath());
            updatePath.Append("UPDATE/");
            var directoryInfo = new DirectoryInfo(updatePath.ToString());
            if (directoryInfo.Exists)
            {
                var files = directoryInfo.GetFiles("history.lng");
                foreach (var file in files)
                    file.Delete();
            }
        }

        /// <summary>
        /// Downloads the update-history pack, stores it as UPDATE/history.lng, and parses its
        /// language header table. done receives false on an empty URL, a request error or an empty
        /// body, otherwise the header parse result.
        /// </summary>
        public IEnumerator UpdateHistoryDownload(string url, Action<bool> done)
        {
            if (string.IsNullOrEmpty(url))
            {
                done?.Invoke(false);
                yield break;
            }

            UnityWebRequest asset = UnityWebRequest.Get(url);

            yield return asset.SendWebRequest();

            if (null != asset.error)
            {
                Debug.Log(asset.error);
                done?.Invoke(false);
                asset.Dispose();
                Resources.UnloadUnusedAssets();
                yield break;
            }

            var assetBytes = asset.downloadHandler.data;
            if (null == assetBytes || assetBytes.Length == 0)
            {
                done?.Invoke(false);
                asset.Dispose();
                Resources.UnloadUnusedAssets();
                yield break;
            }

            var updatePath = new StringBuilder();
            updatePath.Append(FilePath.GetPersistentPath());
            updatePath.Append("UPDATE/");
            // The UPDATE folder is created on first use so the write below cannot fail for a
            // missing folder.
            if (false == Directory.Exists(updatePath.ToString()))
                Directory.CreateDirectory(updatePath.ToString());

            updatePath.Append("history.lng");

            File.WriteAllBytes(updatePath.ToString(), assetBytes);

            var bParsingResult = false;
            // In test-history mode the downloaded file is still written, but headers are parsed
            // from a local history_<ApplicationVersion>.lng instead, which must already exist or
            // ReadAllBytes throws.
            if (false == Sceen.SceneControl.Instance.IsTestHistory)
            {
                bParsingResult = IsUpdateHistoryHeaderParsing(assetBytes);
            }
            else
            {
                var path = new StringBuilder();
                path.Append(FilePath.GetPersistentPath());
                path.Append("UPDATE/");
                path.Append("history_" + Sceen.SceneControl.Instance.ApplicationVersion + ".lng");

                var bytes = File.ReadAllBytes(path.ToString());

                Debug.Log("history Test : " + path.ToString());
                bParsingResult = IsUpdateHistoryHeaderParsing(bytes);
            }

            done?.Invoke(bParsingResult);

            asset.Dispose();
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Reads the language index: an int count, then per language a length-prefixed UTF-8 name,
        /// a line count and the absolute start offset of that language's entries. Results go into
        /// _updateHistoryHeads, which is cleared first.
        /// </summary>
        private bool IsUpdateHistoryHeaderParsing(byte[] assetBytes)
        {
            if (null == assetBytes || assetBytes.Length == 0)
                return false;

            _updateHistoryHeads.Clear();

            try
            {
                using (BinaryReader reader = new BinaryReader(new MemoryStream(assetBytes)))
                {
                    var count = reader.ReadInt32();

                    for (int i = 0; i < count; ++i)
                    {
                        var langPackHead = new LanguagePackHead();

                        var readLength = reader.ReadInt32();
                        var bytes = reader.ReadBytes(readLength);
                        langPackHead.language = Encoding.UTF8.GetString(bytes);
                        langPackHead.language = langPackHead.language.Trim(new char[] { ' ', '\r', '\n', '\0' });
                        langPackHead.language = langPackHead.language.Split('\0')[0];

                        langPackHead.lineCount = reader.ReadInt32();

                        langPackHead.startIndex = reader.ReadInt32();

                        // Add throws on a repeated language name; the catch then returns false,
                        // keeping the languages read before it.
                        _updateHistoryHeads.Add(langPackHead.language, langPackHead);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.Log("update history pack header load fail : " + Environment.TickCount + " / " + e.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads lineCount key/value pairs, each an int length followed by that many UTF-8 bytes,
        /// starting at the absolute startIndex. They go into _updateHistoryDatas, which is cleared
        /// first. A repeated key or data that ends early gives false.
        /// </summary>
        private bool IsUpdateHistoryDataParsing(byte[] assetBytes, int startIndex, int lineCount)
        {
            if (null == assetBytes || assetBytes.Length == 0 || lineCount <= 0)
                return false;

            string key = string.Empty;
            string value = string.Empty;

            int idLen = 0;
            int valueLen = 0;

            BinaryReader reader = null;

            _updateHistoryDatas.Clear();

            try
            {
                reader = new BinaryReader(new MemoryStream(assetBytes));
                reader.BaseStream.Seek(startIndex, SeekOrigin.Begin);

                for (int i = 0; i < lineCount; ++i)
                {
                    idLen = reader.ReadInt32();
                    key = string.Empty;
                    key = Encoding.UTF8.GetString(reader.ReadBytes(idLen));
                    // Keys and values are trimmed and cut at the first NUL, the same way as
                    // language names in the header.
                    key = key.Trim(new char[] { ' ', '\r', '\n', '\0' });
                    key = key.Split('\0')[0];

                    valueLen = reader.ReadInt32();
                    value = string.Empty;
                    value = Encoding.UTF8.GetString(reader.ReadBytes(valueLen));
                    value = value.Trim(new char[] { ' ', '\r', '\n', '\0' });
                    value = value.Split('\0')[0];

                    _updateHistoryDatas.Add(key, value);
                }
            }
            catch (Exception e)
            {
                Debug.Log("update history data pack load fail : " + Environment.TickCount + " / " + e.Message);
                return false;
            }
            finally
            {
                if (null != reader)
                {
                    reader.Close();
                    reader = null;
                }
            }

            return true;
        }

        /// <summary>
        /// Loads one language's update-history entries from the same file the headers came from.
        /// UpdateHistoryDownload must have filled _updateHistoryHeads before this is called.
        /// </summary>
        public void UpdateHistoryDataLoadBytes(string language, Action<bool> done)
        {
            if (string.IsNullOrEmpty(language))
            {
                done?.Invoke(false);
                return;
            }

            var builder = new StringBuilder();
            builder.Append(FilePath.GetPersistentPath());
            builder.Append("UPDATE/");
            if (false == Sceen.SceneControl.Instance.IsTestHistory)
            {
                builder.Append("history.lng");
            }
            else
            {
                builder.Append("history_" + Sceen.SceneControl.Instance.ApplicationVersion + ".lng");
            }

            bool bResult = false;

            try
            {
                var bytes = File.ReadAllBytes(builder.ToString());

                // An unknown language falls back to the default one. If that is also missing, done
                // gets false and the method returns before assets are unloaded.
                if (false == _updateHistoryHeads.ContainsKey(language))
                    language = Language.LanguageControl.Instance.GetDefaultLanguage();

                LanguagePackHead head = null;
                if (false == _updateHistoryHeads.TryGetValue(language, out head))
                {
                    done?.Invoke(false);
                    return;
                }

                // The header's offset and line count choose which block of the file is parsed.
                bResult = IsUpdateHistoryDataParsing(bytes, head.startIndex, head.lineCount);
            }
            catch (Exception e)
            {
                Debug.Log("UpdateHistoryDataLoadBytes fail ! : " + e.Message);
            }

            done?.Invoke(bResult);
            Resources.UnloadUnusedAssets();
        }
    }
}
