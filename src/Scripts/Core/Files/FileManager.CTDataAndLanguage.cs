/*
 * Builds, saves and loads one project's data from the persistent PROJECT/<orderNo>/ folder, and
 * loads language and implant data. GetMobilePackToBinary joins the project, CT, smd and std files
 * into one pack with a 28-byte header of lengths, then encrypts it with CryptoEX.CryptoKey.
 * CTDataFileLoadBytes removes an optional MD5 wrapper and decodes a CT file into _ctDataHeadInfo
 * and the CTPixels hash map. The language loaders first fill _languageHeads from the header of
 * language.lng; only after that can a data load find one language's start offset and line count
 * and fill _languageDatas. Every loader tries the persistent path first and falls back to
 * streaming assets, and it reports results through a callback, a bool or CurrentLanguage.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using Crypto;
using UnityEngine;
using UnityEngine.Networking;
using Unity.Collections;

using SysaTix.Core.Defines;

namespace SysaTix.Core.Files
{
    public partial class FileManager : MonoBehaviour
    {
        #region Mobile Save

        /// <summary>
        /// 2019-08-28
        /// MobilePack(확장자 pack) 바이너리로 변환
        /// </summary>
        public bool GetMobilePackToBinary(string orderNo, ref byte[] retBytes)
        {
            // An empty order number returns false before retBytes is reset to null, so the
            // caller's array is left as it was.
            if (string.IsNullOrEmpty(orderNo))
            {
                return false;
            }
            string baseDir = FilePath.GetPersistentPath();
            // Given orderNo "A1", the paths are PROJECT/A1/A1.troj for the project and
            // PROJECT/A1/m_A1.ctd, .smd and .std for the others. Only the project file has no m_
            // prefix, which matches the naming that MobileDataFileSave uses.
            string subpath = "PROJECT/" + string.Format("{0}/", orderNo);
            string projPath = baseDir + subpath + orderNo + ".troj";
            string ctdPath = baseDir + subpath + "m_" + orderNo + ".ctd";
            string smdPath = baseDir + subpath + "m_" + orderNo + ".smd";
            string stdPath = baseDir + subpath + "m_" + orderNo + ".std";

            // A buffer stays null when its file is absent. Later null checks use that to write a
            // zero length and skip the payload.
            byte[] projBytes = null;
            byte[] ctdBytes = null;
            byte[] smdBytes = null;
            byte[] stdBytes = null;

            retBytes = null;

            // These are absolute offsets inside the final pack, before encryption, at which the
            // smd and std payloads will start. They are written into those files' own headers.
            int startindex = 0;
            int startstdindex = 0;

            try
            {
                if (File.Exists(projPath) == true)
                {
                    projBytes = File.ReadAllBytes(projPath);
                }
                if (File.Exists(ctdPath) == true)
                {
                    ctdBytes = File.ReadAllBytes(ctdPath);
                }
                if (File.Exists(smdPath) == true)
                {
                    smdBytes = File.ReadAllBytes(smdPath);
                    // An smd file is treated as wrapped when its first four bytes read as the
                    // int32 zero. A file of one to three bytes makes BitConverter throw, and the
                    // catch below turns that into false.
                    bool isEncrypt = (smdBytes.Length > 0 && BitConverter.ToInt32(smdBytes, 0) == 0) ? true : false;

                    if (isEncrypt == true)
                    {
                        byte[] checksmd;
                        // The unwrapped output replaces smdBytes, so the length and bytes written
                        // into the pack are those of the unwrapped data.
                        CryptoEX.CheckMD5ofSMDorCTD(smdBytes, out checksmd);
                        smdBytes = checksmd;
                    }
                    // The header written below is seven int32 values (version, count, gate index
                    // and four lengths), which is 28 bytes. With a 1000-byte project file and a
                    // 5000-byte ctd, the smd payload therefore starts at 6028.
                    startindex = 28 + projBytes.Length + ctdBytes.Length;

                    // The computed offset and the wrap flag are passed with smdBytes by ref, so
                    // the array may be rewritten before its length is taken below.
                    ChangeStartIndexInSMDHeaderForMPack(ref smdBytes, isEncrypt, startindex);
                }
                if (File.Exists(stdPath) == true)
                {
                    stdBytes = File.ReadAllBytes(stdPath);
                    // The std payload follows the smd when one was read. With the example above
                    // and a 2000-byte smd, it starts at 8028; with no smd it starts where the smd
                    // would have, at 6028.
                    startstdindex = (smdBytes != null) ? startindex + smdBytes.Length : 28 + projBytes.Length + ctdBytes.Length;

                    // False is always passed as the wrap flag, because std files are never tested
                    // for the wrapper.
                    ChangeStartIndexInTexHeaderForMPack(ref stdBytes, false, startstdindex);
                }

                // The project and ctd files are both required. The test runs only after all four
                // reads, because the offsets above already used their lengths.
                if (projBytes == null || projBytes.Length == 0 || ctdBytes == null || ctdBytes.Length == 0)
                {
                    return false;
                }

                MemoryStream ms = new MemoryStream();
                BinaryWriter bw = new BinaryWriter(ms);

                // BinaryWriter writes each int as four little-endian bytes, so every header field
                // takes a fixed 4 bytes.
                bw.Write(1); // mobilepack ver 1.0.0.0

                bw.Write(2); // gate file total cnt
                bw.Write(1); // gate file idx1 : project file

                bw.Write(projBytes.Length);
                bw.Write(ctdBytes.Length);
                // A missing smd or std is recorded as length 0. This keeps the header at 28 bytes,
                // so a reader can always find the payloads from the four lengths.
                if (smdBytes != null && smdBytes.Length > 0)
                {
                    bw.Write(smdBytes.Length);
                }
                else
                {
                    bw.Write(0);
                }
                if (stdBytes != null && stdBytes.Length > 0)
                {
                    bw.Write(stdBytes.Length);
                }
                else
                {
                    bw.Write(0);
                }

                // The payloads follow in the same order as their lengths in the header, which is
                // the order the start offsets above assumed.
                bw.Write(projBytes);

                bw.Write(ctdBytes);

                if (smdBytes != null && smdBytes.Length > 0)
                {
                    bw.Write(smdBytes);
                }

                if (stdBytes != null && stdBytes.Length > 0)
                {
                    bw.Write(stdBytes);
                }

                /////////////
                ms.Position = 0;

                // The writer has left ms at its end, so it was rewound to 0 above. The whole plain
                // pack is then handed to Encrypt, and the result is collected from dms.
                byte[] desBytes;
                using (MemoryStream dms = new MemoryStream())
                {
                    CryptService.Encrypt(CryptoEX.CryptoKey, ms, dms);
                    dms.Position = 0;
                    desBytes = dms.ToArray();
                }

                // retBytes is set only here, so it stays null on every false return after it was
                // reset.
                retBytes = desBytes;
                /////////////

                bw.Close();
                bw.Dispose();

                ms.Close();
                ms.Dispose();

                {
                    projBytes = null;
                    ctdBytes = null;
                    smdBytes = null;
                    stdBytes = null;
                }
            }
            catch (Exception e)
            {
                // Any read, unwrap or encryption error is logged with a tick count and gives
                // false.
                Debug.Log("mobile pack binary save fail : " + Environment.TickCount + " / " + e.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// 모바일 로컬 데이터 파일 저장
        /// </summary>
        public bool MobileDataFileSave(string orderNo, string fileName, string fileExt, byte[] bytes)
        {
            // All four inputs are required, and an empty byte array is rejected like null.
            if (string.IsNullOrEmpty(orderNo) || string.IsNullOrEmpty(fileName) || string.IsNullOrEmpty(fileExt) || bytes == null || bytes.Length == 0)
            {
                return false;
            }
            StringBuilder filePath = new StringBuilder();
            filePath.Append(FilePath.GetPersistentPath());
            filePath.Append("PROJECT/");

            // PROJECT/ and then PROJECT/<orderNo>/ are each ensured before the file name is added,
            // so the write below has a folder.
            if (!Directory.Exists(filePath.ToString()))
            {
                Directory.CreateDirectory(filePath.ToString());
            }

            filePath.Append(orderNo);
            filePath.Append("/");

            if (!Directory.Exists(filePath.ToString()))
            {
                Directory.CreateDirectory(filePath.ToString());
            }

            // fileExt includes its dot. fileName "A1" with ".ctd" gives PROJECT/A1/m_A1.ctd, while
            // ".troj" gives PROJECT/A1/A1.troj. These are the paths the pack builder and the CT
            // loader read.
            if (fileExt != ".proj" && fileExt != ".troj") { filePath.Append("m_"); }
            filePath.Append(fileName);
            filePath.Append(fileExt);

            if (fileExt == ".proj" || fileExt == ".troj")
            {
                // Project files are loaded as XML and stored through ProjectFileSave rather than
                // written as raw bytes. Its false result is passed on as is.
                var xmlDoc = XmlDocumentEX.LoadXmlDocument(bytes);

                if (!ProjectFileSave(xmlDoc, filePath.ToString()))
                {
                    return false;
                }
            }
            else
            {
                try
                {
                    // Other file types are written raw, and an existing file is overwritten.
                    File.WriteAllBytes(filePath.ToString(), bytes);
                }
                catch (Exception e)
                {
                    Debug.Log("dowlload file save fail : " + Environment.TickCount + " / " + e.Message);
                    return false;
                }
            }

            return true;
        }
        
        #endregion

        #region CT Data Load

        /// <summary>
        /// Decodes a whole CT buffer into the header and pixel map, and returns false on empty
        /// input or on any exception during reading. The amount of pixel data is the stream length
        /// minus the header size; from version 10201 on, 4 more bytes are taken off, matching the
        /// extra depth-scale float that SetCTDataHeader reads only for those versions.
        /// </summary>
        private bool IsCTDataParsing(byte[] assetBytes)
        {
            if (assetBytes == null || assetBytes.Length == 0)
            {
                return false;
            }

            try
            {
                using (MemoryStream ms = new MemoryStream(assetBytes))
                {
                    using (BinaryReader binaryReader = new BinaryReader(ms))
                    {
                        SetCTDataHeader(binaryReader);

                        int maxBufferSize = 0;
                        // This test runs after SetCTDataHeader has read the header, and the same
                        // test inside it decides whether the depth scale was read.
                        if (GetCTDHeaderVersion >= 10201)
                        {
                            maxBufferSize = (int)ms.Length - (CTDataHeaderSize + 4);
                        }
                        else
                        {
                            maxBufferSize = (int)ms.Length - CTDataHeaderSize;
                        }

                        SetPartialCTData(binaryReader, maxBufferSize);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.Log("ct data load fail : " + System.Environment.TickCount + " / " + e.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Fields must be read in this exact file order. The three version ints come first because
        /// the check below needs them to decide whether a depth-scale float is present.
        /// </summary>
        private void SetCTDataHeader(BinaryReader binaryReader)
        {
            _ctDataHeadInfo.verHigh = (uint)binaryReader.ReadInt32();
            _ctDataHeadInfo.verMid = (uint)binaryReader.ReadInt32();
            _ctDataHeadInfo.verLow = (uint)binaryReader.ReadInt32();

            _ctDataHeadInfo.CTWidth = binaryReader.ReadInt32();
            _ctDataHeadInfo.CTHeight = binaryReader.ReadInt32();
            _ctDataHeadInfo.CTDepth = binaryReader.ReadInt32();

            _ctDataHeadInfo.CTWidthScale = binaryReader.ReadSingle();
            _ctDataHeadInfo.CTHeightScale = binaryReader.ReadSingle();

            if (GetCTDHeaderVersion >= 10201)
            {
                _ctDataHeadInfo.CTDepthScale = binaryReader.ReadSingle();
            }

            _ctDataHeadInfo.pixelSpacing = binaryReader.ReadSingle();
            _ctDataHeadInfo.thickness = binaryReader.ReadSingle();
        }

        /// <summary>
        /// Reads run-length records until maxBufferSize bytes have been counted. Each record is a
        /// start index and a length (two int32 values), followed by that many pixels. From version
        /// 10201 on, each pixel is one byte; older files store a type byte and then a pixel byte.
        /// Reading past the end throws, and IsCTDataParsing catches that as a failure.
        /// </summary>
        private void SetPartialCTData(BinaryReader binaryReader, int maxBufferSize)
        {
            if (binaryReader == null || maxBufferSize <= 0)
                return;

            List<CTPixelIndexData> ctPixelIndexDatas = new List<CTPixelIndexData>();
            ctPixelIndexDatas.Clear();

            uint version = GetCTDHeaderVersion;
            for (int i = 0; i < maxBufferSize;)
            {
                uint pixelIndex = (uint)binaryReader.ReadInt32();       // CT 픽셀 시작 인덱스
                uint pixelLength = (uint)binaryReader.ReadInt32();      // CT 픽셀 원소 개수

                CTPixelIndexData ctPixelIndexData = new CTPixelIndexData();
                ctPixelIndexData.index = pixelIndex;
                ctPixelIndexData.pixelDatas = new CTPixelValue[pixelLength];
                for (uint j = 0; j < pixelLength; j++)
                {
                    ctPixelIndexData.pixelDatas[j] = new CTPixelValue();

                    // Newer files carry no type byte, so the type is fixed at 0 and only one byte
                    // is read per pixel.
                    if (version >= 10201)
                    {
                        ctPixelIndexData.pixelDatas[j].type = 0;
                    }
                    else
                    {
                        ctPixelIndexData.pixelDatas[j].type = binaryReader.ReadByte();
                    }

                    ctPixelIndexData.pixelDatas[j].pixel = binaryReader.ReadByte();
                }

                ctPixelIndexDatas.Add(ctPixelIndexData);

                // The counter i tracks the bytes consumed. An old-format record of 3 pixels
                // advances it by 6 plus PixelHeaderSize; a new-format record advances it by 3 plus
                // PixelHeaderSize.
                if (version >= 10201)
                {
                    i = i + (int)pixelLength + PixelHeaderSize;
                }
                else
                {
                    i = i + (int)pixelLength * 2 + PixelHeaderSize;
                }
            }

            // The total pixel count over all records is used as the map's capacity when it is
            // first created.
            int ctPixelLength = 0;
            for (int i = 0; i < ctPixelIndexDatas.Count; i++)
            {
                ctPixelLength += ctPixelIndexDatas[i].pixelDatas.Length;
            }

            // The map is created only once with persistent allocation. A later load adds into the
            // same map, so entries from an earlier file remain unless RemoveCTPixelData has
            // cleared them.
            if (!CTPixels.IsCreated)
                CTPixels = new NativeParallelHashMap<uint, byte>(ctPixelLength, Allocator.Persistent);

            for (int i = 0; i < ctPixelIndexDatas.Count; i++)
            {
                for (int j = 0; j < ctPixelIndexDatas[i].pixelDatas.Length; j++)
                {
                    // The key is the record's start index plus the offset, so a record at 1000
                    // with 3 pixels fills keys 1000, 1001 and 1002. Only the pixel byte is stored.
                    // On a duplicate key TryAdd fails, the first value is kept, and the key is
                    // logged.
                    if (!CTPixels.TryAdd(ctPixelIndexDatas[i].index + (uint)j, ctPixelIndexDatas[i].pixelDatas[j].pixel))
                    {
                        Debug.Log("ct pixel add failed : " + (ctPixelIndexDatas[i].index + (uint)j));
                    }
                }
            }

            ctPixelIndexDatas.Clear();
        }

        /// <summary>
        /// Empties the pixel map but keeps its allocation, so the next load reuses it. It does
        /// nothing if the map was never created.
        /// </summary>
        private void RemoveCTPixelData()
        {
            if (CTPixels.IsCreated)
            {
                CTPixels.Clear();
            }
        }

        /// <summary>
        /// Reports the result only through the callback, which is called once on each path. The
        /// streaming-assets fallback is not checked for existence, so a file missing there throws
        /// in ReadAllBytes and ends as LOAD_FAIL.
        /// </summary>
        public void CTDataFileLoadBytes(string orderNo, string fileName, Action<FileLoadState> call)
        {
            if (string.IsNullOrEmpty(orderNo) || string.IsNullOrEmpty(fileName))
            {
                if (call != null)
                {
                    call(FileLoadState.LOAD_FAIL);
                }
                return;
            }

            StringBuilder ctDataPath = new StringBuilder();
            ctDataPath.Append(FilePath.GetPersistentPath());
            ctDataPath.Append("PROJECT/");

            ctDataPath.Append(orderNo);
            ctDataPath.Append("/");

            ctDataPath.Append("m_");

            ctDataPath.Append(fileName);

            ctDataPath.Append(".ctd");

            if (!File.Exists(ctDataPath.ToString()))
            {
                // Removing all characters clears the builder so the fallback path can be built in
                // the same instance.
                ctDataPath.Remove(0, ctDataPath.Length);

                ctDataPath.Append(FilePath.GetStreamingAssetsPath());
                ctDataPath.Append("PROJECT/");

                ctDataPath.Append(orderNo);
                ctDataPath.Append("/");
                ctDataPath.Append("m_");
                ctDataPath.Append(fileName);

                ctDataPath.Append(".ctd");
            }

            bool isCTDataParsing = false;

            try
            {
                byte[] encryptedBytes = File.ReadAllBytes(ctDataPath.ToString());
                byte[] ctDataBytes = null;

                // This is the same wrapped-file test as for smd files. A file shorter than four
                // bytes throws here and is caught as a failure.
                bool isEncrypt = BitConverter.ToInt32(encryptedBytes, 0) == 0 ? true : false;

                if (isEncrypt == true)
                {
                    byte[] outBytes;

                    // A failed MD5 check ends with LOAD_FAIL and returns early, which skips
                    // UnloadUnusedAssets.
                    if (!CryptoEX.CheckMD5ofSMDorCTD(encryptedBytes, out outBytes))
                    {
                        if (call != null)
                        {
                            call(FileLoadState.LOAD_FAIL);
                        }
                        return;
                    }

                    // The first four bytes of the unwrapped output are dropped. A 1004-byte output
                    // leaves 1000 bytes of CT data, copied from offset 4.
                    int ctSize = outBytes.Length - 4;
                    ctDataBytes = new byte[ctSize];

                    Array.Copy(outBytes, 4, ctDataBytes, 0, ctSize);
                }
                else
                {
                    // An unwrapped file is parsed whole, with no four-byte skip.
                    ctDataBytes = encryptedBytes;
                }

                isCTDataParsing = IsCTDataParsing(ctDataBytes);
            }
            catch (Exception e)
            {
                Debug.Log("CTDataFileLoadBytes fail ! : " + e.Message);
            }

            // isCTDataParsing stays false when an exception was caught, so such errors also report
            // LOAD_FAIL.
            if (call != null)
            {
                call(isCTDataParsing == true ? FileLoadState.LOAD_SUCCESS : FileLoadState.LOAD_FAIL);
            }

            // Asks Unity to release unreferenced assets after the large byte arrays go out of
            // scope.
            Resources.UnloadUnusedAssets();
        }

        #endregion

        #region Language Pack Load

        /// <summary>
        /// 언어 데이터 추출
        /// </summary>
        public List<string> GetLanguages()
        {
            // Returns null rather than an empty list when no header is loaded. Otherwise it
            // returns a new list of the language names taken from the header.
            if (_languageHeads.Count <= 0) { return null; }

            return new List<string>(_languageHeads.Keys);
        }

        /// <summary>
        /// 선택된 언어 데이터 추출
        /// </summary>
        public string GetLanguageData(int index)
        {
            // Returns an empty string when nothing is loaded or the numeric tag is unknown. The
            // keys are the tags parsed in IsLanguageDataParsing.
            if (_languageDatas.Count <= 0) { return string.Empty; }

            string data = string.Empty;
            if (!_languageDatas.TryGetValue(index, out data)) { return string.Empty; }

            return data;
        }

        /// <summary>
        /// 언어 팩 헤더파일 로드
        /// </summary>
        public void LanguagePackHeaderLoadBytes(Action<FileLoadState> call)
        {
            // This is the synchronous form of LanguagePackHeaderLoad. It reads the file with
            // File.ReadAllBytes and reports the result once through the callback.
            StringBuilder path = new StringBuilder();
            path.Append(FilePath.GetPersistentPath());
            path.Append("LANGUAGE/language.lng");

            if (!File.Exists(path.ToString()))
            {
                path.Remove(0, path.Length);
                path.Append(FilePath.GetStreamingAssetsPath());
                path.Append("LANGUAGE/language.lng");
            }

            bool isLanguageHeadParsing = false;

            try
            {
                byte[] assetBytes = File.ReadAllBytes(path.ToString());

                isLanguageHeadParsing = IsLanguageHeaderParsing(assetBytes);
            }
            catch (Exception e)
            {
                Debug.Log("LanguagePackHeaderLoadBytes fail : " + e.Message);
            }

            if (call != null)
            {
                call(isLanguageHeadParsing == true ? FileLoadState.LOAD_SUCCESS : FileLoadState.LOAD_FAIL);
            }

            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// A coroutine that must be run by Unity. It uses the ...FilePath path variants and
        /// UnityWebRequest, and it calls back only after the request has finished.
        /// </summary>
        public IEnumerator LanguagePackHeaderLoad(Action<FileLoadState> call)
        {
            StringBuilder path = new StringBuilder();
            path.Append(FilePath.GetPersistentFilePath());
            path.Append("LANGUAGE/language.lng");

            if (!File.Exists(path.ToString()))
            {
                path.Remove(0, path.Length);
                path.Append(FilePath.GetStreamingAssetsFilePath());
                path.Append("LANGUAGE/language.lng");
            }

            var request = UnityWebRequest.Get(path.ToString());
            yield return request.SendWebRequest();

            bool isLanguageHeadParsing = false;

            // Only connection and protocol errors are treated as failures here; every other result
            // goes on to parsing.
            if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
            {
                Debug.Log(request.error);
            }
            else
            {
                try
                {
                    isLanguageHeadParsing = IsLanguageHeaderParsing(request.downloadHandler.data);
                }
                catch (Exception e)
                {
                    Debug.Log("LanguagePackHeaderLoad fail : " + e.Message);
                }
            }

            call?.Invoke(isLanguageHeadParsing == true ? FileLoadState.LOAD_SUCCESS : FileLoadState.LOAD_FAIL);

            // The request is disposed only after the callback has run.
            request.Dispose();
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// 전체 언어 파일 로드
        /// </summary>
        public void LanguagePackDataLoadBytes(string language)
        {
            // Has no callback. An empty name, or a language not in _languageHeads (for example
            // because the header was not loaded), returns silently. Success shows only as a new
            // CurrentLanguage and filled _languageDatas.
            if (string.IsNullOrEmpty(language))
            {
                return;
            }

            LanguagePackHead header = null;
            if (!_languageHeads.TryGetValue(language, out header))
            {
                return;
            }

            StringBuilder path = new StringBuilder();
            path.Append(FilePath.GetPersistentPath());
            path.Append("LANGUAGE/language.lng");

            if (!File.Exists(path.ToString()))
            {
                path.Remove(0, path.Length);
                path.Append(FilePath.GetStreamingAssetsPath());
                path.Append("LANGUAGE/language.lng");
            }

            try
            {
                byte[] assetBytes = File.ReadAllBytes(path.ToString());

                // The whole file is read again, and parsing seeks to the language's start offset
                // from the header. CurrentLanguage changes only when parsing succeeds.
                if (IsLanguageDataParsing(assetBytes, header.startIndex, header.lineCount)) { CurrentLanguage = language; }
            }
            catch (Exception e)
            {
                Debug.Log("LanguagePackDataLoadBytes fail : " + e.Message);
            }

            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// The coroutine form of LanguagePackDataLoadBytes, with the same rules. The language block
        /// is found through the header loaded earlier.
        /// </summary>
        public IEnumerator LanguagePackDataLoad(string language)
        {
            if (string.IsNullOrEmpty(language))
            {
                yield break;
            }

            LanguagePackHead header = null;
            if (!_languageHeads.TryGetValue(language, out header))
            {
                yield break;
            }

            StringBuilder path = new StringBuilder();
            path.Append(FilePath.GetPersistentFilePath());
            path.Append("LANGUAGE/language.lng");

            if (!File.Exists(path.ToString()))
            {
                path.Remove(0, path.Length);
                path.Append(FilePath.GetStreamingAssetsFilePath());
                path.Append("LANGUAGE/language.lng");
            }

            var request = UnityWebRequest.Get(path.ToString());
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
            {
                Debug.Log(request.error);
            }
            else
            {
                try
                {
                    if (IsLanguageDataParsing(request.downloadHandler.data, header.startIndex, header.lineCount)) { CurrentLanguage = language; }
                }
                catch (Exception e)
                {
                    Debug.Log("LanguagePackDataLoad fail : " + e.Message);
                }
            }

            request.Dispose();
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// 언어 팩 헤더 파싱
        /// </summary>
        private bool IsLanguageHeaderParsing(byte[] assetBytes)
        {
            // The format is an int32 pack count, then for each pack an int32 byte length, the
            // UTF-8 name, an int32 line count and an int32 start offset. The map is cleared before
            // parsing, so a failure partway leaves only the entries read so far. A repeated
            // language name makes Add throw, which gives false.
            if (assetBytes == null || assetBytes.Length == 0)
            {
                return false;
            }

            _languageHeads.Clear();

            try
            {
                using (BinaryReader binaryReader = new BinaryReader(new MemoryStream(assetBytes)))
                {
                    int packCnt = binaryReader.ReadInt32(); // 언어 팩 개수
                    for (int i = 0; i < packCnt; i++)
                    {
                        int languageByte = binaryReader.ReadInt32();
                        byte[] bytes = binaryReader.ReadBytes(languageByte);

                        LanguagePackHead head = new LanguagePackHead();
                        head.language = Encoding.UTF8.GetString(bytes);
                        // Trim drops surrounding spaces, line breaks and NULs. The split then
                        // keeps only the text before any embedded NUL, so "Name\0pad" becomes
                        // "Name".
                        head.language = head.language.Trim(' ', '\r', '\n', '\0');
                        var trimLang = head.language.Split('\0');
                        head.language = trimLang[0];
                        head.lineCount = binaryReader.ReadInt32();   // 언어 텍스트 라인 수
                        head.startIndex = binaryReader.ReadInt32();  // 언어 팩 시작 인덱스

                        _languageHeads.Add(head.language, head);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.Log("language pack header load fail : " + Environment.TickCount + " / " + e.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// 언어 팩 데이터 파싱
        /// </summary>
        private bool IsLanguageDataParsing(byte[] assetBytes, int startIndex, int lineCount)
        {
            // Seeks to startIndex as an absolute file offset and reads lineCount records. Each
            // record is a length-prefixed UTF-8 tag followed by a length-prefixed UTF-8 text. The
            // tag is parsed into the int key. The table is cleared before parsing, so a failed
            // load leaves a partial table even though CurrentLanguage keeps its old value.
            if (assetBytes == null || assetBytes.Length == 0 || lineCount <= 0)
            {
                return false;
            }

            string tag = string.Empty;
            string text = string.Empty;
            int tagByte;
            int textByte;
            BinaryReader binaryReader = null;

            _languageDatas.Clear();

            try
            {
                binaryReader = new BinaryReader(new MemoryStream(assetBytes));
                binaryReader.BaseStream.Seek(startIndex, SeekOrigin.Begin);

                for (int i = 0; i < lineCount; i++)
                {
                    tag = string.Empty;
                    tagByte = binaryReader.ReadInt32();
                    tag = Encoding.UTF8.GetString(binaryReader.ReadBytes(tagByte));
                    tag = tag.Trim(' ', '\r', '\n', '\0');
                    var trimTag = tag.Split('\0');
                    tag = trimTag[0];

                    text = string.Empty;
                    textByte = binaryReader.ReadInt32();
                    text = Encoding.UTF8.GetString(binaryReader.ReadBytes(textByte));
                    text = text.Trim(' ', '\r', '\n', '\0');
                    var trimText = text.Split('\0');
                    text = trimText[0];

                    // A repeated tag makes Add throw, and the whole load returns false.
                    _languageDatas.Add(ConvertUnitEX.IntParse(tag), text);
                }
            }
            catch (Exception e)
            {
                Debug.Log("language data pack load fail : " + Environment.TickCount + " / " + e.Message);
                return false;
            }
            finally
            {
                // The finally block closes the reader, and with it the memory stream, on both the
                // success and the failure path.
                if (binaryReader != null)
                {
                    binaryReader.Close();
                    binaryReader = null;
                }
            }

            return true;
        }

        /// <summary>
        /// Uses the node's type attribute to find the first matching subtype in baseData. It then
        /// builds that subtype's exception tree from Exception, SubException and Condition
        /// children, ignoring children with other names. If no subtype matches, nothing changes.
        /// Every attribute read must be present; there is no catch here, so a missing one throws
        /// out to the caller.
        /// </summary>
        private void SetAbutmentExceptionList(XmlNode xmlSub, AbutmentBaseData baseData)
        {
            if (xmlSub == null)
                return;

            XmlNode xmlSubException = null;
            XmlNode xmlCondition = null;
            XmlNode xmlCondition2 = null;
            int subtype = ConvertUnitEX.IntParse(xmlSub.Attributes.GetNamedItem("type").Value);

            AbutmentSubTypeData subTypeData = baseData.subtypes.Find(x => x.type == subtype);
            if (subTypeData != null)
            {
                // A fresh list replaces any earlier one, so calling this twice for the same type
                // keeps only the last node's exceptions.
                subTypeData.exceptions = new List<AbutmentCompanyException>();

                for (int j = 0; j < xmlSub.ChildNodes.Count; j++)
                {
                    xmlSubException = xmlSub.ChildNodes[j];

                    if (xmlSubException.Name == "Exception")  // Exception
                    {
                        var companyexception = new AbutmentCompanyException
                        {
                            companyCode = xmlSubException.Attributes.GetNamedItem("company").Value,
                            companyName = xmlSubException.Attributes.GetNamedItem("name").Value,
                            subExceptions = new List<AbutmentBrandException>()
                        };

                        for (int k = 0; k < xmlSubException.ChildNodes.Count; k++)
                        {
                            xmlCondition = xmlSubException.ChildNodes[k];

                            if (xmlCondition.Name == "SubException")  // SubException
                            {
                                var brandexception = new AbutmentBrandException
                                {
                                    brandCode = xmlCondition.Attributes.GetNamedItem("brand").Value,
                                    brandName = xmlCondition.Attributes.GetNamedItem("name").Value,
                                    exceptionInfos = new List<AbutmentExceptionInfo>()
                                };

                                for (int l = 0; l < xmlCondition.ChildNodes.Count; l++)
                                {
                                    xmlCondition2 = xmlCondition.ChildNodes[l];

                                    if (xmlCondition2.Name == "Condition") // Condition
                                    {
                                        // Each condition pairs a diameter range with a file name.
                                        // The values are kept exactly as parsed.
                                        var exceptionInfo = new AbutmentExceptionInfo()
                                        {
                                            diameterMin = ConvertUnitEX.FloatParse(xmlCondition2.Attributes.GetNamedItem("diameterMin").Value),
                                            diameterMax = ConvertUnitEX.FloatParse(xmlCondition2.Attributes.GetNamedItem("diameterMax").Value),
                                            fileName = xmlCondition2.Attributes.GetNamedItem("fileName").Value
                                        };
                                        brandexception.exceptionInfos.Add(exceptionInfo);
                                    }
                                }

                                companyexception.subExceptions.Add(brandexception);
                            }
                        }

                        subTypeData.exceptions.Add(companyexception);
                    }
                }
            }
        }

        /// <summary>
        /// 임플란트 목록 파일 파싱
        /// </summary>
        private bool IsImplantListParsing(byte[] xmlBytes)
        {
            // Clears the implant list and then rebuilds it from ImplantsResource, ImplantData,
            // Company, Brand and Item nodes, skipping nodes with other names. A missing root or
            // attribute throws, is caught, and returns false, leaving the companies parsed before
            // the error in the list.
            if (xmlBytes == null || xmlBytes.Length == 0)
            {
                return false;
            }

            XmlNode xmlRoot = null;
            XmlNodeList xmlRootList = null;
            XmlNodeList xmlSubList = null;
            XmlNode xmlCompany = null;
            XmlNodeList xmlCompanyChildren = null;
            XmlNode xmlBrand = null;
            XmlNodeList xmlBrandChildren = null;
            XmlNode xmlItem = null;

            _implantData.implantInfoLists.Clear();
            try
            {
                XmlDocument xmlDoc = XmlDocumentEX.LoadXmlDocument(xmlBytes);
                if (xmlDoc == null || !xmlDoc.HasChildNodes)
                {
                    return false;
                }

                // SelectNodes on the document matches only a root element named ImplantsResource.
                // If there is none, Item(0) is null and the next line throws into the catch.
                xmlRoot = xmlDoc.SelectNodes("ImplantsResource").Item(0);
                _implantData.highVersion = ConvertUnitEX.IntParse(xmlRoot.Attributes.GetNamedItem("highVersion").Value);
                _implantData.lowVersion = ConvertUnitEX.IntParse(xmlRoot.Attributes.GetNamedItem("lowVersion").Value);

                xmlRootList = xmlRoot.ChildNodes;
                for (int i = 0; i < xmlRootList.Count; i++)
                {
                    XmlNode xmlSub = xmlRootList[i];
                    xmlSubList = xmlSub.ChildNodes;

                    if (string.Equals(xmlSub.Name, "ImplantData"))
                    {
                        for (int j = 0; j < xmlSubList.Count; j++)
                        {
                            xmlCompany = xmlSubList[j];
                            xmlCompanyChildren = xmlCompany.ChildNodes;

                            if (string.Equals(xmlCompany.Name, "Company"))
                            {
                                var implantinfo = new ImplantCompanyData
                                {
                                    index = ConvertUnitEX.IntParse(xmlCompany.Attributes.GetNamedItem("index").Value),
                                    name = xmlCompany.Attributes.GetNamedItem("name").Value,
                                    code = xmlCompany.Attributes.GetNamedItem("code").Value
                                };

                                for (int k = 0; k < xmlCompanyChildren.Count; k++)
                                {
                                    xmlBrand = xmlCompanyChildren[k];
                                    xmlBrandChildren = xmlBrand.ChildNodes;
                                    if (string.Equals(xmlBrand.Name, "Brand"))
                                    {
                                        var brandData = new ImplantBrandData()
                                        {
                                            index = ConvertUnitEX.IntParse(xmlBrand.Attributes.GetNamedItem("index").Value),
                                            name = xmlBrand.Attributes.GetNamedItem("name").Value,
                                            code = xmlBrand.Attributes.GetNamedItem("code").Value,
                                            highRevision = ConvertUnitEX.IntParse(xmlBrand.Attributes.GetNamedItem("highVersion").Value),
                                            lowRevision = ConvertUnitEX.IntParse(xmlBrand.Attributes.GetNamedItem("lowVersion").Value)
                                        };

                                        brandData.details.Clear();
                                        for (int l = 0; l < xmlBrandChildren.Count; l++)
                                        {
                                            xmlItem = xmlBrandChildren[l];
                                            if (string.Equals(xmlItem.Name, "Item"))
                                            {
                                                var detailInfo = new ImplantDetail()
                                                {
                                                    index = ConvertUnitEX.IntParse(xmlItem.Attributes.GetNamedItem("index").Value),
                                                    name = xmlItem.Attributes.GetNamedItem("name").Value,
                                                    code = xmlItem.Attributes.GetNamedItem("code").Value,
                                                    title = xmlItem.Attributes.GetNamedItem("title").Value,
                                                    diameter = ConvertUnitEX.FloatParse(xmlItem.Attributes.GetNamedItem("diameter").Value),
                                                    length = ConvertUnitEX.FloatParse(xmlItem.Attributes.GetNamedItem("length").Value),
                                                    cuff = ConvertUnitEX.FloatParse(xmlItem.Attributes.GetNamedItem("cuff").Value)
                                                };

                                                brandData.details.Add(detailInfo);
                                            }
                                        }

                                        implantinfo.brandDatas.Add(brandData);
                                    }
                                }

                                _implantData.implantInfoLists.Add(implantinfo);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Debug.Log("implant list load fail : " + Environment.TickCount + " / " + e.Message);
                return false;
            }

            return true;
        }
        #endregion
    }
}
