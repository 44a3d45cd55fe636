/*
 * Declares the Lite user service's single call, which fetches user information.
 */
using System;

namespace OBRANOR.Mobile.API.Lite.Services.User
{
	public interface IUserService
	{
		IObservable<GetUserInfoResponse> GetUserInfo();
	}
}
