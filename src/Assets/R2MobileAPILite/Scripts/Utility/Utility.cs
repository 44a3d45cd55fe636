/*
 * Fetches app version and update links. In test mode it returns a fixed FGLite record; otherwise
 * it asks UtilityProxy. The test-mode flag is read from Configuration on each call.
 */
using System;
using OBRANOR.Mobile.API.Common.Utility;
using OBRANOR.Mobile.API.ServiceProxy;

namespace OBRANOR.Mobile.API.FGLite
{
	public class Utility
	{
		#region [Public Methods]

		/// <summary>
		/// 앱 정보를 조회한다.(최초, 업데이트 등등)
		/// </summary>
		/// <returns>앱 정보 옵저버</returns>
		public static IObservable<GetAppMetaInfoResponse> GetAppMetaInfo()
		{
			IObservable<GetAppMetaInfoResponse> response = null;

			if (IsTestMode)
			{
				var webResponseMessage = new Framework.Net.Web.WebResponseMessage()
				{
					StatusCode = Framework.Net.Web.WebStatusCode.OK,
				};

				webResponseMessage.Content.SetAs<AppMetaInfo>(new AppMetaInfo()
				{
					Type = "FGLite",
					Version = "0.09.01",
					Url = "https://portal.example/index.php?page=fg_update",
					HistoryUrl = "https://portal.example/web/mobileApp/vc/history_fg.lng"
				});

				response = UniRx.Observable.Return<GetAppMetaInfoResponse>(new GetAppMetaInfoResponse(webResponseMessage));
			}
			else
			{
				// The platform code is fixed to WIN for every live request, whatever device the
				// app runs on.
				var os = "WIN";
				response = UtilityProxy.GetAppMetaInfo(ServiceProxy.AccessType.FGLite, os);
			}

			return response;
		}

		#endregion

		#region [Private Properties]

		static bool IsTestMode { get { return Configuration.Instance.IsTestMode; } }

		#endregion
	}
}
