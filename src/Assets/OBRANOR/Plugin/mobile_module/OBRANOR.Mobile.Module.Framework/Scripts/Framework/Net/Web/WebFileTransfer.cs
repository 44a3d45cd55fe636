/*
 * Downloads and uploads files over HTTP with UnityWebRequest and exposes each operation as a UniRx
 * observable built from a coroutine. ByteTransfer downloads one file into memory. The multi-entity
 * Transfer moves files one after another to or from disk and reports combined progress.
 * GetFileSize asks the server for a file's length with a HEAD request. The transfer coroutines
 * poll their request once per frame while reporting progress, then push a single result and
 * complete. Transfer failures arrive as a Fail result rather than an error, while GetFileSize
 * signals failure through OnError.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.Networking;
using UniRx;

namespace OBRANOR.Mobile.Framework.Net.Web
{
    /// <summary>
    /// PATCH 모듈 웹 파일 전송의 기능 정의
    /// </summary>
    public class WebFileTransfer : IFileTransfer
    {     
        /// <summary>
        /// 지정한 Entity의 파일을 서버에서 다운로드 합니다.
        /// </summary>
        /// <param name="fileTransferEntity">파일 전송 모드 (추후 로컬간 파일 복사 및 이동을 허용시 사용 검토)</param>
        /// <param name="progress">파일 전송 진행률</param>
        /// <param name="cancellationToken">파일 전송 취소</param>
        public IObservable<ByteTransferResult> ByteTransfer(FileTransferEntity fileTransferEntity, CancellationToken cancellationToken, IProgress<FileTransferProgress> progress = null)
        {
            // FromCoroutine runs _ByteTransfer as a Unity coroutine once the observable is
            // subscribed and hands it the observer to push the result into.
            return Observable.FromCoroutine<ByteTransferResult>((observer) => _ByteTransfer(observer, fileTransferEntity, cancellationToken, progress));
        }

        /// <summary>
        /// 지정한 Entity의 파일을 서버에서 다운로드 합니다.
        /// </summary>
        /// <param name="observer">관찰자</param>
        /// <param name="fileTransferEntity">파일 전송 모드 (추후 로컬간 파일 복사 및 이동을 허용시 사용 검토)</param>
        /// <param name="progress">파일 전송 진행률</param>
        /// <param name="cancellationToken">파일 전송 취소</param>
        private IEnumerator _ByteTransfer(IObserver<ByteTransferResult> observer, FileTransferEntity fileTransferEntity, CancellationToken cancellationToken, IProgress<FileTransferProgress> progress = null)
        {
            // totalProgress stays 0 here, so the reported value is just the download fraction as a
            // percentage; for example, 0.42 gives 42.
            float totalProgress = 0f;
            float currentProgress = 0f;

            UnityWebRequest webRequest = null;

            // Only Download mode builds a request here, a plain GET of FileUri.
            if (fileTransferEntity.TransferMode == FileTransferMode.Download)
            {
                webRequest = UnityWebRequest.Get(fileTransferEntity.FileUri);
            }

            var asyncOperation = webRequest.SendWebRequest();

            // Yielding once per frame, rather than yielding the operation itself, lets progress be
            // reported on every frame until the request finishes.
            while (asyncOperation.isDone == false)
            {
                if (progress != null)
                {
                    currentProgress = webRequest.downloadProgress;

                    // The fraction is scaled to a whole percentage and truncated by the int cast,
                    // so 0.999 reports 99.
                    progress.Report(new FileTransferProgress()
                    {
                        Progress = (int)((totalProgress + currentProgress) * 100.0f),
                        Entity = fileTransferEntity
                    });
                }
                
                yield return null;
            }

            if (fileTransferEntity.TransferMode == FileTransferMode.Download)
            {
                try
                {
                    // A non-Success result is turned into an exception so the catch below builds
                    // the Fail result with Unity's error text.
                    if (webRequest.result != UnityWebRequest.Result.Success)
                        throw new Exception(webRequest.error);

                    // The downloaded bytes stay in memory and are returned in the result; nothing
                    // is written to disk.
                    byte[] resultFileData = webRequest.downloadHandler.data;

                    var resultTransferFile = new ByteTransferResult()
                    {
                        Data = resultFileData,
                        Entity = fileTransferEntity,
                        Status = FileTransferStatus.Success
                    };

                    observer.OnNext(resultTransferFile);
                    observer.OnCompleted();
                }
                catch (Exception e)
                {
                    var failTransferFile = new ByteTransferResult()
                    {
                        Entity = fileTransferEntity,
                        Status = FileTransferStatus.Fail,
                        Message = e.Message
                    };

                    // Failures are delivered as a normal OnNext with Status Fail, followed by
                    // completion, so subscribers get one result either way.
                    observer.OnNext(failTransferFile);
                    observer.OnCompleted();
                }
            }
        }

        /// <summary>
        /// 지정한 Entity의 파일을 서버에 업로드하거나 다운로드 합니다.
        /// </summary>
        /// <param name="fileTransferEntity">파일 전송 모드 (추후 로컬간 파일 복사 및 이동을 허용시 사용 검토)</param>
        /// <param name="progress">파일 전송 진행률</param>
        /// <param name="cancellationToken">파일 전송 취소</param>
        public IObservable<FileTransferResult> Transfer(FileTransferEntity fileTransferEntity, CancellationToken cancellationToken, IProgress<FileTransferProgress> progress = null)
        {
            return null;
        }

        /// <summary>
        /// 지정한 엔티티들의 파일을 서버에 업로드하거나 다운로드 합니다.
        /// </summary>
        /// <param name="fileTransferEntities">2개이상 파일의 시퀀셜 전송</param>
        /// <param name="progress">파일전송 진행률</param>
        /// <param name="cancellationToken">파일전송 취소</param>
        public IObservable<FileTransferResult> Transfer(IEnumerable<FileTransferEntity> fileTransferEntities, CancellationToken cancellationToken, IProgress<FileTransferProgress> progress = null)
        {
            // Each subscription runs its own _Transfer coroutine and so sends its own requests.
            return Observable.FromCoroutine<FileTransferResult>((observer) => _Transfer(observer, fileTransferEntities, cancellationToken, progress));
        }

        /// <summary>
        /// 지정한 엔티티들의 파일을 서버에 업로드하거나 다운로드 합니다.
        /// PATCH 프로세스안의 하나의 작업으로 보고 전체 작업을 추척하여 Result를 결과값을 내보낸다.
        /// </summary>
        /// <param name="observer">요청 관찰자</param>
        /// <param name="fileTransferEntities">2개이상 파일의 시퀀셜 전송</param>
        /// <param name="progress">파일전송 진행률</param>
        /// <param name="cancellationToken">파일전송 취소</param>
        private IEnumerator _Transfer(IObserver<FileTransferResult> observer, IEnumerable<FileTransferEntity> fileTransferEntities, CancellationToken cancellationToken, IProgress<FileTransferProgress> progress = null)
        {
            // This variable outlives the loop so the final Success result can name the last entity
            // processed. For an empty sequence the loop never runs, and Success is emitted with a
            // null Entity.
            FileTransferEntity currentProcessTransferEntity = null;

            float totalProgress = 0f;
            float currentProgress = 0f;

            int loopIndex = 0;

            // Count() and ElementAt are evaluated again on every pass, so the sequence must yield
            // the same items in the same order each time it is enumerated.
            while (loopIndex < fileTransferEntities.Count())
            {
                currentProcessTransferEntity = fileTransferEntities.ElementAt(loopIndex);

                UnityWebRequest webRequest = null;

                switch (currentProcessTransferEntity.TransferMode)
                {
                    case FileTransferMode.Download:
                        webRequest = UnityWebRequest.Get(currentProcessTransferEntity.FileUri);
                        break;
                    case FileTransferMode.Upload:
                        // An upload reads the whole local file into memory and PUTs it to FileUri;
                        // a missing file makes ReadAllBytes throw from the coroutine instead of
                        // producing a Fail result.
                        byte[] bytes = File.ReadAllBytes(currentProcessTransferEntity.LocalPath);
                        webRequest = UnityWebRequest.Put(currentProcessTransferEntity.FileUri, bytes);
                        break;
                }

                var asyncOperation = webRequest.SendWebRequest();

                while (asyncOperation.isDone == false)
                {
                    if (progress != null)
                    {
                        // Each file's fraction is divided by the file count so that all files
                        // together span 0 to 1. With 4 files, halfway through the second file
                        // gives 0.5/4 = 0.125 plus a totalProgress of about 0.25, which is
                        // reported as 37.
                        currentProgress = webRequest.downloadProgress / fileTransferEntities.Count();

                        progress.Report(new FileTransferProgress()
                        {
                            Progress = (int)((totalProgress + currentProgress) * 100.0f),
                            Entity = currentProcessTransferEntity
                        });
                    }

                    yield return null;
                }

                switch (currentProcessTransferEntity.TransferMode)
                {
                    case FileTransferMode.Download:
                        {
                            try
                            {
                                // A failed download throws into the catch, and so does a failure
                                // writing LocalPath, so either one ends the whole batch with a
                                // Fail result.
                                if (webRequest.result != UnityWebRequest.Result.Success)
                                    throw new Exception(webRequest.error);

                                byte[] resultFileData = webRequest.downloadHandler.data;
                                // The file is written only after the whole body has arrived, and
                                // it replaces any existing file at LocalPath.
                                File.WriteAllBytes(currentProcessTransferEntity.LocalPath, resultFileData);
                            }
                            catch (Exception e)
                            {
                                var failTransferFile = new FileTransferResult()
                                {
                                    Entity = currentProcessTransferEntity,
                                    Status = FileTransferStatus.Fail,
                                    Message = e.Message
                                };

                                observer.OnNext(failTransferFile);
                                observer.OnCompleted();

                                // yield break stops the batch at the first failure: files already
                                // transferred stay in place and later entities are never
                                // requested.
                                yield break;
                            }
                        }
                        break;
                    case FileTransferMode.Upload:
                        // Upload failures are checked without a try block and report Unity's error
                        // text directly.
                        if (webRequest.result != UnityWebRequest.Result.Success)
                        {
                            var failUploadFile = new FileTransferResult()
                            {
                                Entity = currentProcessTransferEntity,
                                Status = FileTransferStatus.Fail,
                                Message = webRequest.error
                            };

                            observer.OnNext(failUploadFile);
                            observer.OnCompleted();

                            yield break;
                        }
                        break;
                }

                // The finished file's share is added to the running base, so the next file's
                // progress starts where this one left off.
                totalProgress += currentProgress;
                webRequest = null;

                loopIndex++;
            }

            // A single Success result is emitted for the whole batch, not one per file.
            var resultTransferFile = new FileTransferResult()
            {
                Entity = currentProcessTransferEntity,
                Status = FileTransferStatus.Success
            };

            observer.OnNext(resultTransferFile);
            observer.OnCompleted();
        }

        /// <summary>
        /// 지정한 파일의 파일 크기를 가져돈다.
        /// </summary>
        /// <param name="fileUri"></param>
        /// <returns></returns>
        public IObservable<double> GetFileSize(string fileUri)
        {
            // Each subscription starts its own coroutine and so sends its own HEAD request.
            return Observable.FromCoroutine<double>((observer) => _GetFileSize(observer, fileUri));
        }

        /// <summary>
        /// 지정한 파일의 파일 크기를 가져돈다.
        /// </summary>
        /// <param name="observer">요청 관찰자</param>
        /// <param name="fileUri"></param>
        private IEnumerator _GetFileSize(IObserver<double> observer, string fileUri)
        {
            UnityWebRequest webRequest = UnityWebRequest.Head(fileUri);
            // Yielding the send operation suspends the coroutine until the HEAD request finishes.
            yield return webRequest.SendWebRequest();

            // Only connection and protocol errors go to OnError; any other outcome reads the
            // header below.
            if (webRequest.result == UnityWebRequest.Result.ConnectionError || webRequest.result == UnityWebRequest.Result.ProtocolError)
            {
                observer.OnError(new Exception(webRequest.error));
            }
            else
            {
                // The Content-Length byte count is divided by 1024 twice to give mebibytes, so
                // 5242880 becomes 5.0; it is parsed as a float before being widened to double.
                double fileSize = float.Parse(webRequest.GetResponseHeader("Content-Length")) / 1024f / 1024f;
                observer.OnNext(fileSize);
                observer.OnCompleted();
            }
        }
    }
}
