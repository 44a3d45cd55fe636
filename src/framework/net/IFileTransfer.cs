/*
 * Declares file transfers that each return an observable result: ByteTransfer takes one entity and
 * yields a ByteTransferResult, while Transfer takes one or many entities and yields a
 * FileTransferResult. Every call takes a CancellationToken and an optional progress reporter that
 * defaults to null.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace OBRANOR.Mobile.Framework.Net
{
    /// <summary>File transfer (download/upload) interface.</summary>
    public interface IFileTransfer
    {
        IObservable<ByteTransferResult> ByteTransfer(FileTransferEntity fileTransferEntity, CancellationToken cancellationToken, IProgress<FileTransferProgress> progress = null);

        IObservable<FileTransferResult> Transfer(FileTransferEntity fileTransferEntity, CancellationToken cancellationToken, IProgress<FileTransferProgress> progress = null);

        IObservable<FileTransferResult> Transfer(IEnumerable<FileTransferEntity> fileTransferEntities, CancellationToken cancellationToken, IProgress<FileTransferProgress> progress = null);
    }
}
