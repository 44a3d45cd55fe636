using SysaTix.Content.Popup;
using SysaTix.Core.Defines;
using System;
using System.Collections.Generic;
#if !(UNITY_EDITOR)
#endif
using System.IO.Compression;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

namespace SysaTix.Core.Files
{
    public partial class FileManager : MonoBehaviour
    {
        private readonly int CTDataHeaderSize = 40;
        private readonly int PixelHeaderSize = 8;
        private System.Globalization.CultureInfo numberCulture = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");
        private Dictionary<string, LanguagePackHead> _languageHeads = new Dictionary<string, LanguagePackHead>();
        private Dictionary<int, string> _languageDatas = new Dictionary<int, string>();
        private OptionValue _optionValue = new OptionValue();
        private string _loginEMail = string.Empty;
        private string _loginPW = string.Empty;
        private Dictionary<string, OrderInfoValue> _projectList = new Dictionary<string, OrderInfoValue>();
        private Dictionary<string, OrderInfoValue> _savedProjectList = new Dictionary<string, OrderInfoValue>();
        private Dictionary<string, OrderInfoValue> _localProjectList = new Dictionary<string, OrderInfoValue>();
        private CTDataHead _ctDataHeadInfo = new CTDataHead();
        private ProjectHead _projHeadInfo = new ProjectHead();
        private ProjectCastData _projCastDataInfo = new ProjectCastData();
        private ProjectEZWaxupData _projectEZWaxupDataInfo = new ProjectEZWaxupData();
        private StringBuilder _projOtherStrings = new StringBuilder();
        private Dictionary<string, ProjectWaxupData> _projWaxupDatas = new Dictionary<string, ProjectWaxupData>();
        private Dictionary<int, ProjectImplantData> _projImplantDatas = new Dictionary<int, ProjectImplantData>();
        private Dictionary<int, ProjectImplantData> _deleteImplantDatas = new Dictionary<int, ProjectImplantData>();
        private Dictionary<int, ProjectAnchorPinData> _projAnchorPinDatas = new Dictionary<int, ProjectAnchorPinData>();
        private Dictionary<int, ProjectAnchorPinData> _deleteAnchorPinDatas = new Dictionary<int, ProjectAnchorPinData>();
        private ProjectNerveCanalData _projLeftNerveCanalDatas = new ProjectNerveCanalData();
        private ProjectNerveCanalData _projRightNerveCanalDatas = new ProjectNerveCanalData();
        private Dictionary<string, ModelPackHeader> _projSTLPackHeaders = new Dictionary<string, ModelPackHeader>();
        private Dictionary<string, TexturePackHeader> _projTexPackHeaders = new Dictionary<string, TexturePackHeader>();
        private string _projNote = string.Empty;
        private ImplantData _implantData = new ImplantData();
        private AbutmentData _abutmentData = new AbutmentData();
        private AnchorPinData _anchorPinData = new AnchorPinData();
        private Dictionary<string, LanguagePackHead> _updateHistoryHeads = new Dictionary<string, LanguagePackHead>();
        private Dictionary<string, string> _updateHistoryDatas = new Dictionary<string, string>();

        private static FileManager instance = null;
        private static object thisLock = new object();

        private class FileEntry
        {
            public string RelativePath;
            public string FullPath;
            public long FileSize;
            public System.DateTime CreationTime;
            public System.DateTime LastWriteTime;
        }

        async void Download(bool isSuccess)
        {
            await Task.Delay(300);
            UIPopupManager.Instance.DownloadClose();
            await Task.Delay(100);
            if (isSuccess)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(GetLanguageData(80023));
                sb.AppendLine();
                sb.AppendLine(GetLanguageData(91091));
                UIPopupManager.Instance.PopupOpen(PopupButtonType.CHECK, sb.ToString(), null);
            }
            else
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(GetLanguageData(80023));
                sb.AppendLine();
                sb.AppendLine(GetLanguageData(91092));
                UIPopupManager.Instance.PopupOpen(PopupButtonType.CHECK, sb.ToString(), null);
            }
        }
    }
}
