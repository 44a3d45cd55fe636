/*
 * Declares the JSON shapes for library file and thumbnail lookups and the response wrappers that
 * carry them. Each wrapper passes the raw WebResponseMessage to the Response base and overrides
 * Eval with a switch whose branches do nothing, so no status code produces an ErrorResponse here.
 */
using Newtonsoft.Json;
using OBRANOR.Mobile.API.Common;
using OBRANOR.Mobile.Framework.Net.Web;
using UniRx;

namespace OBRANOR.Mobile.API.ODLite.Services.File
{
	#region Model

	#region response

	public class TeethLibraryListFileInfo
	{
		/// <summary>
		/// The JSON key is fixed by this attribute string, not by the property name. The list and
		/// single-file infos share the key FileUri.
		/// </summary>
		[JsonProperty("FileUri")]
		public string FileUri { get; set; }
	}

	public class TeethLibraryFileInfo
	{
		[JsonProperty("FileUri")]
		public string FileUri { get; set; }
	}

	public class TeethLibraryThumbnailInfo
	{
		/// <summary>
		/// Thumbnail lookups use their own key, ThumbnailUri, rather than FileUri.
		/// </summary>
		[JsonProperty("ThumbnailUri")]
		public string ThumbnailUri { get; set; }
	}

	#endregion

	#region Response

	public class GetTeethLibraryListFileInfoResponse : Response<TeethLibraryListFileInfo>
	{
		public GetTeethLibraryListFileInfoResponse(WebResponseMessage webResponseMessage)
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

	public class GetTeethLibraryFileInfoResponse : Response<TeethLibraryFileInfo>
	{
		public GetTeethLibraryFileInfoResponse(WebResponseMessage webResponseMessage)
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

	public class GetTeethLibraryThumbnailInfoResponse : Response<TeethLibraryThumbnailInfo>
	{
		public GetTeethLibraryThumbnailInfoResponse(WebResponseMessage webResponseMessage)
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
