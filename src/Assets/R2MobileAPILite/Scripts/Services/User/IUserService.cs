using System;

namespace OBRANOR.Mobile.API.FGLite.Services.User
{
	/// <summary>
	/// 사용자 서비스
	/// </summary>
	public interface IUserService
	{
		IObservable<GetUserInfoResponse> GetUserInfo();
	}
}
