namespace OBRANOR.Mobile.Framework.Net
{
    /// <summary>Represents the progress of a asyn file tranfser request</summary>
    public class FileTransferProgress
    {
        private int _progress;

        private FileTransferEntity _entity;

        /// <summary>Gets or sets the percentage of completion in transfer.</summary>
        public int Progress
        {
            // The setter does no range check and stores the value as given.
            get { return _progress; }
            set { _progress = value; }
        }

        /// <summary>Gets or sets a file transfer entity.</summary>
        public FileTransferEntity Entity
        {
            get { return _entity; }
            set { _entity = value; }
        }
    }
}
