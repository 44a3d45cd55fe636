/*
 * Provides singleton access to the file manager, read-only views over loaded project, implant,
 * anchor pin and abutment data, and helpers for login credentials, local file checks and mobile
 * pack parsing. The catalog lookups go from company to brand to implant detail. Each step reuses
 * the one before it and returns null or an empty string as soon as a level is missing. Login
 * credentials are kept in memory fields and also written to an encrypted file in the OPTION folder
 * under the persistent path; saving and loading share one length-prefixed layout. ReadMobilePack
 * decrypts a pack, or accepts it unencrypted, checks its 28-byte header against the data length
 * and splits it into blocks keyed by file extension.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using SysaTix.Core.Defines;
using Unity.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace SysaTix.Core.Files
{
    public partial class FileManager : MonoBehaviour
    {
        private const int PackNameSize = 100;

        #region Variables

        private bool isBackupInProgress;

        /// <summary>
        /// Lazy singleton lookup. Inside the lock, a null instance is filled by searching the
        /// loaded scene for a FileManager component. The value is returned outside the lock, so it
        /// can still be null when no such component exists.
        /// </summary>
        public static FileManager Instance
        {
            get
            {
                lock (thisLock)
                {
                    if (instance == null)
                    {
                        instance = FindObjectOfType(typeof(FileManager)) as FileManager;
                    }
                    //만약 instance가 비어있다면 Scene 안에 있는 컴포넌트를 찾아본 후에 그걸 할당해 줍니다.
                }
                return instance;
                // instance를 반환
            }
        }

        /// <summary>
        /// Only this class can set the language; other code can read it.
        /// </summary>
        public string CurrentLanguage { get; private set; }

        /// <summary>
        /// Returns the dictionary object itself, not a copy, so changes made by callers change the
        /// manager's own language table. The same holds for every collection getter below.
        /// </summary>
        public Dictionary<int, string> LanguageData
        {
            get { return _languageDatas; }
        }

        public OptionValue GetOptionValue
        {
            get { return _optionValue; }
        }

        public string GetLoginEMail
        {
            get { return _loginEMail; }
        }

        public string GetLoginPW
        {
            get { return _loginPW; }
        }

        public Dictionary<string, OrderInfoValue> GetProjectList
        {
            get { return _projectList; }
        }

        public Dictionary<string, OrderInfoValue> GetSavedProjectList
        {
            get { return _savedProjectList; }
        }

        public Dictionary<string, OrderInfoValue> GetLocalProjectList
        {
            get { return _localProjectList; }
        }

        public CTDataHead CTDataHeadInfo
        {
            get { return _ctDataHeadInfo; }
        }

        /// <summary>
        /// Packs the three version parts into one number as high*10000 + mid*100 + low. For
        /// example, 2, 1, 5 gives 20105. The result is only unambiguous while mid and low stay
        /// below 100.
        /// </summary>
        public uint GetProjectHeaderVersion
        {
            get
            {
                return (uint)((_projHeadInfo.verHigh * 10000) + (_projHeadInfo.verMid * 100) + _projHeadInfo.verLow);
            }
        }

        /// <summary>
        /// Uses the same version encoding as the project header, but reads from the CT data header.
        /// </summary>
        public uint GetCTDHeaderVersion
        {
            get
            {
                return _ctDataHeadInfo.verHigh * 10000 + _ctDataHeadInfo.verMid * 100 + _ctDataHeadInfo.verLow;
            }
        }

        /// <summary>
        /// Native container with a private setter. OnDestroy disposes it only if it was created,
        /// because a default value was never allocated.
        /// </summary>
        public NativeParallelHashMap<uint, byte> CTPixels
        {
            get; private set;
        }

        public Defines.ProjectCastData ProjCastDataInfo { get { return _projCastDataInfo; } }
        public ProjectEZWaxupData ProjEZWaxupDataInfo { get { return _projectEZWaxupDataInfo ; } }
        public Dictionary<string, ProjectWaxupData> ProjWaxupDatas { get { return _projWaxupDatas; } }
        public Dictionary<int, ProjectImplantData> ProjImplantDatas { get { return _projImplantDatas; } }
        public Dictionary<int, ProjectImplantData> DelImplantDatas { get { return _deleteImplantDatas; } }
        public Dictionary<int, ProjectAnchorPinData> ProjAnchorPinDatas { get { return _projAnchorPinDatas; } }
        public Dictionary<int, ProjectAnchorPinData> DelAnchorPinDatas { get { return _deleteAnchorPinDatas; } }
        public ProjectNerveCanalData ProjLeftNerveCanalDatas { get { return _projLeftNerveCanalDatas; } }
        public ProjectNerveCanalData ProjRightNerveCanalDatas { get { return _projRightNerveCanalDatas; } }
        public string GetProjectNote { get { return _projNote; } }

        /// <summary>
        /// These four getters read straight through to the loaded implant, anchor pin and abutment
        /// catalogs, so they reflect whatever those catalog objects currently hold.
        /// </summary>
        public List<ImplantCompanyData> ImplantInfoList { get { return _implantData.implantInfoLists; } }
        public List<AnchorPinList> AnchorPinInfoList { get { return _anchorPinData.anchorPinInfoLists; } }
        public Dictionary<string, Defines.ModelPackHeader> AnchorPinModelList { get { return _anchorPinData.anchorPinModelPackHeaders; } }
        public List<AbutmentBaseData> AbutmentBaseList { get { return _abutmentData.abutmentBaseList; } }

        public Dictionary<string, string> UpdateHistory { get { return _updateHistoryDatas; } }

        /// <summary>
        /// Web request disposed by Initialize when one exists.
        /// </summary>
        private UnityWebRequest fileAsset = null;
        private WWWForm fileForm = null;
        private NetworkFileState downloadState;
        private NetworkFileState uploadState;
        private const int BUFFER_SIZE = 81920;

        #endregion

        #region Monobehaviour Callbacks

        /// <summary>
        /// Clears the static instance so the next Instance call searches the scene again instead of
        /// returning a destroyed component. Then it frees the native CT pixel map, which the
        /// garbage collector would not free, and asks Unity to unload assets that nothing
        /// references any more.
        /// </summary>
        private void OnDestroy()
        {
            instance = null;

            if (CTPixels.IsCreated) CTPixels.Dispose();
            Resources.UnloadUnusedAssets();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Resets the per-project state. Both nerve canal lists are emptied and their models
        /// destroyed immediately. All project lists, waxup, implant and anchor pin tables, pack
        /// headers and the note are cleared. A pending web request is disposed, but the field keeps
        /// its reference.
        /// </summary>
        public void Initialize()
        {
            _projLeftNerveCanalDatas.nerveCanals.Clear();
            DestroyImmediate(_projLeftNerveCanalDatas.model);

            _projRightNerveCanalDatas.nerveCanals.Clear();
            DestroyImmediate(_projRightNerveCanalDatas.model);

            _projectList.Clear();
            _savedProjectList.Clear();
            _localProjectList.Clear();

            _projWaxupDatas.Clear();

            _projImplantDatas.Clear();
            _deleteImplantDatas.Clear();
            _projAnchorPinDatas.Clear();

            _projectEZWaxupDataInfo.Clear();

            _deleteAnchorPinDatas.Clear();

            _projSTLPackHeaders.Clear();
            _projTexPackHeaders.Clear();
            _projNote = string.Empty;

            if (fileAsset != null)
                fileAsset.Dispose();
        }

        /// <summary>
        /// Removes CT pixel data first, then the project file data.
        /// </summary>
        public void RemoveProjectDatas()
        {
            RemoveCTPixelData();
            RemoveProjectFile();
        }

        /// <summary>
        /// Matches the company by exact, case-sensitive code. Returns null for an empty code or an
        /// unknown company. Otherwise it returns the company's own brand list, not a copy.
        /// </summary>
        public List<ImplantBrandData> GetImplantBrandDatasByCode(string companyCode)
        {
            if (string.IsNullOrEmpty(companyCode)) return null;

            ImplantCompanyData comData = _implantData.implantInfoLists.Find(x => string.Equals(x.code, companyCode));
            if (comData == null) return null;
            return comData.brandDatas;
        }

        /// <summary>
        /// Builds on GetImplantBrandDatasByCode. A missing company and a missing brand both give
        /// null, so callers cannot tell which level failed.
        /// </summary>
        public ImplantBrandData GetImplantBrandDataByCode(string companyCode, string brandCode)
        {
            if (string.IsNullOrEmpty(companyCode) || string.IsNullOrEmpty(brandCode)) return null;

            var brandDatas = GetImplantBrandDatasByCode(companyCode);
            if (brandDatas == null) return null;
            return brandDatas.Find(x => string.Equals(x.code, brandCode));
        }

        /// <summary>
        /// Third level of the lookup chain: company, then brand, then implant detail, each matched
        /// by exact code. Any empty argument or missing level returns null.
        /// </summary>
        public ImplantDetail GetImplantBrandDetailDataByCode(string companyCode, string brandCode, string implantCode)
        {
            if (string.IsNullOrEmpty(companyCode) || string.IsNullOrEmpty(brandCode) || string.IsNullOrEmpty(implantCode)) return null;

            var brandData = GetImplantBrandDataByCode(companyCode, brandCode);
            if (brandData == null) return null;
            var detailData = brandData.details.Find(x => string.Equals(x.code, implantCode));
            if (detailData == null) return null;

            return detailData;
        }

        /// <summary>
        /// Unlike the other lookups, the model header is keyed by the implant detail's name, not
        /// its code. A detail that matches by code still returns null if no header is stored under
        /// its name.
        /// </summary>
        public ModelPackHeader GetImplantBrandModelDataByCode(string companyCode, string brandCode, ImplantDetail implantDetail)
        {
            if (string.IsNullOrEmpty(companyCode) || string.IsNullOrEmpty(brandCode) || implantDetail == null) return null;

            var brandData = GetImplantBrandDataByCode(companyCode, brandCode);
            if (brandData == null) return null;
            ModelPackHeader mph;
            if (!brandData.modelPackHeaders.TryGetValue(implantDetail.name, out mph)) return null;

            return mph;
        }

        /// <summary>
        /// Name lookups return string.Empty rather than null when something is missing, so callers
        /// can display the result directly.
        /// </summary>
        public string GetImplantCompanyName(string companyCode)
        {
            if (string.IsNullOrEmpty(companyCode)) return string.Empty;

            ImplantCompanyData comData = _implantData.implantInfoLists.Find(x => string.Equals(x.code, companyCode));
            if (comData == null) return string.Empty;
            return comData.name;
        }

        public string GetImplantBrandName(string companyCode, string brandCode)
        {
            if (string.IsNullOrEmpty(companyCode) || string.IsNullOrEmpty(brandCode)) return string.Empty;

            var brandData = GetImplantBrandDataByCode(companyCode, brandCode);
            if (brandData == null) return string.Empty;
            return brandData.name;
        }

        /// <summary>
        /// Returns the detail's name as the file name. It repeats the detail search inline instead
        /// of calling GetImplantBrandDetailDataByCode, with empty-string results in place of null.
        /// </summary>
        public string GetImplantFileName(string companyCode, string brandCode, string implantCode)
        {
            if (string.IsNullOrEmpty(companyCode) || string.IsNullOrEmpty(brandCode) || string.IsNullOrEmpty(implantCode)) return string.Empty;

            ImplantBrandData brandData = GetImplantBrandDataByCode(companyCode, brandCode);
            if (brandData == null) return string.Empty;
            var detailData = brandData.details.Find(x => string.Equals(x.code, implantCode));
            if (detailData == null) return string.Empty;

            return detailData.name;
        }

        /// <summary>
        /// Follows catalog order. The first company loaded is the default, and an empty catalog
        /// gives string.Empty.
        /// </summary>
        public string GetFirstCompanyCodeOfImplantList()
        {
            if (_implantData.implantInfoLists.Count <= 0) return string.Empty;

            ImplantCompanyData comData = _implantData.implantInfoLists.First();
            if (comData == null) return string.Empty;
            return comData.code;
        }

        /// <summary>
        /// Return values are mixed: an empty company code gives null, while an unknown company or a
        /// company with no brands gives string.Empty. The ?. operator makes the unknown-company
        /// case reach the empty-string branch.
        /// </summary>
        public string GetFirstBrandCodeOfImplantList(string companyCode)
        {
            if (string.IsNullOrEmpty(companyCode)) return null;

            ImplantBrandData brandData = GetImplantBrandDatasByCode(companyCode)?.FirstOrDefault();
            if (brandData == null) return string.Empty;
            return brandData.code;
        }

        /// <summary>
        /// An empty argument, an unknown brand or a brand with no details returns null. Only a null
        /// first entry returns string.Empty.
        /// </summary>
        public string GetFirstImplantCodeOfImplantList(string companyCode, string brandCode)
        {
            if (string.IsNullOrEmpty(companyCode) || string.IsNullOrEmpty(brandCode)) return null;
            ImplantBrandData brandData = GetImplantBrandDataByCode(companyCode, brandCode);
            if (brandData == null || brandData.details.Count <= 0) return null;

            ImplantDetail detailData = brandData.details.First();
            if (detailData == null) return string.Empty;
            return detailData.code;
        }

        /// <summary>
        /// Finds the first base entry whose type equals baseType, or null if none matches.
        /// </summary>
        public AbutmentBaseData GetAbutmentBaseData(int baseType)
        { return _abutmentData.abutmentBaseList.Find(x => x.type == baseType); }

        /// <summary>
        /// A missing base or subtype gives string.Empty.
        /// </summary>
        public string GetAbutmentSubTypeName(int baseType, int subType)
        {
            var baseData = GetAbutmentBaseData(baseType);
            if (baseData == null) return string.Empty;
            var subData = baseData.subtypes.Find(x => x.type == subType);
            if (subData == null) return string.Empty;
            return subData.typeName;
        }

        /// <summary>
        /// Returns 0 when the base or subtype is missing, so a missing entry cannot be told apart
        /// from a real zero offset.
        /// </summary>
        public float GetAbutmentSubTypeOffsetHeight(int baseType, int subType)
        {
            var baseData = GetAbutmentBaseData(baseType);
            if (baseData == null) return 0f;
            var subData = baseData.subtypes.Find(x => x.type == subType);
            if (subData == null) return 0f;
            return subData.offset_height;
        }
        /// <summary>
        /// A known base with no showContains entries is shown for every implant. Otherwise the
        /// manufacturer must match companyCode exactly. The base is then shown if that entry has no
        /// systems array or its systems contain brandCode. An unknown base type is never shown.
        /// </summary>
        public bool IsShowAbutmentList(int baseType, string companyCode, string brandCode)
        {
            bool isShow = false;
            var baseData = GetAbutmentBaseData(baseType);
            if (baseData != null)
            {
                if (baseData.showContains == null || baseData.showContains.Count <= 0)
                {
                    isShow = true;
                }
                else
                {
                    var conInfo = baseData.showContains.Find(x => x.manufacturer == companyCode);
                    if (conInfo != null)
                    {
                        if (conInfo.systems == null || Array.Exists<String>(conInfo.systems, x => string.Equals(x, brandCode)))
                        {
                            isShow = true;
                        }
                    }
                }
            }
            return isShow;
        }

        /// <summary>
        /// Resolves the abutment model for a base and subtype. A missing subtype falls back to the
        /// AutoFit subtype. A per-company, per-brand diameter exception can replace the normal
        /// model file. Both ref outputs are written only when a subtype is found; otherwise they
        /// keep the caller's values.
        /// </summary>
        public ModelPackHeader GetAbutmentModelHeaderByCode(int baseType, int subType, string companyCode, string brandCode, float diameter, ref string baseTypeName, ref float offsetHeight)
        {
            if (string.IsNullOrEmpty(companyCode) || string.IsNullOrEmpty(brandCode)) return null;

            ModelPackHeader header = null;
            var baseData = GetAbutmentBaseData(baseType);
            if (baseData != null && baseData.subtypes != null)
            {
                var subData = baseData.subtypes.Find(x => x.type == subType);
                // Fallback: when the requested subtype is not in the list, the AutoFit entry is
                // used instead, so offsetHeight and the file then come from AutoFit.
                if (subData == null)
                {
                    subData = baseData.subtypes.Find(x => x.type == (int)AbutmentSubType.AutoFit);
                }
                if (subData != null)
                {
                    string exceptionFileName = string.Empty;

                    //° 파일명 예외 처리
                    var companyException = subData.exceptions?.Find(x => string.Equals(x.companyCode, companyCode));
                    if (companyException != null)
                    {
                        var brandException = companyException.subExceptions.Find(x => string.Equals(x.brandCode, brandCode));
                        if (brandException != null)
                        {
                            // Diameter ranges are open at the bottom and closed at the top: (min,
                            // max]. With min 3.5 and max 4.5, a diameter of 4.5 matches and 3.5
                            // does not. The first matching entry wins.
                            foreach (var info in brandException.exceptionInfos)
                            {
                                if (info.diameterMin < diameter && diameter <= info.diameterMax)
                                {
                                    exceptionFileName = info.fileName;
                                    break;
                                }
                            }
                        }
                    }

                    // No exception applies, so the header comes from the base's own pack headers,
                    // keyed by the subtype's file name. If that key is missing, header stays null
                    // but baseTypeName is still set.
                    if (string.IsNullOrEmpty(exceptionFileName))
                    {
                        ModelPackHeader h = null;
                        baseData.modelPackHeaders?.TryGetValue(subData.fileName, out h);
                        if (h != null) header = h;
                        baseTypeName = baseData.typeName;
                    }
                    else
                    {
                        // Exception models come from a separate table shared by all bases.
                        // baseTypeName is set to "Exception" even when the file name is missing
                        // from that table.
                        ModelPackHeader h2;
                        if (_abutmentData.exceptionModelPackHeaders.TryGetValue(exceptionFileName, out h2))
                            header = h2;

                        baseTypeName = "Exception";
                    }

                    offsetHeight = subData.offset_height;
                }
            }

            return header;
        }

        /// <summary>
        /// Same resolution as GetAbutmentModelHeaderByCode, with two differences. Company and brand
        /// are matched by display name, ignoring spaces and letter case, so "Ab Cd" matches "abcd".
        /// There is also no AutoFit fallback: an unknown subtype returns null and leaves both ref
        /// values untouched.
        /// </summary>
        public ModelPackHeader GetAbutmentModelHeaderByName(int baseType, int subType, string companyName, string brandName, float diameter, ref string baseTypeName, ref float offsetHeight)
        {
            if (string.IsNullOrEmpty(companyName) || string.IsNullOrEmpty(brandName)) return null;

            ModelPackHeader header = null;
            var baseData = GetAbutmentBaseData(baseType);
            if (baseData != null && baseData.subtypes != null)
            {
                var subData = baseData.subtypes.Find(x => x.type == subType);
                if (subData != null)
                {
                    string exceptionFileName = string.Empty;

                    //° 파일명 예외 처리
                    var companyException = subData.exceptions?.Find(x => string.Equals(x.companyName.Replace(" ","").ToLower(), companyName.Replace(" ", "").ToLower()));
                    if (companyException != null)
                    {
                        var brandException = companyException.subExceptions.Find(x => string.Equals(x.brandName.Replace(" ", "").ToLower(), brandName.Replace(" ", "").ToLower()));
                        if (brandException != null)
                        {
                            foreach (var info in brandException.exceptionInfos)
                            {
                                if (info.diameterMin < diameter && diameter <= info.diameterMax)
                                {
                                    exceptionFileName = info.fileName;
                                    break;
                                }
                            }
                        }
                    }

                    if (string.IsNullOrEmpty(exceptionFileName))
                    {
                        ModelPackHeader h = null;
                        baseData.modelPackHeaders?.TryGetValue(subData.fileName, out h);
                        if (h != null) header = h;
                        baseTypeName = baseData.typeName;
                    }
                    else
                    {
                        ModelPackHeader h2;
                        if (_abutmentData.exceptionModelPackHeaders.TryGetValue(exceptionFileName, out h2))
                            header = h2;

                        baseTypeName = "Exception";
                    }

                    offsetHeight = subData.offset_height;
                }
            }

            return header;
        }

        /// <summary>
        /// Returns -1 when the pin number is not in the current project's anchor pin table.
        /// </summary>
        public int GetAnchorPinType(int pinNumber)
        {
            ProjectAnchorPinData pinData = null;
            if (!_projAnchorPinDatas.TryGetValue(pinNumber, out pinData))
                return -1;

            return pinData.currentPinType;
        }

        /// <summary>
        /// Maps a pin type to its catalog file name. An unknown type is logged and gives
        /// string.Empty.
        /// </summary>
        public string GetAnchorPinName(int anchorPinType)
        {
            AnchorPinList apInfo = _anchorPinData.anchorPinInfoLists.Find(x => x.type == anchorPinType);
            if (apInfo == null)
            {
                UnityEngine.Debug.Log("anchor pin type null : " + anchorPinType);
                return string.Empty;
            }

            return apInfo.fileName;
        }

        /// <summary>
        /// Reads two records in a row, e-mail then password. Each is an Int32 byte count followed
        /// by that many UTF-8 bytes of an encrypted string, which is then decrypted. This is the
        /// layout written by LoginInfoSave. Any exception logs and returns false. If the password
        /// record fails, the e-mail field has already been overwritten.
        /// </summary>
        private bool IsLoginInfoParsing(byte[] assetBytes)
        {
            if (assetBytes == null || assetBytes.Length == 0) return false;
            try
            {
                using (BinaryReader br = new BinaryReader(new MemoryStream(assetBytes)))
                {
                    {
                        int eMailByteCount = br.ReadInt32();
                        var eMailByte = br.ReadBytes(eMailByteCount);
                        _loginEMail = Encoding.UTF8.GetString(eMailByte);
                        _loginEMail = CryptoEX.AESDecrypt256(_loginEMail);
                    }
                    {
                        int pwByteCount = br.ReadInt32();
                        var pwByte = br.ReadBytes(pwByteCount);
                        _loginPW = Encoding.UTF8.GetString(pwByte);
                        _loginPW = CryptoEX.AESDecrypt256(_loginPW);
                    }
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.Log("login info binary load fail : " + Environment.TickCount + " / " + e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Path is the persistent path + "OPTION/loginEncInfo.opt". A missing file leaves the
        /// current login fields as they are. The parse result is not checked, so a failed parse
        /// shows up only in the log.
        /// </summary>
        public void LoginInfoLoadBytes()
        {
            StringBuilder strPath = new StringBuilder();
            strPath.Append(FilePath.GetPersistentPath());
            strPath.Append("OPTION/");
            strPath.Append("loginEncInfo.opt");

            if (!File.Exists(strPath.ToString())) return;

            try
            {
                var bytes = File.ReadAllBytes(strPath.ToString());
                IsLoginInfoParsing(bytes);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.Log("LoginInfoLoadBytes fail ! : " + e.Message);
            }

            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Rejects an empty e-mail or password. The in-memory fields are updated before the write,
        /// so they hold the new values even if the file write later fails.
        /// </summary>
        public bool LoginInfoSave(string eMail, string pw)
        {
            if (string.IsNullOrEmpty(eMail) || string.IsNullOrEmpty(pw)) return false;
            _loginEMail = eMail;
            _loginPW = pw;

            StringBuilder strPath = new StringBuilder();
            strPath.Append(FilePath.GetPersistentPath());
            strPath.Append("OPTION/");

            try
            {
                if (!Directory.Exists(strPath.ToString()))
                {
                    Directory.CreateDirectory(strPath.ToString());
                }

                strPath.Append("loginEncInfo.opt");
                // FileMode.Create replaces any earlier file. The prefix is the UTF-8 byte count of
                // the encrypted text, not its character count, which is what IsLoginInfoParsing
                // needs for ReadBytes.
                using (BinaryWriter BW = new BinaryWriter(new FileStream(strPath.ToString(), FileMode.Create)))
                {
                    var encEMail = CryptoEX.AESEncrypt256(_loginEMail);
                    var encPW = CryptoEX.AESEncrypt256(_loginPW);

                    int eMailByteCount = Encoding.UTF8.GetByteCount(encEMail);
                    BW.Write(eMailByteCount);
                    byte[] EMailByte = Encoding.UTF8.GetBytes(encEMail);
                    BW.Write(EMailByte);

                    int pwByteCount = Encoding.UTF8.GetByteCount(encPW);
                    BW.Write(pwByteCount);
                    byte[] PWByte = Encoding.UTF8.GetBytes(encPW);
                    BW.Write(PWByte);
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.Log("login info binary save fail : " + Environment.TickCount + " / " + e.Message);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Clears the in-memory credentials before checking the file, so they are cleared even when
        /// no file exists.
        /// </summary>
        public void LoginInfoDelete()
        {
            _loginEMail = string.Empty;
            _loginPW = string.Empty;

            StringBuilder strPath = new StringBuilder();
            strPath.Append(FilePath.GetPersistentPath());
            strPath.Append("OPTION/");
            strPath.Append("loginEncInfo.opt");
            if (!File.Exists(strPath.ToString())) return;

            File.Delete(strPath.ToString());
        }

        /// <summary>
        /// Joins the path pieces exactly as given. The only separator added is the slash between
        /// orderNo and name, so subPath must supply its own trailing slash and ext its own dot.
        /// </summary>
        public bool CheckFileExist(string subPath, string orderNo, string name, string ext)
        {
            StringBuilder strPath = new StringBuilder();
            strPath.Append(FilePath.GetPersistentPath());
            strPath.Append(subPath);
            strPath.Append(orderNo);
            strPath.Append("/");
            strPath.Append(name);
            strPath.Append(ext);

            return File.Exists(strPath.ToString());
        }

        /// <summary>
        /// Returns 0 if the file is missing, 1 if its size is in [minSizeMB, maxSizeMB], 2 if
        /// smaller and 3 if larger. The size is rounded down to whole MB, so 6,291,455 bytes counts
        /// as 5 MB. The -1 branch cannot be reached with integer comparisons.
        /// </summary>
        public int CheckFileSize(string subPath, string orderNo, string name, string ext, int minSizeMB, int maxSizeMB)
        {
            StringBuilder strPath = new StringBuilder();
            strPath.Append(FilePath.GetPersistentPath());
            strPath.Append(subPath);
            strPath.Append(orderNo);
            strPath.Append("/");
            strPath.Append(name);
            strPath.Append(ext);
            if (!File.Exists(strPath.ToString())) return 0;

            System.IO.FileInfo fileInfo = new System.IO.FileInfo(strPath.ToString());
            int result = (int)(fileInfo.Length / 1024 / 1024);

            if (minSizeMB <= result && result <= maxSizeMB) return 1;
            else if (result < minSizeMB) return 2;
            else if (maxSizeMB < result) return 3;
            else return -1;
        }

        /// <summary>
        /// Adds up only the files directly in the folder, because GetFiles() does not recurse. It
        /// then uses the same 0/1/2/3 result codes as CheckFileSize. Unlike CheckFileSize, no slash
        /// is added after orderNo.
        /// </summary>
        public int CheckFolderSize(string subPath, string orderNo, int minSizeMB, int maxSizeMB)
        {
            StringBuilder strPath = new StringBuilder();
            strPath.Append(FilePath.GetPersistentPath());
            strPath.Append(subPath);
            strPath.Append(orderNo);

            if (!Directory.Exists(strPath.ToString())) return 0;

            long size = 0;           
            {
                DirectoryInfo di = new DirectoryInfo(strPath.ToString());
                System.IO.FileInfo[] files = di.GetFiles();
                for (int i = 0; i < files.Length; i++)
                {
                    size += files[i].Length;
                }
            }

            int result = (int)(size / 1024 / 1024);
            if (minSizeMB <= result && result <= maxSizeMB) return 1;
            else if (result < minSizeMB) return 2;
            else if (maxSizeMB < result) return 3;
            else return -1;
        }

        /// <summary>
        /// Returns null on any read failure, such as a missing file, an access error or a bad path,
        /// and logs the reason.
        /// </summary>
        public byte[] LoadLocalFileBytes(string strPath)
        {
            byte[] Bytes = null;

            try
            {
                Bytes = File.ReadAllBytes(strPath);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.Log("Load Local File Bytes Failed !! : " + Environment.TickCount + " / " + e.Message);
                Bytes = null;
                Resources.UnloadUnusedAssets();
            }

            return Bytes;
        }             

        /// <summary>
        /// Splits a mobile pack into up to four blocks keyed ".proj", ".ctd", ".smd" and ".std";
        /// empty blocks are left out. Returns null for empty input, a decryption error, a length
        /// mismatch or any other exception. warningSA is called for pack versions at or above
        /// 10300, and parsing then continues.
        /// </summary>
        public Dictionary<string, byte[]> ReadMobilePack(byte[] bytes, Action warningSA) // PackisWaring
        {
            if (bytes == null || bytes.Length == 0) return null;

            Dictionary<string, byte[]> tempDic = new Dictionary<string, byte[]>();
            int dataLength = bytes.Length;

            byte[] projectMemory = null;
            byte[] ctMemory = null;
            byte[] stlMemory = null;
            byte[] texMemory = null;

            try
            {
                using (MemoryStream entryMs = new MemoryStream(bytes))
                using (MemoryStream destinationStream = new MemoryStream())
                {
                    BinaryReader br = null;

                    try
                    {
                        // Decryption goes into a second stream. dataLength is then replaced by the
                        // decrypted length, so the header check below uses the size of the data
                        // actually being read.
                        Crypto.CryptService.Decrypt(CryptoEX.CryptoKey, entryMs, destinationStream, false);

                        destinationStream.Position = 0;
                        dataLength = (int)destinationStream.Length;
                        br = new BinaryReader(destinationStream);
                    }
                    catch (System.IO.InvalidDataException invalidData)
                    {
                        // An invalid-header-marker error means the input is not encrypted. The
                        // reader rewinds the original stream and parses it directly. Any other
                        // InvalidDataException ends the read with null.
                        if (string.Equals(invalidData.Message, Crypto.Strings.InvalidHeaderMarker))
                        {
                            UnityEngine.Debug.Log("Not enctyped data : " + invalidData.Message);
                            entryMs.Position = 0;
                            dataLength = (int)entryMs.Length;
                            br = new BinaryReader(entryMs);
                        }
                        else
                        {
                            if (br != null) br.Close();
                            entryMs.Close();
                            destinationStream.Close();

                            UnityEngine.Debug.Log("Dectyped error : " + invalidData.Message);
                            return null;
                        }
                    }
                    int iVersionHigh = br.ReadInt32();
                    int iVersionMid = br.ReadInt32();
                    int iVersionLow = br.ReadInt32();

                    // Same version encoding as the header getters. For example, 1, 3, 0 gives
                    // exactly 10300 and triggers the warning.
                    int version = (iVersionHigh * 10000) + (iVersionMid * 100) + iVersionLow;
                    if (10300 <= version && warningSA != null)
                    {
                        warningSA.Invoke();
                    }

                    int iProjectBytesLength = br.ReadInt32();
                    int iCTBytesLength = br.ReadInt32();
                    int iSTLBytesLength = br.ReadInt32();
                    int iTexBytesLength = br.ReadInt32();

                    // The header is seven Int32 values (three version parts and four lengths),
                    // which is 28 bytes. The whole stream must be exactly 28 plus the four
                    // lengths. Lengths 100, 2000, 500 and 0 require 2628 bytes.
                    if (dataLength != (28 + iProjectBytesLength + iCTBytesLength + iSTLBytesLength + iTexBytesLength))
                    {
                        return null;
                    }

                    projectMemory = new byte[iProjectBytesLength];
                    ctMemory = new byte[iCTBytesLength];
                    stlMemory = new byte[iSTLBytesLength];
                    texMemory = new byte[iTexBytesLength];

                    projectMemory = br.ReadBytes(iProjectBytesLength);
                    ctMemory = br.ReadBytes(iCTBytesLength);
                    stlMemory = br.ReadBytes(iSTLBytesLength);
                    texMemory = br.ReadBytes(iTexBytesLength);

                    // The first Int32 of the model block selects the format. Zero marks the newer
                    // one, whose bytes are replaced by the buffer that CheckMD5ofSMDorCTD outputs.
                    // A model block shorter than four bytes throws here and ends in the outer
                    // catch.
                    bool isnewStl = false;
                    if (0 < iSTLBytesLength)
                    {
                        var headType = BitConverter.ToInt32(stlMemory, 0);
                        if (headType == 0)
                        {
                            isnewStl = true;
                        }
                    }
                    if(isnewStl)
                    {
                        CryptoEX.CheckMD5ofSMDorCTD(stlMemory, out var tempBuff);
                        stlMemory = tempBuff;
                    }

                    // Position of the model block inside the pack. With project 100 and CT 2000 it
                    // is 2128, and -2128 is passed so the helper can shift header start indices by
                    // that amount. The texture offset then adds the model length: 2128 + 500 =
                    // 2628.
                    int stlStartOffset = 28 + iProjectBytesLength + iCTBytesLength;

                    ChangeStartIndexInSMDHeaderForMPack(ref stlMemory, isnewStl, -stlStartOffset);

                    int texStartOffset = stlStartOffset + iSTLBytesLength;

                    ChangeStartIndexInTexHeaderForMPack(ref texMemory, false, -texStartOffset);

                    if (0 < iProjectBytesLength)
                        tempDic.Add(".proj", projectMemory);
                    if (0 < iCTBytesLength)
                        tempDic.Add(".ctd", ctMemory);
                    if (0 < iSTLBytesLength)
                        tempDic.Add(".smd", stlMemory);
                    if (0 < iTexBytesLength)
                        tempDic.Add(".std", texMemory);

                    if (br != null) br.Close();
                    entryMs.Close();
                    destinationStream.Close();
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.Log("mobile pack read fail : " + Environment.TickCount + " / " + e.Message);
                return null;
            }

            return tempDic;
        }
    }
    #endregion
}
