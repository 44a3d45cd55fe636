using System;

namespace OBRANOR.Mobile.Framework.Net
{
    /// <summary>Enapsulate the file transfer request information such aa file uri, file name.</summary>
    public class FileTransferEntity
    {
        /// <summary>
        /// Every string starts empty instead of null.
        /// </summary>
        private string _fileUri = String.Empty;
        private string _fileName = String.Empty;
        private string _localPath = String.Empty;
        /// <summary>
        /// Until it is set, the mode is the enum's zero value.
        /// </summary>
        private FileTransferMode _transferMode;

        /// <summary>Gets or sets the file transfer mode (e.g., as byte stream) in this request.</summary>
        public FileTransferMode TransferMode
        {
            get { return _transferMode; }
            set { _transferMode = value; }
        }

        /// <summary>Get or set the full uri of a request file.</summary>
        public string FileUri
        {
            get { return _fileUri; }
            set { _fileUri = value; }
        }

        /// <summary>Gets or sets the name of a request file.</summary>
        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        /// <summary>Gets or sets the path of a request file storaged in the client device.</summary>
        public string LocalPath
        {
            get { return _localPath; }
            set { _localPath = value; }
        }
    }
}
