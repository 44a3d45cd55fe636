/*
 * Returns app meta information from one of two sources. When the Configuration singleton is in
 * test mode it builds an OK response locally with a fixed version and links. Otherwise it calls
 * UtilityProxy with the Lite access type.
 */
using OBRANOR.Mobile.API.Common.Utility;
using OBRANOR.Mobile.API.ServiceProxy;
using OBRANOR.Mobile.Framework;
using OBRANOR.Mobile.Framework.Net.Web;
using System;
using UniRx;

namespace OBRANOR.Mobile.API.Lite
{
	public class Utility
	{
		public static IObservable<GetAppMetaInfoResponse> GetAppMetaInfo()
		{
			IObservable<GetAppMetaInfoResponse> observable = null;

			if( IsTestMode )
			{
				var webResponseMessage = new WebResponseMessage
				{
					StatusCode = WebStatusCode.OK
				};
				webResponseMessage.Content.SetAs( new AppMetaInfo
				{
					Version = "1.01.10",
					Url = "https://portal.example/index.php?page=update",
					HistoryUrl = "https://portal.example/web/mobileApp/vc/history.lng"
				} );

				observable = Observable.Return( new GetAppMetaInfoResponse( webResponseMessage ) );
			}
			else
			{
                // The system code is a fixed literal; no runtime platform check chooses it.
                string systemCode = "WIN";

                observable = UtilityProxy.GetAppMetaInfo(AccessType.Lite, systemCode);
			}

			return observable;
		}

		static bool IsTestMode => MonoSingleton<Configuration>.Instance.IsTestMode;
	}
}
