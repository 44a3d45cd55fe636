/*
 * Holds app meta data read from JSON by the keys named in JsonProperty. GetAppMetaInfoResponse
 * types a web response as Response<AppMetaInfo>, and its Eval changes nothing.
 */
using Newtonsoft.Json;
using OBRANOR.Mobile.Framework.Net.Web;

namespace OBRANOR.Mobile.API.Common.Utility
{
	/// <summary>
	/// 앱 메타 정보 (최신 버전, 업데이트 주소, 업데이트 이력 주소)
	/// </summary>
	public class AppMetaInfo
	{
		[JsonProperty("Type")]
		public string Type { get; set; }

		[JsonProperty("Version")]
		public string Version { get; set; }

		[JsonProperty("Url")]
		public string Url { get; set; }

		[JsonProperty("HistoryUrl")]
		public string HistoryUrl { get; set; }
	}

	public class GetAppMetaInfoResponse : Response<AppMetaInfo>
	{
		public GetAppMetaInfoResponse(WebResponseMessage webResponseMessage)
			: base(webResponseMessage)
		{
		}

		protected override void Eval()
		{
		}
	}
}
