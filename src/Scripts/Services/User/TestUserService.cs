/*
 * Returns a fixed user profile without any request. It builds an OK WebResponseMessage whose
 * content is a UserInfo with sample id, names, image URL and an RPoint of 8950, then emits it once
 * through Observable.Return.
 */
using Newtonsoft.Json;
using OBRANOR.Mobile.Framework.Net.Web;
using System;
using UniRx;

namespace OBRANOR.Mobile.API.Lite.Services.User
{
    public class TestUserService
        : IUserService
    {
		public IObservable<GetUserInfoResponse> GetUserInfo()
		{
			var webResponseMessage = new WebResponseMessage
			{
				StatusCode = WebStatusCode.OK
			};
			webResponseMessage.Content.SetAs(new UserInfo
			{
				Id = "test.user@mail.example",
				Name = "홍길동",
				NickName = "홍길동",
				RPoint = 8950,
				ImageUrl = "https://portal.example/data/member/sample__thumb.png",
			});

			return Observable.Return(new GetUserInfoResponse(webResponseMessage));
		}
	}
}
