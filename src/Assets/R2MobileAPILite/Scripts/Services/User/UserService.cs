using System;
using OBRANOR.Mobile.API.Common;
using Newtonsoft.Json;

namespace OBRANOR.Mobile.API.FGLite.Services.User
{
	/// <summary>
	/// 사용자 서비스
	/// </summary>
	public class UserService : IUserService
	{
		/// <summary>
		/// 사용자 정보를 조회한다.
		/// </summary>
		/// <returns>응답</returns>
		public IObservable<GetUserInfoResponse> GetUserInfo()
		{
			// GET on "api/me" with no body; the request carries no user id.
			return WebClientProxyHelper.Get<GetUserInfoResponse>("api/me");
		}
	}
}
