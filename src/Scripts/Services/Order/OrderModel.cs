/*
 * Declares the JSON contracts for order counts, order submission, order listings and file
 * attachments, plus the Response subclasses that wrap them. Each wrapper hands its
 * WebResponseMessage to the base and overrides Eval. Only the order-info, order-list and
 * attached-file responses react to NotFound by setting an error type; every other status leaves
 * the error untouched here. Order is what OrderProcess sends, while OrderInfo, Attachment and
 * AttachedFile describe what comes back.
 */
using Newtonsoft.Json;
using OBRANOR.Mobile.API.Common;
using OBRANOR.Mobile.Framework.Net.Web;
using System.Collections.Generic;

namespace OBRANOR.Mobile.API.Lite.Services.Order
{
	#region Model

	#region Response

	#region GetOrderCount

	/// <summary>
	/// Payload of both GetOrderCount overloads.
	/// </summary>
	public class OrderCount
    {
        [JsonProperty("Count")]
        public int Count { get; set; }
    }

	public class GetOrderCountResponse : Response<OrderCount>
	{
		public GetOrderCountResponse( WebResponseMessage webResponseMessage )
			: base( webResponseMessage )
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

	#region OrderInfo

	/// <summary>
	/// Body sent by OrderService.OrderProcess for create, confirm and rework calls alike.
	/// Manufacture and brand codes appear both here and on each OrderItem.
	/// </summary>
	public class Order
	{
		[JsonProperty( "OrderNo" )]
		public string OrderNo { get; set; }

		[JsonProperty( "Identifier" )]
		public string Identifier { get; set; }

		[JsonProperty( "UserId" )]
		public string UserId { get; set; }

		[JsonProperty( "PatientName" )]
		public string PatientName { get; set; }

		[JsonProperty( "ImplantManufactureCode" )]
		public string ImplantManufactureCode { get; set; }

		[JsonProperty( "ImplantBrandCode" )]
		public string ImplantBrandCode { get; set; }

		[JsonProperty( "Items" )]
		public IEnumerable<OrderItem> Items { get; set; }
	}

	public class OrderItem
	{
		[JsonProperty( "ToothNumber" )]
		public string ToothNumber { get; set; }

		/// <summary>
		/// Serialized under the keys Diameter and Length despite the Implant prefix on the
		/// properties. The attribute strings, not the property names, fix the wire format.
		/// </summary>
		[JsonProperty( "Diameter" )]
		public string ImplantDiameter { get; set; }

		[JsonProperty( "Length" )]
		public string ImplantLength { get; set; }

		[JsonProperty( "ImplantManufactureCode" )]
		public string ImplantManufactureCode { get; set; }

		[JsonProperty( "ImplantBrandCode" )]
		public string ImplantBrandCode { get; set; }

		[JsonProperty( "ImplantSizeCode" )]
		public string ImplantSizeCode { get; set; }

	}

	public class OrderInfo
	{
		[JsonProperty( "OrderNo" )]
		public string OrderNo { get; set; }

		[JsonProperty( "Identifier" )]
		public string Identifier { get; set; }

		[JsonProperty( "PatientName" )]
		public string PatientName { get; set; }

		[JsonProperty( "OrderDate" )]
		public string OrderDate { get; set; }

		[JsonProperty( "SurgeryDate" )]
		public string SurgeryDate { get; set; }

        /// <summary>
        /// Newtonsoft reads this enum from either its integer value or a member name. Without a
        /// converter it writes the enum back as an integer.
        /// </summary>
        [JsonProperty("StatusType")]
        public OrderStatusType StatusType { get; set; }
    }
    #endregion

    #endregion

    #region Response

    public class GetOrderInfoResponse : Response<OrderInfo>
	{
		public GetOrderInfoResponse( WebResponseMessage webResponseMessage )
			: base( webResponseMessage )
		{
		}

		protected override void Eval()
		{
			switch (StatusCode)
			{
				case WebStatusCode.OK:
					break;
				// A 404 replaces Error with a new ErrorResponse that has the missing-order type
				// and an empty message. Other non-OK codes fall to default and set nothing.
				case WebStatusCode.NotFound:
					Error = new ErrorResponse
					{
						Type = ErrorType.L_OS_GetOrderInfo_NotFound,
						Message = string.Empty
					};
					break;
				default:
					break;
			}
		}
	}

	public class GetOrderInfosResponse : Response<IEnumerable<OrderInfo>>
	{
		public GetOrderInfosResponse( WebResponseMessage webResponseMessage )
			: base( webResponseMessage )
		{
		}

		protected override void Eval()
		{
			switch (StatusCode)
			{
				case WebStatusCode.OK:
					break;
				// Same mapping as the single-order lookup, but with a distinct error type for the
				// list lookup.
				case WebStatusCode.NotFound:
					Error = new ErrorResponse
					{
						Type = ErrorType.L_OS_GetOrderInfos_NotFound,
						Message = string.Empty
					};
					break;
				default:
					break;
			}
		}
	}

	/// <summary>
	/// Derives from the non-generic Response base, so the order process call yields a status but no
	/// typed payload.
	/// </summary>
	public class OrderProcessResponse : Response
	{
		public OrderProcessResponse( WebResponseMessage webResponseMessage )
			: base( webResponseMessage )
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

	/// <summary>
	/// Entry in the list posted by RegisterAttachmentCandidates; the reply is a list of Attachment.
	/// </summary>
	public class AttachmentCandidate
	{
		/// <summary>
		/// 파일 종류
		/// </summary>
		[JsonProperty( "FileType" )]
		public AttachType Type { get; set; }

		/// <summary>
		/// 오리지널 파일명
		/// </summary>
		[JsonProperty( "FileName" )]
		public string Name { get; set; }
	}

	/// <summary>
	/// Item of the registration reply. It carries no file type, unlike AttachmentCandidate and
	/// AttachedFile.
	/// </summary>
	public class Attachment
	{
        /// <summary>
        /// 오리지널 파일명
        /// </summary>
        [JsonProperty("FileName")]
        public string FileName { get; set; }

        /// <summary>
        /// 변경된 파일명, 오리지널 파일명과 같을 수 있음
        /// </summary>
        [JsonProperty("UploadFileName")]
        public string ChangedFileName { get; set; }

        /// <summary>
        /// 업로드 URL
        /// </summary>
        [JsonProperty("UploadUrl")]
        public string UploadUrl { get; set; }
	}

	/// <summary>
	/// Listing entry returned by GetAttachedFiles. CreateDate stays the raw string from the payload
	/// and is not parsed to a date.
	/// </summary>
	public class AttachedFile
	{
		/// <summary>
		/// 파일 종류
		/// </summary>
		[JsonProperty( "FileType" )]
		public AttachType Type { get; set; }

		/// <summary>
		/// 오리지널 파일명
		/// </summary>
		[JsonProperty( "FileName" )]
		public string Name { get; set; }

		/// <summary>
		/// 접근 URL
		/// </summary>
		[JsonProperty( "Url" )]
		public string AccessUrl { get; set; }

		/// <summary>
		/// 파일 생성 시간
		/// </summary>
		[JsonProperty( "CreateDate" )]
		public string CreateDate { get; set; }
	}

	public class RegisterAttachmentCandidatesResponse : Response<IEnumerable<Attachment>>
	{
		public RegisterAttachmentCandidatesResponse( WebResponseMessage webResponseMessage )
			: base( webResponseMessage )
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

	public class NotifyAttachmentsUploadCompleteResponse : Response
	{
		public NotifyAttachmentsUploadCompleteResponse( WebResponseMessage webResponseMessage )
			: base( webResponseMessage )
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

	public class GetAttachedFilesResponse : Response<IEnumerable<AttachedFile>>
	{
		public GetAttachedFilesResponse( WebResponseMessage webResponseMessage )
			: base( webResponseMessage )
		{
		}

		protected override void Eval()
		{
			switch ( StatusCode )
			{
				case WebStatusCode.OK:
					break;
				case WebStatusCode.NotFound:
					// Unlike the two order lookups, this sets Type on the Error object the
					// response already holds instead of assigning a new ErrorResponse. The message
					// therefore stays whatever it already was.
					Error.Type = ErrorType.L_OS_GetAttachedFiles_NotFound;
					break;
				default:
					break;
			}
		}
	}
	#endregion

	#endregion
}
