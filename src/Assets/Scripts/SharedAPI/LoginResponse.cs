/*
 * Turns a rejected login or logout into a typed error. Eval reads the StatusCode from the base
 * Response, and for 400 or 401 it replaces Error with LoginFail or LogoutFail. The replacement
 * keeps the earlier message, or an empty one when there was none. Any other code leaves Error as
 * it was.
 */
using OBRANOR.Mobile.Framework.Net.Web;

namespace OBRANOR.Mobile.API.Common.Authentication
{
	/// <summary>
	/// 로그인 응답 (거절된 로그인은 LoginFail)
	/// </summary>
	public class LoginResponse : Response
	{
		public LoginResponse(WebResponseMessage webResponseMessage)
			: base(webResponseMessage)
		{
		}

		protected override void Eval()
		{
			switch (StatusCode)
			{
				case WebStatusCode.BadRequest:
				case WebStatusCode.Unauthorized:
					Error = new ErrorResponse() { Type = ErrorType.LoginFail, Message = Error?.Message ?? string.Empty };
					break;
				default:
					break;
			}
		}
	}

	/// <summary>
	/// 로그아웃 응답 (거절된 로그아웃은 LogoutFail)
	/// </summary>
	public class LogoutResponse : Response
	{
		public LogoutResponse(WebResponseMessage webResponseMessage)
			: base(webResponseMessage)
		{
		}

		protected override void Eval()
		{
			switch (StatusCode)
			{
				case WebStatusCode.BadRequest:
				case WebStatusCode.Unauthorized:
					Error = new ErrorResponse() { Type = ErrorType.LogoutFail, Message = Error?.Message ?? string.Empty };
					break;
				default:
					break;
			}
		}
	}
}
