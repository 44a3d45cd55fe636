/*
 * Returns a fixed user profile as an observable of one OK response without contacting a server.
 * The content is set first because the response constructor reads it on an OK status.
 */
using System;
using OBRANOR.Mobile.API.Common;
using OBRANOR.Mobile.Framework.Net.Web;
using Newtonsoft.Json;
using UniRx;

namespace OBRANOR.Mobile.API.FGLite.Services.User
{
	/// <summary>
	/// 사용자 서비스
	/// </summary>
	public class TestUserService : IUserService
	{
		/// <summary>
		/// 사용자 정보를 조회한다.
		/// </summary>
		/// <returns>응답</returns>
		public IObservable<GetUserInfoResponse> GetUserInfo()
		{
			var webResponseMessage = new WebResponseMessage()
			{
				StatusCode = WebStatusCode.OK
			};

			webResponseMessage.Content.SetAs<UserInfo>(new UserInfo()
			{
				Id = "test.user@example.com",
				Name = "홍길동",
				NickName = "홍길동",
				RPoint = 8950,
				ImageUrl = "https://portal.example/data/member/sample__thumb.png"
			});

			return Observable.Return<GetUserInfoResponse>(new GetUserInfoResponse(webResponseMessage));
		}
	}
}
