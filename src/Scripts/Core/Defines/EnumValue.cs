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
}
