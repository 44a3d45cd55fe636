/*
 * Fetches the user profile with a GET to the relative path api/me, returned as
 * GetUserInfoResponse.
 */
using Newtonsoft.Json;
using OBRANOR.Mobile.API.Common;
using OBRANOR.Mobile.Framework.Net.Web;
using System;
using UniRx;

namespace OBRANOR.Mobile.API.Lite.Services.User
{
    public class UserService
        : IUserService
    {
		public IObservable<GetUserInfoResponse> GetUserInfo()
			=> WebClientProxyHelper.Get<GetUserInfoResponse>("api/me");
	}
}
