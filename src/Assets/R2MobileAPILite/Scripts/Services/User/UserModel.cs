using OBRANOR.Mobile.API.Common;
using OBRANOR.Mobile.Framework.Net.Web;
using Newtonsoft.Json;

namespace OBRANOR.Mobile.API.FGLite.Services.User
{
	/// <summary>
	/// 사용자 정보 객체
	/// </summary>
    public class UserInfo
	{
		/// <summary>
		/// 사용자 아이디
		/// </summary>
		[JsonProperty("Id")]
		public string Id { get; set; }

		/// <summary>
		/// 사용자 명
		/// </summary>
		[JsonProperty("Name")]
		public string Name { get; set; }

		/// <summary>
		/// 닉네임
		/// </summary>
		[JsonProperty("NickName")]
		public string NickName { get; set; }

		/// <summary>
		/// 이미지 주소
		/// </summary>
		[JsonProperty("ImageUrl")]
		public string ImageUrl { get; set; }

		/// <summary>
		/// 포인트
		/// </summary>
		[JsonProperty("CurrentRemaingRPoint")]
		public int RPoint { get; set; }
	}

	/// <summary>
	/// 사용자 정보 조회 응답 객체
	/// </summary>
	public class GetUserInfoResponse : Response<UserInfo>
	{
		public GetUserInfoResponse(WebResponseMessage webResponseMessage)
			: base(webResponseMessage)
		{
		}

		/// <summary>
		/// Every status code reaches the empty default branch, so this override adds no handling
		/// and leaves the response as the base class built it.
		/// </summary>
		protected override void Eval()
		{
			switch (StatusCode)
			{
				default:
					break;
			}
		}
	}
}
