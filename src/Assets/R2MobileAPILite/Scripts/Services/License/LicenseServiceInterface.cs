using System;
using OBRANOR.Mobile.API.Common;
using OBRANOR.Mobile.Framework.Net.Web;
using Newtonsoft.Json;

namespace OBRANOR.Mobile.API.Lite.Services.License
{
	/// <summary>
	/// 디바이스 식별 정보 객체
	/// </summary>
    public class IdentifyInfo
	{
		/// <summary>
		/// 사용자 아이디
		/// </summary>
		[JsonProperty("UserId")]
		public string UserId { get; set; }

		/// <summary>
		/// 디바이스 ID
		/// </summary>
		[JsonProperty("DeviceId")]
		public string DeviceId { get; set; }
    }

	/// <summary>
	/// 디바이스 등록 정보 객체
	/// </summary>
	public class RegisterDeviceInfo
	{
		/// <summary>
		/// 사용자 아이디
		/// </summary>
		[JsonProperty("UserId")]
		public string UserId { get; set; }

		/// <summary>
		/// 디바이스 아이디
		/// </summary>
		[JsonProperty("DeviceId")]
		public string DeviceId { get; set; }

		/// <summary>
		/// 쿠폰 코드
		/// </summary>
		[JsonProperty("CouponCode")]
		public string CouponCode { get; set; }
	}

	/// <summary>
	/// Envelope for the JSON key "CheckUserDeviceRegisteredResult"; the response's Content is this
	/// wrapper, not the result itself.
	/// </summary>
	public class __CheckDeviceRegisteredResult
	{
		[JsonProperty("CheckUserDeviceRegisteredResult")]
		public CheckDeviceRegisteredResult Result { get; set; }
	}

	/// <summary>
	/// 디바이스 등록 여부 조회 결과 객체
	/// </summary>
	public class CheckDeviceRegisteredResult
	{
		/// <summary>
		/// 등록 여부
		/// </summary>
		[JsonProperty("IsRegistered")]
		public bool IsRegistered { get; set; }
	}

	/// <summary>
	/// 디바이스 등록 여부 조회 응답 객체
	/// </summary>
	public class CheckDeviceRegisteredResponse : Response<__CheckDeviceRegisteredResult>
	{
		public CheckDeviceRegisteredResponse(WebResponseMessage webResponseMessage)
			: base(webResponseMessage)
		{
		}

		/// <summary>
		/// Runs from the base constructor for every status; no status gets special handling here.
		/// </summary>
		protected override void Eval()
		{
			switch ((WebStatusCode)StatusCode)
			{
				default:
					break;
			}
		}
	}

	/// <summary>
	/// 디바이스 등록 결과 객체
	/// </summary>
	public class RegisterDeviceResult
	{
		/// <summary>
		/// 성공 여부
		/// </summary>
		[JsonProperty("IsSuccess")]
		public bool IsSuccess { get; set; }

		/// <summary>
		/// 마스터 코드 여부
		/// </summary>
		[JsonProperty("IsMasterCode")]
		public bool IsMasterCode { get; set; }

		/// <summary>
		/// 실패 이유
		/// </summary>
		[JsonProperty("Reason")]
		public __RegistrationFailReasonType Reason { get; set; }
	}

    /// <summary>
    /// Envelope for the JSON key "UserDeviceRegistrationResult"; the result is read through
    /// Content.Result.
    /// </summary>
    public class __RegisterDeviceResult
    {
        [JsonProperty("UserDeviceRegistrationResult")]
        public RegisterDeviceResult Result { get; set; }
    }

	/// <summary>
	/// 디바이스 등록 응답 객체
	/// </summary>
	public class RegisterDeviceResponse : Response<__RegisterDeviceResult>
	{
		public RegisterDeviceResponse(WebResponseMessage webResponseMessage)
			: base(webResponseMessage)
		{
		}

		/// <summary>
		/// Runs from the base constructor for every status, after Content has been read on a
		/// success status.
		/// </summary>
		protected override void Eval()
		{
			switch ((WebStatusCode)StatusCode)
			{
				default:
					// Content stays null when the status was not a success, so this check also
					// covers failed requests.
					if (Content == null || Content.Result == null)
					{
						break;
					}

					// Only these two reasons change Error.Type; any other reason leaves it as the
					// base evaluation set it. IsSuccess is never changed here.
					if (Content.Result.Reason == __RegistrationFailReasonType.InvalidCouponCode)
					{
						Error.Type = ErrorType.L_LS_RegisterDevice_InvalidCouponCode;
					}
					else if (Content.Result.Reason == __RegistrationFailReasonType.AlreadyRegisteredCouponCode)
					{
						Error.Type = ErrorType.L_LS_RegisterDevice_AlreadyRegisteredCouponCode;
					}

					break;
			}
		}
	}
}
