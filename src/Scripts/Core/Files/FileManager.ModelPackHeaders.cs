/*
 * Reads the header tables of .pack model files for implants, abutments and the anchor pin, checks
 * whether a file's length matches what its headers describe, and builds meshes from the body of a
 * chosen entry. Every loader looks in the persistent data folder first and falls back to the
 * streaming assets folder when File.Exists finds nothing there. Each loader has two forms: a
 * synchronous one that reads with File.ReadAllBytes, and a coroutine that fetches the same file
 * through UnityWebRequest. Both forms report through a FileLoadState callback and, on their normal
 * path, then call Resources.UnloadUnusedAssets. The model loaders take a ModelPackHeader, passed
 * in or looked up for abutments, whose faceCount and startIndex locate the mesh body in the file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

using UnityEngine;
using UnityEngine.Networking;

using SysaTix.Core.Defines;
using SysaTix.Core.Model;


namespace SysaTix.Core.Files
{
    public partial class FileManager : MonoBehaviour
    {
        #region Parsing
        /// <summary>
        /// Parses the header table of an abutment pack into the caller's dictionary, keyed by entry
        /// name. Layout as read: 8 unused bytes, 4 reserved bytes, an Int32 entry count, then per
        /// entry PackNameSize name bytes, a 40-byte detail title, 8 reserved bytes, Int32
        /// faceCount, Int32 startIndex and 4 reserved bytes. Returns false for null or empty input
        /// or when any read or Add throws.
        /// </summary>
        private bool IsAbutmentModelPackHeaderParsing(byte[] assetBytes, Dictionary<string, ModelPackHeader> modelPackHeaders)
        {
            if (assetBytes == null || assetBytes.Length == 0)
            {
                return false;
            }

            int modelPackCount = 0;
            byte[] buf = null;

            string title = string.Empty;

            try
            {
                using (BinaryReader reader = new BinaryReader(new MemoryStream(assetBytes)))
                {
                    // The first 8 bytes are not used here; together with the 4 reserved bytes they
                    // put the count at offset 12 and the first entry at offset 16.
                    reader.BaseStream.Seek(8, SeekOrigin.Current);
                    reader.BaseStream.Seek(4, SeekOrigin.Current);    // 예약 4bytes
                    // Read as a signed value; a count of zero or less skips the loop, so the
                    // method returns true with nothing added.
                    modelPackCount = reader.ReadInt32();

                    for (int i = 0; i < modelPackCount; ++i)
                    {
                        // Each entry takes PackNameSize + 60 bytes, so entry i begins at offset 16
                        // + i * (PackNameSize + 60). ReadBytes returns a short array at the end of
                        // the stream instead of throwing, so on truncated data it is the later
                        // ReadInt32 calls that throw and end in the catch.
                        buf = reader.ReadBytes(PackNameSize);
                        title = Encoding.UTF8.GetString(buf);
                        // Trimming removes padding at both ends, and the split then cuts at the
                        // first embedded NUL, so a buffer holding A, a NUL and leftover bytes
                        // yields just A.
                        title = title.Trim(new char[] { ' ', '\r', '\n', '\0' });
                        title = title.Split(new char[] { '\0' })[0];
                        // The detail title is skipped here, while the anchor pin parser keeps it
                        // in the header's title.
                        reader.BaseStream.Seek(40, SeekOrigin.Current);     // 상세 제목 40bytes
                        reader.BaseStream.Seek(8, SeekOrigin.Current);      // 예약 8bytes

                        // Object initializers run in written order, so faceCount is read before
                        // startIndex, matching the order in the file.
                        ModelPackHeader newModelPackHeader = new ModelPackHeader()
                        {
                            faceCount = reader.ReadInt32(),
                            startIndex = reader.ReadInt32()
                        };
                        reader.BaseStream.Seek(4, SeekOrigin.Current);      // 예약 4bytes
                        // The dictionary is not cleared first, so entries from earlier calls stay.
                        // A name already present makes Add throw, which lands in the catch and
                        // returns false, and the entries added earlier in this call stay in the
                        // dictionary.
                        modelPackHeaders.Add(title, newModelPackHeader);
                    }
                }
            }
            catch (Exception e)
            {
                // Environment.TickCount adds the milliseconds since system start to the log line.
                Debug.Log($"abutment model pack load fail : {Environment.TickCount.ToString()} / {e.Message}");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Uses the same table layout as the abutment parser, but writes into the shared
        /// _anchorPinData.anchorPinModelPackHeaders and keeps each entry's 40-byte detail title in
        /// the header's title field.
        /// </summary>
        private bool IsAnchorPinModelPackHeaderParsing(byte[] assetBytes)
        {
            if (assetBytes == null || assetBytes.Length == 0)
            {
                return false;
            }

            int modelPackCount = 0;
            byte[] buf = null;
            byte[] subTitleBuf = null;

            string title = string.Empty;
            
            // The table is cleared only after the input check. Null or empty bytes leave the
            // previous table as it was. Once the table is cleared, a failure partway through
            // leaves only the entries read so far.
            _anchorPinData.anchorPinModelPackHeaders.Clear();

            try
            {
                using (BinaryReader reader = new BinaryReader(new MemoryStream(assetBytes)))
                {
                    reader.BaseStream.Seek(8, SeekOrigin.Current);
                    reader.BaseStream.Seek(4, SeekOrigin.Current);    // 예약 4bytes
                    modelPackCount = reader.ReadInt32();

                    for (int i = 0; i < modelPackCount; ++i)
                    {
                        ModelPackHeader newModelPackHeader = new ModelPackHeader();

                        buf = reader.ReadBytes(PackNameSize);
                        title = Encoding.UTF8.GetString(buf);
                        title = title.Trim(new char[] { ' ', '\r', '\n', '\0' });
                        title = title.Split(new char[] { '\0' })[0];

                        // The detail title is decoded like the name: trim the padding, then cut at
                        // the first NUL.
                        subTitleBuf = reader.ReadBytes(40);
                        newModelPackHeader.title = Encoding.UTF8.GetString(subTitleBuf);
                        newModelPackHeader.title = newModelPackHeader.title.Trim(new char[] { ' ', '\r', '\n', '\0' });
                        newModelPackHeader.title = newModelPackHeader.title.Split(new char[] { '\0' })[0];
                        
                        reader.BaseStream.Seek(8, SeekOrigin.Current);      // 예약 8bytes

                        newModelPackHeader.faceCount = reader.ReadInt32();
                        newModelPackHeader.startIndex = reader.ReadInt32();

                        reader.BaseStream.Seek(4, SeekOrigin.Current);      // 예약 4bytes
                        // The entry is keyed by the name field, and the detail title only goes
                        // into the header. A repeated name throws, so the parse ends with false.
                        _anchorPinData.anchorPinModelPackHeaders.Add(title, newModelPackHeader);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.Log($"anchor pin model pack load fail : {Environment.TickCount.ToString()} / {e.Message}");
                return false;
            }

            return true;
        }


        /// <summary>
        /// 텍스쳐 팩 Header 길이 로컬 비교
        /// </summary>
        /// <param name="packHeaders"></param>
        /// <param name="originSize"></param>
        /// <returns></returns>
        private bool IsSameTexturePackSize(Dictionary<string, TexturePackHeader> packHeaders, int originSize)
        {
            // With no headers there is nothing to compare, and that case is reported as a
            // mismatch.
            if (packHeaders == null || packHeaders.Count <= 0)
            {
                return false;
            }

            // The expected file length is the end of the entry with the largest startIndex, whose
            // body is width * height * 4 bytes. Example: with entries at 200 and at 5000, where
            // the second is 16 by 8, the expected length is 5000 + 512 = 5512, so only a 5512-byte
            // file matches.
            int seekPos = 0;
            int updatedOriginSize = 0;

            foreach (var item in packHeaders)
            {
                // The comparison is strict, so a tie keeps the first entry enumerated. Entries
                // with a startIndex of 0 or less are never chosen, and if none is above 0 the
                // expected length stays 0.
                if (seekPos < item.Value.startIndex)
                {
                    seekPos = item.Value.startIndex;
                    updatedOriginSize = seekPos + (item.Value.width * item.Value.height * 4);
                }
            }

            return originSize == updatedOriginSize;
        }


        /// <summary>
        /// 모델 팩 Header 길이 로컬 비교
        /// </summary>
        /// <param name="packHeaders"></param>
        /// <param name="originSize"></param>
        /// <returns></returns>
        private bool IsSameModelPackSize(Dictionary<string, ModelPackHeader> packHeaders, int originSize)
        {
            // With no headers there is nothing to compare, and that case is reported as a
            // mismatch.
            if (packHeaders == null || packHeaders.Count <= 0)
            {
                return false;
            }

            // Same search as the texture check, but each face takes 50 bytes. Example: if the
            // largest startIndex is 1024 and that entry has faceCount 100, the expected length is
            // 1024 + 5000 = 6024.
            int seekPos = 0;
            int updatedOriginSize = 0;

            foreach (var item in packHeaders)
            {
                // The comparison is strict, so a tie keeps the first entry enumerated, and a table
                // whose entries all start at 0 expects a length of 0.
                if (seekPos < item.Value.startIndex)
                {
                    seekPos = item.Value.startIndex;
                    updatedOriginSize = seekPos + (item.Value.faceCount * 50);
                }
            }
            return originSize == updatedOriginSize;
        }
        #endregion

        #region Implant
        /// <summary>
        /// Loads the header table of every brand of every company, one after another, on the
        /// calling thread. The callback is forwarded only for non-SUCCESS states, so it may fire
        /// once for each failing brand, or never when every brand succeeds.
        /// </summary>
        public void ImplantModelPackHeaderLoadBytes(Action<FileLoadState> call)
        {
            string keyCompany = string.Empty;
            string keyBrand = string.Empty;
            ImplantBrandData implantBrandData = null;

            foreach (var itrCompany in _implantData.implantInfoLists)
            {
                keyCompany = itrCompany.name;

                foreach (var itrBrand in itrCompany.brandDatas)
                {
                    keyBrand = itrBrand.name;
                    implantBrandData = itrBrand;

                    ImplantModelPackHeaderLoadBytes(keyCompany, keyBrand, implantBrandData, (FileLoadState state) =>
                    {
                        if (state != FileLoadState.SUCCESS)
                        {
                            call?.Invoke(state);
                        }
                    });
                }
            }
        }


        /// <summary>
        /// Coroutine form of the loop above. Yielding the nested IEnumerator makes Unity finish one
        /// brand's request before the next one starts. As above, only failures reach the callback,
        /// possibly several times.
        /// </summary>
        public IEnumerator ImplantModelPackHeaderLoad(Action<FileLoadState> call)
        {
            string keyCompany = string.Empty;
            ImplantCompanyData implantCompanyData = null;

            string keyBrand = string.Empty;
            ImplantBrandData implantBrandData = null;

            foreach (var itrCompany in _implantData.implantInfoLists)
            {
                keyCompany = itrCompany.name;
                implantCompanyData = itrCompany;

                foreach (var itrBrand in implantCompanyData.brandDatas)
                {
                    keyBrand = itrBrand.name;
                    implantBrandData = itrBrand;

                    yield return ImplantModelPackHeaderLoad(keyCompany, keyBrand, implantBrandData, (FileLoadState state) =>
                    {
                        if (state != FileLoadState.SUCCESS)
                        {
                            call?.Invoke(state);
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Reads IMPLANT/company/brand.pack, runs the implant header parser with brandData, then
        /// compares the file length against brandData.modelPackHeaders. Outcomes: LOAD_FAIL for a
        /// missing argument, PARSING_FAIL when the parser returns false, SUCCESS when the length
        /// matches, and NONE for a length mismatch or any exception, such as an unreadable file.
        /// </summary>
        public void ImplantModelPackHeaderLoadBytes(string company, string brand, ImplantBrandData brandData, Action<FileLoadState> call)
        {
            if (string.IsNullOrEmpty(company) || string.IsNullOrEmpty(brand) || brandData == null)
            {
                call?.Invoke(FileLoadState.LOAD_FAIL);
                return;
            }

            StringBuilder assetPath = new StringBuilder();

            assetPath.Append(FilePath.GetPersistentPath());
            assetPath.Append("IMPLANT/");
            assetPath.Append(company);
            assetPath.Append("/");
            assetPath.Append(brand);
            assetPath.Append(".pack");

            // The code falls back to the streaming assets copy without checking that it exists. If
            // that file is missing too, ReadAllBytes throws and the catch below handles it.
            if (!File.Exists(assetPath.ToString()))
            {
                assetPath.Remove(0, assetPath.Length);
                assetPath.Append(FilePath.GetStreamingAssetsPath());
                assetPath.Append("IMPLANT/");
                assetPath.Append(company);
                assetPath.Append("/");
                assetPath.Append(brand);
                assetPath.Append(".pack");
            }

            bool isSamePackSize = false;

            try
            {
                byte[] assetBytes = File.ReadAllBytes(assetPath.ToString());

                if (!IsImplantModelPackHeaderParsing(assetBytes, brandData))
                {
                    call?.Invoke(FileLoadState.PARSING_FAIL);
                    // This early return skips both the final callback and
                    // Resources.UnloadUnusedAssets.
                    return;
                }

                isSamePackSize = IsSameModelPackSize(brandData.modelPackHeaders, assetBytes.Length);
            }
            catch (Exception e)
            {
                // The exception is only logged. isSamePackSize is still false, so the caller
                // receives NONE.
                Debug.Log($"ImplantModelPackHeaderLoadBytes fail : {e.Message}");
            }

            call?.Invoke(isSamePackSize ? FileLoadState.SUCCESS : FileLoadState.NONE);

            // UnloadUnusedAssets returns an AsyncOperation that is not awaited, so unloading goes
            // on after this method returns.
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Coroutine twin of the synchronous loader, with the same outcomes. A connection or
        /// protocol error is logged and reported as NONE.
        /// </summary>
        public IEnumerator ImplantModelPackHeaderLoad(string company, string brand, ImplantBrandData brandData, Action<FileLoadState> call)
        {
            if (string.IsNullOrEmpty(company) || string.IsNullOrEmpty(brand) || brandData == null)
            {
                call?.Invoke(FileLoadState.LOAD_FAIL);
                yield break;
            }

            StringBuilder assetPath = new StringBuilder();

            // This uses the FilePath variants ending in FilePath, and the same string is passed
            // both to File.Exists and to UnityWebRequest.Get.
            assetPath.Append(FilePath.GetPersistentFilePath());
            assetPath.Append("IMPLANT/");
            assetPath.Append(company);
            assetPath.Append("/");
            assetPath.Append(brand);
            assetPath.Append(".pack");

            if (!File.Exists(assetPath.ToString()))
            {
                assetPath.Remove(0, assetPath.Length);
                assetPath.Append(FilePath.GetStreamingAssetsFilePath());
                assetPath.Append("IMPLANT/");
                assetPath.Append(company);
                assetPath.Append("/");
                assetPath.Append(brand);
                assetPath.Append(".pack");
            }

            // The request is awaited before the try block because C# forbids yield return inside a
            // try that has a catch; only yield break appears inside it.
            UnityWebRequest request = UnityWebRequest.Get(assetPath.ToString());
            yield return request.SendWebRequest();

            bool isSamePackSize = false;
            // Any other result, such as a data processing error, goes on to the parse step with
            // whatever data the handler holds.
            if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
            {
                Debug.Log(request.error);
            }
            else
            {
                try
                {
                    byte[] assetBytes = request.downloadHandler.data;

                    if (!IsImplantModelPackHeaderParsing(assetBytes, brandData))
                    {
                        call?.Invoke(FileLoadState.PARSING_FAIL);
                        // Leaves the coroutine without the final callback and without
                        // Resources.UnloadUnusedAssets.
                        yield break;
                    }

                    isSamePackSize = IsSameModelPackSize(brandData.modelPackHeaders, assetBytes.Length);
                }
                catch (Exception e)
                {
                    Debug.Log($"ImplantModelPackHeaderLoad fail : {e.Message}");
                }
            }

            call?.Invoke(isSamePackSize ? FileLoadState.SUCCESS : FileLoadState.NONE);

            Resources.UnloadUnusedAssets();
        }
        #endregion Implant


        #region Abutment
        /// <summary>
        /// Loads the header table of every abutment base type into that type's own dictionary, then
        /// loads the Exception pack into _abutmentData.exceptionModelPackHeaders. Only non-SUCCESS
        /// states reach the caller, once for each failing pack.
        /// </summary>
        public void AbutmentModelPackHeaderLoadBytes(Action<FileLoadState> call)
        {
            string typeName = string.Empty;
            Dictionary<string, ModelPackHeader> modelPackHeaders = null;

            foreach (var iter in _abutmentData.abutmentBaseList)
            {
                typeName = iter.typeName;
                modelPackHeaders = iter.modelPackHeaders;

                AbutmentModelPackHeaderLoadBytes(typeName, modelPackHeaders, (FileLoadState state) =>
                {
                    if (state != FileLoadState.SUCCESS)
                    {
                        call?.Invoke(state);
                    }
                });
            }

            // Loaded after all base types, with a path of ABUTMENT/Exception.pack.
            AbutmentModelPackHeaderLoadBytes("Exception", _abutmentData.exceptionModelPackHeaders, (FileLoadState state) =>
            {
                if (state != FileLoadState.SUCCESS)
                {
                    call?.Invoke(state);
                }
            });
        }


        /// <summary>
        /// Coroutine form. Each pack's request finishes before the next one starts, and the
        /// Exception pack is fetched last.
        /// </summary>
        public IEnumerator AbutmentModelPackHeaderLoad(Action<FileLoadState> call)
        {
            string typeName = string.Empty;
            Dictionary<string, ModelPackHeader> modelPackHeaders = null;

            foreach (var iter in _abutmentData.abutmentBaseList)
            {
                typeName = iter.typeName;
                modelPackHeaders = iter.modelPackHeaders;

                yield return AbutmentModelPackHeaderLoad(typeName, modelPackHeaders, (FileLoadState state) =>
                {
                    if (state != FileLoadState.SUCCESS)
                    {
                        call?.Invoke(state);
                    }
                });
            }

            yield return AbutmentModelPackHeaderLoad("Exception", _abutmentData.exceptionModelPackHeaders, (FileLoadState state) =>
            {
                if (state != FileLoadState.SUCCESS)
                {
                    call?.Invoke(state);
                }
            });
        }



        /// <summary>
        /// Reads ABUTMENT/typeName.pack and parses its headers into the given dictionary. Unlike
        /// the implant and anchor pin loaders, this makes no length check: SUCCESS only means the
        /// parse succeeded, and any failure, including an unreadable file, reports LOAD_FAIL.
        /// </summary>
        public void AbutmentModelPackHeaderLoadBytes(string typeName, Dictionary<string, ModelPackHeader> modelPackHeaders, Action<FileLoadState> call)
        {
            if (string.IsNullOrEmpty(typeName) || modelPackHeaders == null)
            {
                call?.Invoke(FileLoadState.LOAD_FAIL);
                return;
            }

            StringBuilder assetPath = new StringBuilder();

            assetPath.Append(FilePath.GetPersistentPath());
            assetPath.Append("ABUTMENT/");
            assetPath.Append(typeName);
            assetPath.Append(".pack");

            if (!File.Exists(assetPath.ToString()))
            {
                assetPath.Remove(0, assetPath.Length);
                assetPath.Append(FilePath.GetStreamingAssetsPath());
                assetPath.Append("ABUTMENT/");
                assetPath.Append(typeName);
                assetPath.Append(".pack");
            }

            bool isParsed = false;

            try
            {
                byte[] assetBytes = File.ReadAllBytes(assetPath.ToString());
                // The parser catches its own exceptions, so this catch mainly sees ReadAllBytes
                // failures. Names already in the dictionary from an earlier call make the parse
                // return false.
                isParsed = IsAbutmentModelPackHeaderParsing(assetBytes, modelPackHeaders);
            }
            catch (Exception e)
            {
                Debug.Log($"AbutmentModelPackHeaderLoadBytes fail : {e.Message}");
            }

            call?.Invoke(isParsed ? FileLoadState.SUCCESS : FileLoadState.LOAD_FAIL);

            Resources.UnloadUnusedAssets();
        }


        /// <summary>
        /// Coroutine twin. Connection and protocol errors, like parse failures, report LOAD_FAIL.
        /// </summary>
        public IEnumerator AbutmentModelPackHeaderLoad(string typeName, Dictionary<string, ModelPackHeader> modelPackHeaders, Action<FileLoadState> call)
        {
            if (string.IsNullOrEmpty(typeName) || modelPackHeaders == null)
            {
                call?.Invoke(FileLoadState.LOAD_FAIL);
                yield break;
            }

            StringBuilder assetPath = new StringBuilder();

            assetPath.Append(FilePath.GetPersistentFilePath());
            assetPath.Append("ABUTMENT/");
            assetPath.Append(typeName);
            assetPath.Append(".pack");

            if (!File.Exists(assetPath.ToString()))
            {
                assetPath.Remove(0, assetPath.Length);
                assetPath.Append(FilePath.GetStreamingAssetsFilePath());
                assetPath.Append("ABUTMENT/");
                assetPath.Append(typeName);
                assetPath.Append(".pack");
            }

            UnityWebRequest request = UnityWebRequest.Get(assetPath.ToString());
            yield return request.SendWebRequest();

            bool isParsed = false;
            if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
            {
                Debug.Log(request.error);
            }
            else
            {
                try
                {
                    isParsed = IsAbutmentModelPackHeaderParsing(request.downloadHandler.data, modelPackHeaders);
                }
                catch (Exception e)
                {
                    Debug.Log($"AbutmentModelPackHeaderLoad fail : {e.Message}");
                }
            }

            call?.Invoke(isParsed ? FileLoadState.SUCCESS : FileLoadState.LOAD_FAIL);

            Resources.UnloadUnusedAssets();
        }
        #endregion


        #region AnchorPin
        /// <summary>
        /// Reads the single ANCHORPIN/AnchorPin.pack, rebuilds
        /// _anchorPinData.anchorPinModelPackHeaders from it, and checks the file length against
        /// those headers. The outcomes (SUCCESS, PARSING_FAIL, NONE) match those of the implant
        /// loader.
        /// </summary>
        public void AnchorPinPackHeaderLoadBytes(Action<FileLoadState> call)
        {
            StringBuilder assetPath = new StringBuilder();

            assetPath.Append(FilePath.GetPersistentPath());
            assetPath.Append("ANCHORPIN/AnchorPin.pack");

            if (!File.Exists(assetPath.ToString()))
            {
                assetPath.Remove(0, assetPath.Length);
                assetPath.Append(FilePath.GetStreamingAssetsPath());
                assetPath.Append("ANCHORPIN/AnchorPin.pack");
            }

            bool isSamePackSize = false;

            try
            {
                byte[] assetBytes = File.ReadAllBytes(assetPath.ToString());

                if (!IsAnchorPinModelPackHeaderParsing(assetBytes))
                {
                    call?.Invoke(FileLoadState.PARSING_FAIL);
                    return;
                }

                // This checks the shared table that the parser has just filled, so the parse must
                // come first.
                isSamePackSize = IsSameModelPackSize(_anchorPinData.anchorPinModelPackHeaders, assetBytes.Length);
            }
            catch (Exception e)
            {
                Debug.Log($"AnchorPinPackHeaderLoadBytes fail : {e.Message}");
            }

            call?.Invoke(isSamePackSize ? FileLoadState.SUCCESS : FileLoadState.NONE);

            Resources.UnloadUnusedAssets();
        }


        /// <summary>
        /// Coroutine twin. A connection or protocol error never reaches the parser, so the previous
        /// table stays as it was and the caller receives NONE.
        /// </summary>
        public IEnumerator AnchorPinPackHeaderLoad(Action<FileLoadState> call)
        {
            StringBuilder assetPath = new StringBuilder();

            assetPath.Append(FilePath.GetPersistentFilePath());
            assetPath.Append("ANCHORPIN/AnchorPin.pack");

            if (!File.Exists(assetPath.ToString()))
            {
                assetPath.Remove(0, assetPath.Length);
                assetPath.Append(FilePath.GetStreamingAssetsFilePath());
                assetPath.Append("ANCHORPIN/AnchorPin.pack");
            }

            UnityWebRequest request = UnityWebRequest.Get(assetPath.ToString());
            yield return request.SendWebRequest();

            bool isSamePackSize = false;
            if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
            {
                Debug.Log(request.error);
            }
            else
            {
                try
                {
                    byte[] assetBytes = request.downloadHandler.data;

                    if (!IsAnchorPinModelPackHeaderParsing(assetBytes))
                    {
                        call?.Invoke(FileLoadState.PARSING_FAIL);
                        yield break;
                    }

                    isSamePackSize = IsSameModelPackSize(_anchorPinData.anchorPinModelPackHeaders, assetBytes.Length);
                }
                catch (Exception e)
                {
                    Debug.Log($"AnchorPinPackHeaderLoad fail : {e.Message}");
                }
            }

            call?.Invoke(isSamePackSize ? FileLoadState.SUCCESS : FileLoadState.NONE);

            Resources.UnloadUnusedAssets();
        }
        #endregion AnchorPin


        #region Common
        /// <summary>
        /// Builds the implant mesh from the pack of the project's current company and brand. The
        /// body is parsed from infoData.startIndex for infoData.faceCount faces with a zero offset,
        /// then passed to MeshEX.Create3DModel with implantTransform and the fixture material.
        /// SUCCESS is reported only when Create3DModel returns true.
        /// </summary>
        public void ImplantModelLoadBytes(ProjectImplantData implantData, ModelPackHeader infoData, Transform implantTransform, Action<FileLoadState> call)
        {
            if (implantData == null || infoData == null)
            {
                call?.Invoke(FileLoadState.LOAD_FAIL);
                return;
            }

            // The path comes from the names held in implantData, so infoData must come from the
            // header table of this same pack for its startIndex to point into this file.
            string companyName = implantData.currentCompanyName;
            string brandName = implantData.currentBrandName;

            StringBuilder assetPath = new StringBuilder();

            assetPath.Append(FilePath.GetPersistentPath());
            assetPath.Append("IMPLANT/");
            assetPath.Append(companyName);
            assetPath.Append("/");
            assetPath.Append(brandName);
            assetPath.Append(".pack");

            if (!File.Exists(assetPath.ToString()))
            {
                assetPath.Remove(0, assetPath.Length);
                assetPath.Append(FilePath.GetStreamingAssetsPath());
                assetPath.Append("IMPLANT/");
                assetPath.Append(companyName);
                assetPath.Append("/");
                assetPath.Append(brandName);
                assetPath.Append(".pack");
            }

            bool created = false;

            try
            {
                byte[] assetBytes = File.ReadAllBytes(assetPath.ToString());
                // faceCount is cast to uint for ParseSMDPackBody. The whole file is read even
                // though only one entry's body is used.
                created = MeshEX.Create3DModel(ParseSMDPackBody(assetBytes, (uint)infoData.faceCount, infoData.startIndex, Vector3.zero),
                                                               implantTransform, implantData.fixtureMaterial, true);
            }
            catch (Exception e)
            {
                Debug.Log($"ImplantModelLoadBytes fail ! : {e.Message}");
            }

            call?.Invoke(created ? FileLoadState.SUCCESS : FileLoadState.LOAD_FAIL);

            Resources.UnloadUnusedAssets();
        }


        /// <summary>
        /// Coroutine twin of the synchronous loader. A request error or any exception reports
        /// LOAD_FAIL.
        /// </summary>
        public IEnumerator ImplantModelLoad(ProjectImplantData implantData, ModelPackHeader infoData, Transform implantTransform, Action<FileLoadState> call)
        {
            if (implantData == null || infoData == null)
            {
                call?.Invoke(FileLoadState.LOAD_FAIL);
                yield break;
            }

            string companyName = implantData.currentCompanyName;
            string brandName = implantData.currentBrandName;

            StringBuilder assetPath = new StringBuilder();

            assetPath.Append(FilePath.GetPersistentFilePath());
            assetPath.Append("IMPLANT/");
            assetPath.Append(companyName);
            assetPath.Append("/");
            assetPath.Append(brandName);
            assetPath.Append(".pack");

            if (!File.Exists(assetPath.ToString()))
            {
                assetPath.Remove(0, assetPath.Length);
                assetPath.Append(FilePath.GetStreamingAssetsFilePath());
                assetPath.Append("IMPLANT/");
                assetPath.Append(companyName);
                assetPath.Append("/");
                assetPath.Append(brandName);
                assetPath.Append(".pack");
            }

            UnityWebRequest request = UnityWebRequest.Get(assetPath.ToString());
            yield return request.SendWebRequest();

            bool created = false;
            if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
            {
                Debug.Log(request.error);
            }
            else
            {
                try
                {
                    byte[] assetBytes = request.downloadHandler.data;
                    created = MeshEX.Create3DModel(ParseSMDPackBody(assetBytes, (uint)infoData.faceCount, infoData.startIndex, Vector3.zero),
                                                                   implantTransform, implantData.fixtureMaterial, true);
                }
                catch (Exception e)
                {
                    Debug.Log($"ImplantModelLoad fail ! : {e.Message}");
                }
            }

            call?.Invoke(created ? FileLoadState.SUCCESS : FileLoadState.LOAD_FAIL);

            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Looks up the abutment header for the current base type, subtype, maker and diameter,
        /// then builds the mesh from ABUTMENT/modelName.pack with the offset height the lookup
        /// returns. A negative diameter, a failed lookup, or any read or build failure reports
        /// LOAD_FAIL.
        /// </summary>
        public void AbutmentModelLoadBytes(ProjectImplantData implantData, float diameter, Transform abutmentTrasnform, Action<FileLoadState> call)
        {
            // A diameter of exactly 0 passes this check.
            if (implantData == null || diameter < 0f)
            {
                call?.Invoke(FileLoadState.LOAD_FAIL);
                return;
            }

            string modelName = string.Empty;
            float offsetHeight = 0f;
            ModelPackHeader infoData = null;

            // The lookup goes by company and brand names when either code is empty, and by codes
            // only when both are set. Either way it fills modelName and offsetHeight through ref.
            if (string.IsNullOrEmpty(implantData.currentCompanyCode) || string.IsNullOrEmpty(implantData.currentBrandCode))
            {
                infoData = GetAbutmentModelHeaderByName(implantData.currentAbutmentBaseType, implantData.currentAbutmentSubType, implantData.currentCompanyName, implantData.currentBrandName, diameter, ref modelName, ref offsetHeight);
            }
            else
            {
                infoData = GetAbutmentModelHeaderByCode(implantData.currentAbutmentBaseType, implantData.currentAbutmentSubType, implantData.currentCompanyCode, implantData.currentBrandCode, diameter, ref modelName, ref offsetHeight);
            }

            if (infoData == null)
            {
                // This return, like the one above, skips Resources.UnloadUnusedAssets.
                call?.Invoke(FileLoadState.LOAD_FAIL);
                return;
            }

            StringBuilder assetPath = new StringBuilder();

            assetPath.Append(FilePath.GetPersistentPath());
            assetPath.Append("ABUTMENT/");
            // The file name is the modelName from the lookup, not a base type name.
            assetPath.Append(modelName);
            assetPath.Append(".pack");

            if (!File.Exists(assetPath.ToString()))
            {
                assetPath.Remove(0, assetPath.Length);
                assetPath.Append(FilePath.GetStreamingAssetsPath());
                assetPath.Append("ABUTMENT/");
                assetPath.Append(modelName);
                assetPath.Append(".pack");
            }

            bool created = false;

            try
            {
                byte[] assetBytes = File.ReadAllBytes(assetPath.ToString());
                // The lookup's offsetHeight is passed negated on Y, so an offsetHeight of 1.5
                // gives an offset of (0, -1.5, 0).
                created = MeshEX.Create3DModel(ParseSMDPackBody(assetBytes, (uint)infoData.faceCount, infoData.startIndex, new Vector3(0f, -offsetHeight, 0f)),
                                                               abutmentTrasnform, implantData.abutmentMaterial, true);
            }
            catch (Exception e)
            {
                Debug.Log($"AbutmentModelLoadBytes fail ! : {e.Message}");
            }

            call?.Invoke(created ? FileLoadState.SUCCESS : FileLoadState.LOAD_FAIL);

            Resources.UnloadUnusedAssets();
        }


        /// <summary>
        /// Coroutine twin, with the same choice of lookup and the same offset. Request errors and
        /// exceptions report LOAD_FAIL.
        /// </summary>
        public IEnumerator AbutmentModelLoad(ProjectImplantData implantData, float diameter, Transform abutmentTrasnform, Action<FileLoadState> call)
        {
            if (implantData == null || diameter < 0f)
            {
                call?.Invoke(FileLoadState.LOAD_FAIL);
                yield break;
            }

            string modelName = string.Empty;
            float offsetHeight = 0f;
            ModelPackHeader infoData = null;

            if (string.IsNullOrEmpty(implantData.currentCompanyCode) || string.IsNullOrEmpty(implantData.currentBrandCode))
            {
                infoData = GetAbutmentModelHeaderByName(implantData.currentAbutmentBaseType, implantData.currentAbutmentSubType, implantData.currentCompanyName, implantData.currentBrandName, diameter, ref modelName, ref offsetHeight);
            }
            else
            {
                infoData = GetAbutmentModelHeaderByCode(implantData.currentAbutmentBaseType, implantData.currentAbutmentSubType, implantData.currentCompanyCode, implantData.currentBrandCode, diameter, ref modelName, ref offsetHeight);
            }

            if (infoData == null)
            {
                call?.Invoke(FileLoadState.LOAD_FAIL);
                yield break;
            }

            StringBuilder assetPath = new StringBuilder();

            assetPath.Append(FilePath.GetPersistentFilePath());
            assetPath.Append("ABUTMENT/");
            assetPath.Append(modelName);
            assetPath.Append(".pack");

            if (!File.Exists(assetPath.ToString()))
            {
                assetPath.Remove(0, assetPath.Length);
                assetPath.Append(FilePath.GetStreamingAssetsFilePath());
                assetPath.Append("ABUTMENT/");
                assetPath.Append(modelName);
                assetPath.Append(".pack");
            }

            // Awaited before the try block, since yield return cannot appear inside a try that has
            // a catch.
            UnityWebRequest request = UnityWebRequest.Get(assetPath.ToString());
            yield return request.SendWebRequest();

            bool created = false;
            if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
            {
                Debug.Log(request.error);
            }
            else
            {
                try
                {
                    created = MeshEX.Create3DModel(ParseSMDPackBody(request.downloadHandler.data, (uint)infoData.faceCount, infoData.startIndex, new Vector3(0f, -offsetHeight, 0f)),
                                                                   abutmentTrasnform, implantData.abutmentMaterial, true);
                }
                catch (Exception e)
                {
                    Debug.Log($"AbutmentModelLoad fail ! : {e.Message}");
                }
            }

            call?.Invoke(created ? FileLoadState.SUCCESS : FileLoadState.LOAD_FAIL);

            Resources.UnloadUnusedAssets();
        }


        #endregion
    }
}
