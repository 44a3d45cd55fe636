/*
 * Declares the ODLite tooth-library file calls: one for the whole list, plus file info and
 * thumbnail info for one item chosen by group type, group id and item id.
 */
using System;

namespace OBRANOR.Mobile.API.ODLite.Services.File
{
    public interface IFileService
    {
        IObservable<GetTeethLibraryListFileInfoResponse> GetTeethLibraryListFileInfo();

        IObservable<GetTeethLibraryFileInfoResponse> GetTeethLibraryFileInfo(GroupType groupType, string groupId, string itemId);

        IObservable<GetTeethLibraryThumbnailInfoResponse> GetTeethLibraryThumbnailInfo(GroupType groupType, string groupId, string itemId);
    }

    /// <summary>
    /// 치아 라이브러리 그룹 (2D 이미지, 3D 모델)
    /// </summary>
    public enum GroupType
    {
        Image2D,
        Model3D
    }
}
