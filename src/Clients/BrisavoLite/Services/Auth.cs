/*
 * Each call either builds a successful response locally or forwards to AuthProxy with the Lite
 * access type. The choice comes from the test-mode flag on the Configuration singleton, read at
 * call time. In test mode the observable from Observable.Return emits one OK LoginResponse or
 * LogoutResponse and completes, so credentials and session ids are never checked.
 */
using OBRANOR.Mobile.API.Common;
using OBRANOR.Mobile.API.Common.Authentication;
using OBRANOR.Mobile.API.Common.Utility;
using OBRANOR.Mobile.API.ServiceProxy;
using OBRANOR.Mobile.Framework;
using OBRANOR.Mobile.Framework.Net.Web;
using System;
using UniRx;

namespace OBRANOR.Mobile.API.Lite
{
	public class Auth
	{
		public static IObservable<LoginResponse> Login( string id, string password )
		{
			IObservable<LoginResponse> observable = null;

			if( IsTestMode )
			{
				observable = Observable.Return( new LoginResponse( new WebResponseMessage
				{
					StatusCode = WebStatusCode.OK
				} ) );
			}
			else
			{
				// The id and password are used only on this path, because the test branch ignores
				// both.
				observable = AuthProxy.Login( AccessType.Lite, id, password );
			}

			return observable;
		}

		public static IObservable<LoginResponse> Login( string sessionId )
		{
			IObservable<LoginResponse> observable = null;

			if( IsTestMode )
			{
				observable = Observable.Return( new LoginResponse( new WebResponseMessage
				{
					StatusCode = WebStatusCode.OK
				} ) );
			}
			else
			{
				observable = AuthProxy.Login( AccessType.Lite, sessionId );
			}

			return observable;
		}

		public static IObservable<LogoutResponse> Logout()
		{
			IObservable<LogoutResponse> observable = null;

			if( IsTestMode )
			{
				observable = Observable.Return( new LogoutResponse( new WebResponseMessage
				{
					StatusCode = WebStatusCode.OK
				} ) );
			}
			else
			{
				observable = AuthProxy.Logout();
			}

			return observable;
		}

		/// <summary>
		/// Read on each access rather than cached, so it always reflects the Configuration
		/// singleton's current value.
		/// </summary>
		static bool IsTestMode => MonoSingleton<Configuration>.Instance.IsTestMode;
	}
}
