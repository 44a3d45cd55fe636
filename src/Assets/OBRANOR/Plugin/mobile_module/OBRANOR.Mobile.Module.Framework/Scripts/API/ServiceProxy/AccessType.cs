namespace OBRANOR.Mobile.API.ServiceProxy
{
    /// <summary>
    /// 프로젝트 접근유형 (이름이 URL에 들어감)
    /// </summary>
    public enum AccessType
    {
        Lite,
        ODLite,
        FGLite
    }
}
