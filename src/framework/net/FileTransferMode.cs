namespace OBRANOR.Mobile.Framework.Net
{
    /// <summary>File transfer mode of a request.</summary>
    public enum FileTransferMode
    {
        Download,
        Upload
    }

    /// <summary>Result status of a file transfer.</summary>
    public enum FileTransferStatus
    {
        Fail,
        Success
    }
}
