/*
 * Defines the user profile payload and its response wrapper, whose Eval sets no error for any
 * status code.
 */
using Newtonsoft.Json;
using OBRANOR.Mobile.API.Common;
using OBRANOR.Mobile.Framework.Net.Web;

namespace OBRANOR.Mobile.API.Lite.Services.User
{
	#region Model

	#region Response

	public class UserInfo
	{
		[JsonProperty("Id")]
		public string Id { get; set; }

		[JsonProperty("Name")]
		public string Name { get; set; }

		[JsonProperty("NickName")]
		public string NickName { get; set; }

		[JsonProperty("ImageUrl")]
		public string ImageUrl { get; set; }

		/// <summary>
		/// The JSON key is spelled CurrentRemaingRPoint and must stay exactly so to bind. It maps
		/// to the int property RPoint.
		/// </summary>
		[JsonProperty("CurrentRemaingRPoint")]
		public int RPoint { get; set; }
	}

	#endregion

	#region Response

	public class GetUserInfoResponse : Response<UserInfo>
	{
		public GetUserInfoResponse(WebResponseMessage webResponseMessage) 
			: base(webResponseMessage)
		{
		}

		protected override void Eval()
		{
			switch (StatusCode)
			{
				case WebStatusCode.OK:
					break;
				default:
					break;
			}
		}
	}

	#endregion


	#endregion
}
