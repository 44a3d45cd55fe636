/*
 * Turns a raw WebResponseMessage into a typed result with a success flag, status code, error and,
 * for Response<T>, deserialized content. Both response bases hand this to a private
 * __ResponseProperty, whose Eval maps transport errors and HTTP codes to ErrorType values. After
 * that they call the subclass's Eval so it can refine the error. Content is read only for success
 * codes.
 */
using System;
using OBRANOR.Mobile.Framework.Net.Web;
using Newtonsoft.Json;

namespace OBRANOR.Mobile.API.Common
{
	class __ResponseProperty
	{
		/// <summary>
		/// 조회 성공 여부
		/// </summary>
		public bool IsSuccess { get; set; }

		/// <summary>
		/// HTTP 상태 코드
		/// </summary>
		public WebStatusCode StatusCode { get; set; }

		/// <summary>
		/// 에러 정보
		/// </summary>
		public ErrorResponse Error { get; set; }

		/// <summary>
		/// These defaults describe a failed Unauthorized result with an empty message, which a
		/// response reports until Eval overwrites them.
		/// </summary>
		public __ResponseProperty()
		{
			IsSuccess = false;
			StatusCode = WebStatusCode.Unauthorized;

			Error = new ErrorResponse()
			{
				Message = string.Empty
			};
		}

		public void Eval(WebResponseMessage webResponseMessage, Action successAction = null)
		{
			IsSuccess = false;
			StatusCode = webResponseMessage.StatusCode;

			// A transport failure is checked before the status code: the error becomes SystemError
			// with the transport message, and no content is read.
			if (webResponseMessage.IsError)
			{
				Error.Type = ErrorType.SystemError;
				Error.Message = webResponseMessage.ErrorMessage;

				return;
			}

			switch (webResponseMessage.StatusCode)
			{
				case WebStatusCode.OK:
				case WebStatusCode.Created:
				case WebStatusCode.Accepted:
				case WebStatusCode.NoContent:
					IsSuccess = true;

					if (successAction != null)
						successAction();

					break;
				case WebStatusCode.BadRequest:
					// Only status 400 reads an error body. It replaces the whole Error object, so
					// the code and message come from the JSON fields code and message.
					Error = webResponseMessage.Content.ReadAs<ErrorResponse>();
					break;
				case WebStatusCode.Unauthorized:
					Error.Type = ErrorType.Unauthorized;
					break;
				case WebStatusCode.RequestTimeout:
					Error.Type = ErrorType.Timeout;
					break;
				case WebStatusCode.InternalServerError:
					Error.Type = ErrorType.InternalServerError;
					break;
				case WebStatusCode.ServiceUnavailable:
					Error.Type = ErrorType.ServiceUnavailable;
					break;
				case WebStatusCode.BadGateway:
				case WebStatusCode.GatewayTimeout:
					Error.Type = ErrorType.ServiceEnvironmentFault;
					break;
				// Any other code, such as 404, leaves IsSuccess false and Error as constructed: no
				// Type assigned and an empty message, unless the subclass Eval sets one.
				default:
					break;
			}
		}
	}

	public class ErrorResponse
	{
		/// <summary>
		/// 에러 타입 
		/// </summary>
		[JsonProperty("code")]
		public ErrorType Type { get; set; }

		/// <summary>
		/// 메시지
		/// </summary>
		[JsonProperty("message")]
		public string Message { get; set; }
	}

	public abstract class Response
	{
		/// <summary>
		/// Runs from the base constructor after the common evaluation, so overrides see IsSuccess,
		/// StatusCode and Error, but they run before any derived constructor body.
		/// </summary>
		protected abstract void Eval();

		public Response(WebResponseMessage webResponseMessage)
		{
			Property = new __ResponseProperty();
			Property.Eval(webResponseMessage);

			Eval();
		}

		__ResponseProperty Property { get; set; }

		/// <summary>
		/// 조회 성공 여부
		/// </summary>
		public bool IsSuccess
		{
			get
			{
				return Property.IsSuccess;
			}
			set
			{
				Property.IsSuccess = value;
			}
				
		}

		/// <summary>
		/// HTTP 상태 코드
		/// </summary>
		public WebStatusCode StatusCode
		{
			get
			{
				return Property.StatusCode;
			}
			set
			{
				Property.StatusCode = value;
			}
		}

		/// <summary>
		/// 에러 정보
		/// </summary>
		public ErrorResponse Error
		{
			get
			{
				return Property.Error;
			}
			set
			{
				Property.Error = value;
			}
		}
	}

	public abstract class Response<T>
		where T : class
	{
		protected abstract void Eval();

		__ResponseProperty Property { get; set; }

		public Response(WebResponseMessage webResponseMessage)
		{
			Property = new __ResponseProperty();

			// The content callback runs only on 200, 201, 202 or 204, so Content stays null on
			// every failure and subclass Eval code must check it before use.
			Property.Eval(webResponseMessage, () =>
			{
				Content = webResponseMessage.Content.ReadAs<T>();
			});

			Eval();
		}

		/// <summary>
		/// 조회 성공 여부
		/// </summary>
		public bool IsSuccess
		{
			get
			{
				return Property.IsSuccess;
			}
			set
			{
				Property.IsSuccess = value;
			}
		}

		/// <summary>
		/// HTTP 상태 코드
		/// </summary>
		public WebStatusCode StatusCode
		{
			get
			{
				return Property.StatusCode;
			}
			set
			{
				Property.StatusCode = value;
			}
		}

		/// <summary>
		/// 에러 정보
		/// </summary>
		public ErrorResponse Error
		{
			get
			{
				return Property.Error;
			}
			set
			{
				Property.Error = value;
			}
		}

		/// <summary>
		/// 조회 내용
		/// </summary>
		public T Content { get; set; }
	}
}
