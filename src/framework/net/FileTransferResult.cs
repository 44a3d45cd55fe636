namespace OBRANOR.Mobile.Framework.Net
{
    /// <summary>Represents a common abstract file transfer result</summary>
    public class FileTransferResult
    {
        /// <summary>
        /// Status starts as Fail, so a result that is never updated reads as failed.
        /// </summary>
        private FileTransferStatus _status = FileTransferStatus.Fail;

        private string _message = string.Empty;

        private FileTransferEntity _entity;

        /// <summary>Gets or sets a result satus after transfer.</summary>
        public FileTransferStatus Status
        {
            get { return _status; }
            set { _status = value; }
        }

        /// <summary>Gets or sets a result message after transfer.</summary>
        public string Message
        {
            get { return _message; }
            set { _message = value; }
        }

        /// <summary>Gets or sets the file transfer entity.</summary>
        public FileTransferEntity Entity
        {
            get { return _entity; }
            set { _entity = value; }
        }
    }

    /// <summary>Represents a byte file transfer result</summary>
    public class ByteTransferResult : FileTransferResult
    {
        /// <summary>
        /// Null until set. It is not defaulted to an empty array.
        /// </summary>
        private byte[] _data;

        /// <summary>Gets or sets the byte[] data.</summary>
        public byte[] Data
        {
            get { return _data; }
            set { _data = value; }
        }
    }
}
