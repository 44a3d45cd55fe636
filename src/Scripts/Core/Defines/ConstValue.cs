/*
 * Defines the shared constants and plain data records used across the program: file extensions,
 * relative folder and file names, user option defaults, per-order records, CT and model pack
 * headers, and per-project cast, waxup, implant, anchor pin and nerve canal state. Most types are
 * field holders whose initialisers set the defaults a fresh instance starts with. Only a few small
 * members carry logic: OrderInfoValue.SetValue, ProjectEZWaxupData.Clear, Contour.Initialize,
 * PopupInfoValue.Clear and the ExtensionInfo constructor. Implant and anchor pin records keep
 * paired origin and current fields, so a loaded value and an edited value can sit side by side in
 * one object.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SysaTix.Core.Defines
{
    /// <summary>
    /// Single-extension constants keep their leading dot for appending to a name, while the string
    /// arrays below hold bare extensions without the dot. Folder constants end in a forward slash,
    /// so joining one to a file name needs no separator.
    /// </summary>
    static public class ConstFileValue
    {
        public const string ProjectFileExt = ".proj";
        public const string SavedProjectFileExt = ".troj";
        public const string ProjectSTLFileExt = ".smd";
        public const string ProjectCTFileExt = ".ctd";
        public const string ProjectTexFileExt = ".std";
        public const string ProjectPackFileExt = ".mpack";
        public const string ModelPackExt = ".pack";
        public const string ProjectNoteExt = ".txt";

        /// <summary>
        /// Shares ".txt" with ProjectNoteExt, so the extension alone cannot tell a note file from a
        /// system check file.
        /// </summary>
        public const string SystemCheckExt = ".txt";

        public const string MobileHeader = "m_";

        public const string OptionFileName = "option.xml";
        public const string LoginInfoFileName = "loginEncInfo.opt";
        public const string NoneVersionCheckName = "nv.xml";
        /// <summary>
        /// These folder names are relative and carry no root folder, so a caller must prefix a base
        /// location before using them on disk.
        /// </summary>
        public const string SubPathHistory = "UPDATE/";
        public const string SubPathOption = "OPTION/";
        public const string SubPathProject = "PROJECT/";
        /// <summary>
        /// Const concatenation happens at compile time; this resolves to
        /// "PROJECT/_ProjectList.lob". The two list files below live in the same folder with the
        /// same extension and differ only in name.
        /// </summary>
        public const string ProjectListFileName = SubPathProject + "_ProjectList.lob";
        public const string TempProjectListFileName = SubPathProject + "_TempProjectList.lob";
        public const string LocalProjectListFileName = SubPathProject + "_LocalProjectList.lob";
        public const string SubPathImplant = "IMPLANT/";
        public const string SubPathAbutment = "ABUTMENT/";
        public const string SubPathAnchorPin = "ANCHORPIN/";
        public const string SubPathInfoList = "INFOLIST/";
        public const string TempSharePath = "tempShare/";
        public const string BackupPath = "BACKUP/";

        public const string UpdateHistoryFileName = "history.lng";
        /// <summary>
        /// Embeds its own "LANGUAGE/" folder as a literal rather than building it from a SubPath
        /// constant, so changing the folder means editing this string.
        /// </summary>
        public const string LanguagePackFileName = "LANGUAGE/language.lng";
        /// <summary>
        /// Resolves to "INFOLIST/ImplantList.xml". The three list files below follow the same
        /// pattern under SubPathInfoList.
        /// </summary>
        public const string ImplantListFileName = SubPathInfoList + "ImplantList.xml";
        public const string AbutmentListFileName = SubPathInfoList + "AbutmentList.xml";
        public const string AbutmentExceptionListFileName = SubPathInfoList + "AbutmentExceptionList.xml";
        public const string AnchorPinListFileName = SubPathInfoList + "AnchorPinList.xml";

        /// <summary>
        /// A bare name with no folder or extension, unlike AnchorPinModelPackName, which resolves
        /// to "ANCHORPIN/AnchorPin.pack".
        /// </summary>
        public const string AbutmentExceptionModelPackName = "Exception";
        public const string AnchorPinModelPackName = SubPathAnchorPin + "AnchorPin.pack";

        /// <summary>
        /// These are static readonly rather than const because C# const cannot hold an array, and
        /// their elements stay writable at run time. Each array lists only the all-lower and
        /// all-upper spellings, so a mixed-case extension such as "Zip" matches none of them under
        /// an exact string comparison.
        /// </summary>
        public static readonly string[] BackFileExts = { "zip", "ZIP", "r2b", "R2B", "r2lb", "R2LB" };
        /// <summary>
        /// The same list as BackFileExts without the "zip" pair.
        /// </summary>
        public static readonly string[] BackFileExts4IOS = { "r2b", "R2B", "r2lb", "R2LB" };
        public static readonly string[] ProjFileExts = { "proj", "PROJ" };
        public static readonly string[] TrojFileExts = { "troj", "TROJ" };
        public static readonly string[] CTDFileExts = { "ctd", "CTD" };
        public static readonly string[] SMDFileExts = { "smd", "SMD" };
        /// <summary>
        /// Bare forms of ProjectTexFileExt ".std"; PackFileExts below matches ProjectPackFileExt
        /// ".mpack", not ModelPackExt ".pack".
        /// </summary>
        public static readonly string[] SKinFileExts = { "std", "STD" };
        public static readonly string[] PackFileExts = { "mpack", "MPACK" };
        /// <summary>
        /// Ends in an underscore, so a name can be appended directly after this prefix.
        /// </summary>
        public const string BackupFileHeaderName = "SysaTix_";
        public const string ProjectFileNameEndWord_REWORK = "_UR";      // 项目重制
        public const string ProjectFileNameEndWord_CONFIRM = "_C";      // 设计审查（PT）
        public const string ProjectFileNameEndWord_USERCONFIRM = "_UC"; // 设计审查（DD）
        public const string ProjectFileNameEndWord_SHARE = "_SHR";      // 项目共有
    }

    /// <summary>
    /// A new instance holds these defaults until its fields are assigned. Nothing in the class
    /// checks ranges, so zero speeds or a 0 by 0 resolution pass through unchanged.
    /// </summary>
    public class OptionValue
    {
        /// <summary>
        /// A property rather than a field, so each read builds a new Color struct. Each RGB channel
        /// is 0.282353, which is 72/255, with full alpha.
        /// </summary>
        public static Color DefaultBGColor { get { return new Color(0.282353f, 0.282353f, 0.282353f, 1.0f); } }

        public string language = string.Empty;
        public Color projectBGColor = DefaultBGColor;
        public float ctCamZoomSpeed = 0.0f;
        public float ctCamMoveSpeed = 0.0f;
        public float stlCamZoomSpeed = 0.0f;
        public float stlCamMoveSpeed = 0.0f;
        public float stlCamRotateSpeed = 0.0f;
        public bool useEffectSound = false;
        public bool showHistory = true;
        public DentalType dentalType = DentalType.NONE;
        public int resolution_w = 0;
        public int resolution_h = 0;
        public bool fullscreen = false;
        /// <summary>
        /// A plain flag; nothing in this class sets it when another field changes.
        /// </summary>
        public bool isChange = false;
    }

    /// <summary>
    /// The fields have no initialisers, so a new instance holds null and two zeros.
    /// </summary>
    public class LanguagePackHead
    {
        public string language;
        public int lineCount;
        public int startIndex;
    }


    /// <summary>
    /// A struct, so assignment and passing by value copy every field; the string fields copy
    /// references to the same immutable strings.
    /// </summary>
    public struct OrderInfoValue
    {
        public string Identifier, OrderNo, PTName, OrderDate, OperationDate, FileName;
        public OBRANOR.Mobile.API.Lite.Services.Order.OrderStatusType CurrentState;
        /// <summary>
        /// Project, smd and ctd files each get a date and a URL, while mpack and note files get
        /// only a URL.
        /// </summary>
        public string projDate, projUrl;
        public string smdDate, smdUrl;
        public string ctdDate, ctdUrl;
        public string mpackUrl;
        public string noteUrl;

        /// <summary>
        /// Copies all fifteen fields from value one by one, which has the same effect as assigning
        /// the whole struct. A field added to the struct must also be added here, or SetValue will
        /// leave it unchanged. Because this is a struct, calling SetValue on a copy, such as one
        /// read out of a dictionary, changes only that copy.
        /// </summary>
        public void SetValue(OrderInfoValue value)
        {
            Identifier = value.Identifier;
            OrderNo = value.OrderNo;
            PTName = value.PTName;
            OrderDate = value.OrderDate;
            OperationDate = value.OperationDate;
            CurrentState = value.CurrentState;
            FileName = value.FileName;

            projDate = value.projDate;
            projUrl = value.projUrl;
            smdDate = value.smdDate;
            smdUrl = value.smdUrl;
            ctdDate = value.ctdDate;
            ctdUrl = value.ctdUrl;
            mpackUrl = value.mpackUrl;
            noteUrl = value.noteUrl;
        }
    }

    /// <summary>
    /// Serializable, so Unity can store an instance as a field of a component and show it in the
    /// inspector. languageIndex starts at -1 and both shader references start as null.
    /// </summary>
    [System.Serializable]
    public class CTShaderInfo
    {
        public int languageIndex = -1;
        public Shader ctShaderNormal;
        public Shader ctLocalFilter;
    }

    public class CTPixelIndexData
    {
        public uint index;
        public CTPixelValue[] pixelDatas;
    }

    /// <summary>
    /// Width and height scales default to 0 while CTDepthScale defaults to 1.0, so a header that
    /// never sets the depth scale still carries a factor of one. The version parts here are uint,
    /// while ProjectHead uses int.
    /// </summary>
    public class CTDataHead
    {
        public uint verHigh;
        public uint verMid;
        public uint verLow;
        public int CTWidth;
        public int CTHeight;
        public int CTDepth;
        public float CTWidthScale;
        public float CTHeightScale;
        public float CTDepthScale = 1.0f;
        public float pixelSpacing;
        public float thickness;
    }

    public class ProjectHead
    {
        public int verHigh = 0;
        public int verMid = 0;
        public int verLow = 0;
        public string OrderNo = string.Empty;
        public string SeriesUID = string.Empty;
    }

    /// <summary>
    /// Holds live Unity object references alongside plain transform data; ProjectEZWaxupData.Clear
    /// destroys the model and material of the antagonist instance it owns.
    /// </summary>
    public class ProjectCastData
    {
        public bool isMatching = false;
        public GameObject castModel = null;
        public Material castMaterial = null;
        public string stlName = string.Empty;
        public Vector3 offsetPos = Vector3.zero;
        public Vector3 position = Vector3.zero;
        public Vector3 vBoundMin = Vector3.zero;
        public Vector3 vBoundMax = Vector3.zero;
        public Quaternion rotation = Quaternion.identity;
    }

    public class ProjectWaxupData
    {
        public GameObject waxupModel = null;
        public Material waxupMaterial = null;

        public Vector3 position = Vector3.zero;
        public Quaternion rotation = Quaternion.identity;
    }

    /// <summary>
    /// Each property comes as an origin and current pair. isChanged is a separate flag, and nothing
    /// in this class compares the pairs to set it.
    /// </summary>
    public class ProjectImplantData
    {
        public int teethNumber = 0;

        public int originAbutmentBaseType = 0;
        public int currentAbutmentBaseType = 0;

        public int originAbutmentSubType = 0;
        public int currentAbutmentSubType = 0;

        public float originAbutmentOffsetHeight = 0.0f;
        public float currentAbutmentOffsetHeight = 0.0f;

        public float originRotateYaw = 0.0f;
        public float currentRotateYaw = 0.0f;

        public float originYawKeyInput = 0.0f;
        public float currentYawKeyInput = 0.0f;

        public float originDiameter = 0.0f;
        public float currentDiameter = 0.0f;

        public float originLength = 0.0f;
        public float currentLength = 0.0f;

        public float originCuff = 0.0f;
        public float currentCuff = 0.0f;

        public string originCompanyName = string.Empty;
        public string currentCompanyName = string.Empty;

        public string originBrandName = string.Empty;
        public string currentBrandName = string.Empty;

        public string originImplantName = string.Empty;
        public string currentImplantName = string.Empty;

        public string originCompanyCode = string.Empty;
        public string currentCompanyCode = string.Empty;

        public string originBrandCode = string.Empty;
        public string currentBrandCode = string.Empty;

        public string originImplantCode = string.Empty;
        public string currentImplantCode = string.Empty;

        public GameObject stlModel = null;
        public Material fixtureMaterial = null;
        public Material fixColorMaterial = null;
        public Material abutmentMaterial = null;

        public Vector3 originPosition = Vector3.zero;
        public Vector3 currentPosition = Vector3.zero;

        public Quaternion originRotation = Quaternion.identity;
        public Quaternion currentRotation = Quaternion.identity;

        public bool isGeneratedByProject = false;
        public bool isChanged = false;
        public bool isDensityOn = false;
    }

    /// <summary>
    /// Follows the same origin and current pattern as ProjectImplantData, for pin type, position
    /// and rotation.
    /// </summary>
    public class ProjectAnchorPinData
    {
        public int pinNumber = 0;
        public int originPinType = 0;
        public int currentPinType = 0;

        public GameObject stlModel = null;
        public Material anchorPinMaterial = null;

        public Vector3 originPosition = Vector3.zero;
        public Vector3 currentPosition = Vector3.zero;

        public Quaternion originRotation = Quaternion.identity;
        public Quaternion currentRotation = Quaternion.identity;

        public bool isGeneratedByProject = false;
        public bool isChanged = false;
    }



    /// <summary>
    /// Each instance creates its own empty list, so two records never share nerveCanals.
    /// </summary>
    public class ProjectNerveCanalData
    {
        public GameObject model = null;
        public List<NerveCanalValue> nerveCanals = new List<NerveCanalValue>();
    }
    public class ProjectEZWaxupData
    {
        public Dictionary<int, ProjectEZWaxupParentInfo> parent = new Dictionary<int, ProjectEZWaxupParentInfo>();
        public Dictionary<int, ProjectEZWaxupChildInfo> child = new Dictionary<int, ProjectEZWaxupChildInfo>();
        public ProjectCastData antagonist = new ProjectCastData();
        /// <summary>
        /// Both dictionaries are emptied, and only the antagonist's model and material are
        /// destroyed. Destroyed entries are simply dropped from the dictionaries. Object.Destroy
        /// only queues removal until the end of the current frame, and Clear must run on Unity's
        /// main thread. The antagonist references themselves are left in place, not replaced.
        /// </summary>
        public void Clear()
        {
            parent.Clear();
            child.Clear();

            // The null check goes through Unity's overloaded comparison, so an object that has
            // already been destroyed also compares equal to null and is skipped here.
            if (null != antagonist.castModel)
            {
                Object.Destroy(antagonist.castModel);
            }

            if (null != antagonist.castMaterial)
            {
                Object.Destroy(antagonist.castMaterial);
            }
        }
    }

    /// <summary>
    /// index starts at -1 and the text and flags start empty or false. teethNumber has no
    /// initialiser, so it starts at 0.
    /// </summary>
    public class ProjectEZWaxupParentInfo
    {
        public int index = -1;
        public string name = string.Empty;
        public string strInnerXml = string.Empty;
        public int teethNumber;
        public bool group = false;
        public bool chunk = false;
        public bool auto = false;
        public bool origin_auto = false;

    }
    /// <summary>
    /// index and parent both start at -1; parent is a plain int, not a reference to a
    /// ProjectEZWaxupParentInfo object.
    /// </summary>
    public class ProjectEZWaxupChildInfo
    {
        public int index = -1;
        public int parent = -1;
        public string strInnerXml = string.Empty;
        public int teethNumber;
        public bool auto = false;
        public bool origin_auto = false;
    }

    // STL [ Data View ]
    public class STLFaceData
    {
        /// <summary>
        /// Each face stores its three corners separately, each with its own index, UV and colour,
        /// so a corner shared between faces appears once in each face.
        /// </summary>
        public Vector3 vertex1, vertex2, vertex3;
        public int index1, index2, index3;

        public Vector2 uv1, uv2, uv3;
        public Color32 color1, color2, color3;
    }

    /// <summary>
    /// faceCount is a separate uint, and nothing here keeps it equal to faces.Count or
    /// normals.Count.
    /// </summary>
    public class STLData
    {
        public uint faceCount = 0;
        public Vector3 offset = Vector3.zero;
        public Vector3 vBoundMax = Vector3.zero;
        public Vector3 vBoundMin = Vector3.zero;
        public List<Vector3> normals = new List<Vector3>();
        public List<STLFaceData> faces = new List<STLFaceData>();
    }
    // ~STL

    public struct Contour
    {
        /// <summary>
        /// As a struct, a default Contour has vNodeList set to null; Initialize must run before
        /// nodes are added. iNodeCount is kept apart from vNodeList.Count and is not updated by the
        /// list.
        /// </summary>
        public bool bInEx;
        public int iNodeCount;
        public List<Vector3> vNodeList;

        /// <summary>
        /// Resets both scalar fields and gives the struct a fresh empty list. Calling it on a copy
        /// resets only that copy.
        /// </summary>
        public void Initialize()
        {
            bInEx = false;
            iNodeCount = 0;
            vNodeList = new List<Vector3>();
        }
    }

    public class ImplantData
    {
        public int highVersion = 0;
        public int lowVersion = 0;

        public List<ImplantCompanyData> implantInfoLists = new List<ImplantCompanyData>();
    }
    /// <summary>
    /// Unlike AbutmentBaseData below, both collections here are created with the instance, so they
    /// are never null on a fresh object.
    /// </summary>
    public class AbutmentData
    {
        public int highVersion = 0;
        public int lowVersion = 0;

        public List<AbutmentBaseData> abutmentBaseList = new List<AbutmentBaseData>();
        public Dictionary<string, ModelPackHeader> exceptionModelPackHeaders = new Dictionary<string, ModelPackHeader>();
    }

    public class AnchorPinData
    {
        public int highVersion = 0;
        public int lowVersion = 0;

        public List<AnchorPinList> anchorPinInfoLists = new List<AnchorPinList>();
        public Dictionary<string, ModelPackHeader> anchorPinModelPackHeaders = new Dictionary<string, ModelPackHeader>();
    }

    public class ImplantDetail
    {
        public int index = 0;
        public string name = string.Empty;
        public string title = string.Empty;
        public string code = string.Empty;
        public float diameter = 0.0f;
        public float length = 0.0f;
        public float cuff = 0.0f;
    }

    /// <summary>
    /// The fields carry no initialisers apart from the two strings, so the numbers start at 0 and
    /// type starts at the enum's zero value.
    /// </summary>
    public class ModelPackHeader
    {
        public uint verHigh;
        public uint verLow;
        public SMDModelType type;
        public int faceCount;
        public int startIndex;
        public string texture = string.Empty;
        public string title = string.Empty;
    }

    public class TexturePackHeader
    {
        public int width;
        public int height;
        public int startIndex;
    }

    /// <summary>
    /// Both collections start empty rather than null, as do the string fields.
    /// </summary>
    public class ImplantBrandData
    {
        public int index = 0;
        public int highRevision = 0;
        public int lowRevision = 0;
        public string name = string.Empty;
        public string code = string.Empty;
        public List<ImplantDetail> details = new List<ImplantDetail>();
        public Dictionary<string, ModelPackHeader> modelPackHeaders = new Dictionary<string, ModelPackHeader>();
    }

    public class ImplantCompanyData
    {
        public int index = 0;
        public string name = string.Empty;
        public string code = string.Empty;
        public List<ImplantBrandData> brandDatas = new List<ImplantBrandData>();
    }
    /// <summary>
    /// The exception list has no initialiser and stays null until assigned; the same holds for
    /// AbutmentBrandException.exceptionInfos below.
    /// </summary>
    public class AbutmentCompanyException
    {
        public string companyCode;
        public string companyName;
        public List<AbutmentBrandException> subExceptions;
    }
    public class AbutmentBrandException
    {
        public string brandCode;
        public string brandName;
        public List<AbutmentExceptionInfo> exceptionInfos;
    }
    public class AbutmentContainInfo
    {
        public string manufacturer;
        public string[] systems;
    }
    /// <summary>
    /// None of the three collections is initialised, so subtypes, modelPackHeaders and showContains
    /// are all null on a new instance and must be assigned before use.
    /// </summary>
    public class AbutmentBaseData
    {
        public int index;
        public int type;
        public string classification;
        public string typeName;

        public List<AbutmentSubTypeData> subtypes;
        public Dictionary<string, ModelPackHeader> modelPackHeaders;
        public List<AbutmentContainInfo> showContains;
    }

    public class AbutmentSubTypeData
    {
        public int index = 0;
        public int type = 0;
        public string typeName = null;
        public string fileName = null;
        public float offset_height = 0.0f;
        /// <summary>
        /// Starts as null, not as an empty list, so code reading it must handle null.
        /// </summary>
        public List<AbutmentCompanyException> exceptions = null;
    }

    public class AnchorPinList
    {
        public int type = 0;
        public string fileName = string.Empty;
        public string system = string.Empty;
        public float diameter = 0.0f;
        public float length = 0.0f;
    }

    public class UIButtonInfo
    {
        public UnityEngine.UI.Button button = null;
        public UnityEngine.UI.Image image = null;
        public bool isChanged = false;
        public UnityEngine.GameObject changedMark = null;
    }

    /// <summary>
    /// objects is an untyped array, so the caller has to know what each element holds for a given
    /// window and button type.
    /// </summary>
    public class PopupInfoValue
    {
        public PopupWindowType window;
        public PopupButtonType type;

        public object[] objects;

        /// <summary>
        /// Returns the record to its idle state: window CLOSE, button type NONE, and no attached
        /// objects.
        /// </summary>
        public void Clear()
        {
            window = PopupWindowType.CLOSE;
            type = PopupButtonType.NONE;
            objects = null;
        }
    }

    public class UploadInfoValue
    {
        public string url = string.Empty;
        public string fileName = string.Empty;
        public string uploadName = string.Empty;
        public byte[] bytes = null;
    }

    public class ZipFileInfo
    {
        public byte[] bytes = null;
        public string name = string.Empty;
        public string ext = string.Empty;
    }

    public struct ExtensionInfo
    {
        /// <summary>
        /// Stores the array references as given, without copying, so later changes to the caller's
        /// arrays show through. new ExtensionInfo() without arguments leaves all three fields null.
        /// </summary>
        public ExtensionInfo(string title, string[] utis, string[] extend)
        {
            this.title = title;
            this.utis = utis;
            this.extend = extend;
        }


        public string title;
        public string[] utis;
        public string[] extend;
    }
}
