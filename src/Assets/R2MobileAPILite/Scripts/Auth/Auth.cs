/*
 * Sends login and logout either to a fixed success result or to the auth proxy. The choice is made
 * on each call from the test-mode flag in the Configuration singleton. In test mode the
 * credentials are ignored, and the returned observable emits one OK response at once without any
 * network call.
 */
using System;
using OBRANOR.Mobile.API.Common.Authentication;
using OBRANOR.Mobile.API.ServiceProxy;

namespace OBRANOR.Mobile.API.FGLite
{
	public class Auth
	{
		/// <summary>
		/// 로그인을 한다.
		/// </summary>
		/// <param name="id">ID</param>
		/// <param name="password">비밀번호</param>
		/// <returns>로그인 옵저버</returns>
		public static IObservable<LoginResponse> Login(string id, string password)
		{
			IObservable<LoginResponse> response = null;

			if (IsTestMode)
			{
				response = UniRx.Observable.Return<LoginResponse>(new LoginResponse(new Framework.Net.Web.WebResponseMessage()
				{
					StatusCode = Framework.Net.Web.WebStatusCode.OK
				}));
			}
			else
			{
				response = AuthProxy.Login(AccessType.FGLite, id, password);
			}

			return response;
		}

		/// <summary>
		/// 로그아웃을 한다.
		/// </summary>
		/// <returns>로그아웃 옵저버</returns>
		public static IObservable<LogoutResponse> Logout()
		{
			IObservable<LogoutResponse> response = null;

			if (IsTestMode)
			{
				response = UniRx.Observable.Return<LogoutResponse>(new LogoutResponse(new Framework.Net.Web.WebResponseMessage()
				{
					StatusCode = Framework.Net.Web.WebStatusCode.OK
				}));
			}
			else
			{
				response = AuthProxy.Logout();
			}

			return response;
		}

		/// <summary>
		/// Read on every call rather than cached, so both static methods follow the current
		/// Configuration value.
		/// </summary>
		static bool IsTestMode { get { return Configuration.Instance.IsTestMode; } }
	}
}
