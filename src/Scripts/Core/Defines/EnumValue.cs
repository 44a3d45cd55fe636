/*
 * Shared enums for the project screen, popups, file and network results, error codes and section
 * lines. Several enums give one value many names: in FileLoadState, SUCCESS, LOAD_SUCCESS, LOAD_OK
 * and BUFFER_SUCCESS are all 1, and in NetworkFileState, NONE, OK and SUCCESS are all 0. A switch
 * can therefore hold only one case from each such group, and ToString of a shared value may return
 * any of its names.
 */
namespace SysaTix.Core.Defines
{
    public enum DentalType
    {
        NONE = 0,
        International,
        Universal,
    }

    public enum SMDModelType
    {
        Default = 0,
        STL,
        PLY,
        OBJ,
    }

    public enum PopupWindowType
    {
        CLOSE = 0,
        POPUP,
        DOWNLOAD,
        UPLOAD,
        HISTORY,
        LOGIN,
    }

    public enum PopupButtonType
    {
        NONE = 0,
        CHECK,
        CONFIRM_CANCEL,
        EXIT,
        TIMER,
    }

    public enum AxisDirection
    {
        DIR_X_AXIS = 0,
        DIR_Y_AXIS,
        DIR_Z_AXIS,
    }

    public enum ColliderType
    {
        NONE = 0,
        SPHERE,
        BOX,
        MESH,
    }

    public enum FileLoadState
    {
        NONE = 0,
        SUCCESS,
        /// <summary>
        /// An alias, not a new value: an implicit value is the one before it plus 1, so FAIL is 2,
        /// LOAD_FAIL 3, PARSING_FAIL 4 and HASHING_FAIL 5.
        /// </summary>
        LOAD_SUCCESS = SUCCESS,
        LOAD_OK = SUCCESS,
        BUFFER_SUCCESS = SUCCESS,
        FAIL,
        LOAD_FAIL,
        PARSING_FAIL,
        HASHING_FAIL,
    }

    public enum NetworkFileState
    {
        NONE = 0,
        /// <summary>
        /// Here success is 0, the default, so an unset result reads as success; FAIL is 1 and
        /// CANCEL 5.
        /// </summary>
        OK = NONE,
        SUCCESS = NONE,
        FAIL,
        FAIL_NO_NETWORK,
        FAIL_FILESAVE,
        FAIL_FILESIZE,
        CANCEL,
    }

    public enum PopupEvent
    {
        CHECK = 0,
        /// <summary>
        /// CHECK, CONFIRM, Ok and Confirm are all 0; CANCEL is 1, EXIT_WITHOUT_SAVE 2 and
        /// SAVE_AND_EXIT 3.
        /// </summary>
        CONFIRM = CHECK,
        Ok = CHECK,
        Confirm = CHECK,
        CANCEL,
        EXIT_WITHOUT_SAVE,
        SAVE_AND_EXIT,
    }

    public enum ProjectListType
    {
        None = 0,
        Project,
        SavedProj,
        LocalProj,
    }

    public enum VersionCheckStatus
    {
        /// <summary>
        /// PASS is 0, so an unset status reads as PASS.
        /// </summary>
        PASS = 0,
        TEST,
        OFF_LINE,
        DOWNLOAD_FAIL,
    }

    public enum AbutmentSubType
    {
        AutoFit = 0,
    }

    public enum LanguageID
    {
        DOWNLOAD_017 = 80022,
    }

    /// <summary>
    /// Error number shown in warning popups: 1xxx orders and files, 2xxx project and resources, 3xxx network and service.
    /// </summary>
    public enum ErrorCode
    {
        /// <summary>
        /// Values count up from 1001 in declaration order: Not_Found_AttachedFiles is 1006 and the
        /// last member is 1021. Inserting a member mid-group shifts the number of every member
        /// after it.
        /// </summary>
        Not_Exist_Order_Number_on_Online_Order_List = 1001,
        Not_Exist_Saved_Project_File_For_Order_Number,
        Not_Exist_Local_Project_File_For_Order_Number,
        Not_Exist_Project_File_For_Order_Number,
        Not_Exist_File_Path_For_Project_Files,
        Not_Found_AttachedFiles,
        Mismatch_Oder_Status,
        Invalid_Coupon_Code,
        Already_Registered_Coupon_Code,
        File_Download_Fail,
        File_Save_Fail,
        File_Size_Error,
        File_Upload_Fail,
        File_Upload_Submit_Type_Error,
        File_Upload_Order_Error,
        Local_Project_File_Load_Fail,
        Upload_Address_Not_Receive,
        Not_Exist_Implant_Info_To_Upload,
        Upload_List_Creation_Fail,
        Not_Exist_Order_For_Order_Number_From_Request_Menu,
        Not_Exist_Order_For_Order_Number_From_Confirm_Menu,

        /// <summary>
        /// The explicit value restarts the count, so this group runs from 2001 to 2021
        /// (Antagonist_3D_Model_Loading_Fail) whatever the first group's length.
        /// </summary>
        Project_Files_Loading_Fail = 2001,
        Language_List_Loading_Fail,
        Not_Exist_Implant_Information,
        Not_Exist_AnchorPin_Information,
        Implant_List_Loading_Fail,
        Abutment_List_Loading_Fail,
        Anchor_pin_List_Loading_Fail,
        Implant_Model_Pack_Loading_Fail,
        Abutment_Model_Pack_Loading_Fail,
        Anchor_pin_Model_Pack_Loading_Fail,
        Implant_Texture_Pack_Loading_Fail,
        Abutment_Texture_Pack_Loading_Fail,
        Abutment_Exception_List_Loading_Fail,
        Implant_Sectional_Image_Loading_Fail,
        Abutment_Sectional_Image_Loading_Fail,
        Implant_3D_Model_Loading_Fail,
        Abutment_3D_Model_Loading_Fail,
        AnchorPin_3D_Model_Loading_Fail,
        Cast_3D_Model_Loading_Fail,
        Waxup_3D_Model_Loading_Fail,
        Antagonist_3D_Model_Loading_Fail,

        /// <summary>
        /// This group runs from 3001 (Disable_Network) to 3021 (SystemException_Version).
        /// </summary>
        Disable_Network = 3001,
        Timeout,
        InternalServerError,
        ServiceEnvironmentFault,
        ServiceUnavailable,
        SystemError,
        Logout_Fail,
        Login_Fail,
        SystemException_Login,
        SystemException_Logout,
        SystemException_CheckDeviceRegistered,
        SystemException_UserInfo,
        SystemException_OrderCount,
        SystemException_OrderInfo,
        SystemException_AllOrderInfo,
        SystemException_AttachedFiles,
        SystemException_RegisterDevice,
        SystemException_OrderProcess,
        SystemException_RegisterAttachmentCandidates,
        SystemException_NotifyAttachmentsUploadComplete,
        SystemException_Version,
    }

    public enum JawType
    {
        NONE = 0,
        MAXILLA,
        MANDIBLE,
    }

    /// <summary>
    /// The 2D views; the ordinals line up with CameraState
    /// </summary>
    public enum ViewKind
    {
        /// <summary>
        /// TOP is 1 as TOP_BIG is, so casting between the two enums maps each view to its enlarged
        /// state and NONE to NORMAL. Adding a member to one enum without the other breaks that.
        /// </summary>
        NONE = 0,
        TOP,
        SIDE,
        FRONT,
        MODEL,
    }

    public enum CameraState
    {
        NORMAL = 0,
        TOP_BIG,
        SIDE_BIG,
        FRONT_BIG,
        MODEL_BIG,
    }

    public enum SelectedObjectType
    {
        NONE = 0,
        IMPLANT,
        ANCHOR_PIN,
    }

    /// <summary>
    /// The main menu panel of the project screen
    /// </summary>
    public enum UIHighLevelState
    {
        NONE = 0,
        IMPLANT,
        ANCHOR_PIN,
        CBCT_CONTROL,
        STL_CONTROL,
        MEASURE_TOOL,
        REQUEST,
        CONFIRM,
    }

    /// <summary>
    /// The sub-panel of the project screen
    /// </summary>
    public enum UILowLevelState
    {
        NONE = 0,
        IMPLANT_MENU,
        ANCHOR_PIN_MENU,
        REQUEST_MENU,
        CONFIRM_MENU,
        SERVICE_MENU,
    }

    /// <summary>
    /// The model a section line is cut from; the names are part of the line object names
    /// </summary>
    public enum LinePosType
    {
        /// <summary>
        /// There is no NONE member: CAST is 0, so a default or unset value reads as CAST.
        /// </summary>
        CAST = 0,
        ANTAGONIST,
        WAXUP,
        IMPLANT,
        ABUTMENT,
        ANCHORPIN,
        NERVECANAL,
    }
}
