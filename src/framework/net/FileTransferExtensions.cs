using System;
using System.Collections.Generic;
using System.Threading;

namespace OBRANOR.Mobile.Framework.Net
{
    /// <summary>IFileTransfer Extensions</summary>
    public static class FileTransferExtensions
    {
        /// <summary>File transfer.</summary>
        /// <param name="fileTransfer">Ifile transfer interface.</param>
        /// <param name="fileTransferEntity">File transfer entity.</param>
        /// <param name="progress">Transfer event handler.</param>
        public static IObservable<ByteTransferResult> ByteTransfer(
            this IFileTransfer fileTransfer,
            FileTransferEntity fileTransferEntity,
            IProgress<FileTransferProgress> progress = null)
        {
            // These overloads pass CancellationToken.None, so the transfer cannot be cancelled.
            // Progress is optional and is passed on as given, even when null.
            return fileTransfer.ByteTransfer(fileTransferEntity, CancellationToken.None, progress);
        }

        /// <summary>File transfer.</summary>
        /// <param name="fileTransfer">Ifile transfer interface.</param>
        /// <param name="fileTransferEntity">File transfer entity.</param>
        /// <param name="progress">Transfer event handler.</param>
        public static IObservable<FileTransferResult> Transfer(
            this IFileTransfer fileTransfer,
            FileTransferEntity fileTransferEntity,
            IProgress<FileTransferProgress> progress = null)
        {
            // Single-file transfer without cancellation. Progress may be null.
            return fileTransfer.Transfer(fileTransferEntity, CancellationToken.None, progress);
        }

        /// <summary>File transfer.</summary>
        /// <param name="fileTransfer">Ifile transfer interface.</param>
        /// <param name="fileTransferEntities">File transfer entities.</param>
        /// <param name="progress">Transfer event handler.</param>
        public static IObservable<FileTransferResult> Transfer(
            this IFileTransfer fileTransfer,
            IEnumerable<FileTransferEntity> fileTransferEntities,
            IProgress<FileTransferProgress> progress = null)
        {
            // Multi-file transfer without cancellation. Entities are passed through unchanged.
            return fileTransfer.Transfer(fileTransferEntities, CancellationToken.None, progress);
        }
    }
}
