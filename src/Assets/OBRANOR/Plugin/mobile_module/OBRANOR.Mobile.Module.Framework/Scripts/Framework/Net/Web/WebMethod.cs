namespace OBRANOR.Mobile.Framework.Net.Web
{
    /// <summary>
    /// HTTP 메서드
    /// </summary>
    public enum WebMethod
    {
        Get,
        Post,
        Put,
        Delete,
        Head
    }
}
