/*
 * Stands in for the real file service by building each response in memory. It creates an OK
 * WebResponseMessage, sets its content to a fixed info object, wraps it in the matching response
 * type and emits it once through Observable.Return.
 */
using Newtonsoft.Json;
using OBRANOR.Mobile.API.Common.Authentication;
using OBRANOR.Mobile.Framework.Net.Web;
using System;
using UniRx;

namespace OBRANOR.Mobile.API.ODLite.Services.File
{
    class TestFileService 
        : IFileService
    {
		public IObservable<GetTeethLibraryListFileInfoResponse> GetTeethLibraryListFileInfo()
		{
			var webResponseMessage = new WebResponseMessage
			{
				StatusCode = WebStatusCode.OK
			};
			webResponseMessage.Content.SetAs(new TeethLibraryListFileInfo
			{
				FileUri = "https://portal.example/odlite/me/library/3D/TL_3D_0001/3D_0002/rectangular.stl"
			});

			return Observable.Return(new GetTeethLibraryListFileInfoResponse(webResponseMessage));
		}

		/// <summary>
		/// The group type, group id and item id are all ignored, so every item resolves to the same
		/// file URI.
		/// </summary>
		public IObservable<GetTeethLibraryFileInfoResponse> GetTeethLibraryFileInfo(GroupType groupType, string groupId, string itemId)
		{
			var webResponseMessage = new WebResponseMessage
			{
				StatusCode = WebStatusCode.OK
			};
			// This is the same URI the list lookup returns, so list and single-file callers see
			// identical data in test mode.
			webResponseMessage.Content.SetAs(new TeethLibraryFileInfo
			{
				FileUri = "https://portal.example/odlite/me/library/3D/TL_3D_0001/3D_0002/rectangular.stl"
			});

			return Observable.Return(new GetTeethLibraryFileInfoResponse(webResponseMessage));
		}

		public IObservable<GetTeethLibraryThumbnailInfoResponse> GetTeethLibraryThumbnailInfo(GroupType groupType, string groupId, string itemId)
		{
			var webResponseMessage = new WebResponseMessage
			{
				StatusCode = WebStatusCode.OK
			};
			webResponseMessage.Content.SetAs(new TeethLibraryThumbnailInfo
			{
				ThumbnailUri = "https://portal.example/odlite/me/library/3D/TL_2D_0001/2D_0001/triangular.jpg"
			});

			return Observable.Return(new GetTeethLibraryThumbnailInfoResponse(webResponseMessage));
		}
	}
}
