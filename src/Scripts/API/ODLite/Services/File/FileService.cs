/*
 * The network-backed IFileService for ODLite, which turns each teeth-library query into a GET
 * through WebClientProxyHelper and returns the typed response observable.
 */
using System;
using UniRx;
using Newtonsoft.Json;
using OBRANOR.Mobile.API.Common;

namespace OBRANOR.Mobile.API.ODLite.Services.File
{
    public class FileService : IFileService
    {
        public IObservable<GetTeethLibraryListFileInfoResponse> GetTeethLibraryListFileInfo()
        {
            return WebClientProxyHelper.Get<GetTeethLibraryListFileInfoResponse>("api/odlite/me/library/list/files");
        }

        public IObservable<GetTeethLibraryFileInfoResponse> GetTeethLibraryFileInfo(GroupType groupType, string groupId, string itemId)
        {
            // groupType appears in the query by its enum name; groupId and itemId are inserted as
            // given.
            return WebClientProxyHelper.Get<GetTeethLibraryFileInfoResponse>($"api/odlite/me/library/files?groupType={groupType}&groupId={groupId}&itemId={itemId}");
        }

        public IObservable<GetTeethLibraryThumbnailInfoResponse> GetTeethLibraryThumbnailInfo(GroupType groupType, string groupId, string itemId)
        {
            // Same query shape as the file info call, but against the images path for thumbnails.
            return WebClientProxyHelper.Get<GetTeethLibraryThumbnailInfoResponse>($"api/odlite/me/library/images?groupType={groupType}&groupId={groupId}&itemId={itemId}");
        }
    }
}
