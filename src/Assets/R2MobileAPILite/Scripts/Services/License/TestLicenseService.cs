/*
 * Implements the license service without a server. Each call builds an OK WebResponseMessage,
 * stores a fixed result in its content and returns an observable that emits that one response at
 * once. The arguments are never read, so every device reports as registered and every registration
 * as a successful non-master-code one.
 */
using System;
using OBRANOR.Mobile.API.Common;
using OBRANOR.Mobile.Framework.Net.Web;
using Newtonsoft.Json;
using UniRx;

namespace OBRANOR.Mobile.API.Lite.Services.License
{
	/// <summary>
	/// 사용자 라이선스 서비스
	/// </summary>
	public class TestLicenseService : ILicenseService
	{
		/// <summary>
		/// 디바이스 등록 상태를 조회한다.
		/// </summary>
		/// <param name="identifyInfo">디바이스 식별 정보</param>
		/// <returns>응답</returns>
		public IObservable<CheckDeviceRegisteredResponse> CheckDeviceRegistered(IdentifyInfo identifyInfo)
		{
			var webResponseMessage = new WebResponseMessage()
			{
				StatusCode = WebStatusCode.OK,
			};

			// The content must be set before the response is constructed, because the response
			// constructor reads the content as soon as it sees an OK status.
			webResponseMessage.Content.SetAs<CheckDeviceRegisteredResult>(new CheckDeviceRegisteredResult()
			{
				IsRegistered = true
			});

			return Observable.Return<CheckDeviceRegisteredResponse>(new CheckDeviceRegisteredResponse(webResponseMessage));
		}

		/// <summary>
		/// 디바이스를 등록한다.(with RegisterDeviceInfo)
		/// </summary>
		/// <param name="registerDeviceInfo">라이센스 디바이스 등록 정보</param>
		/// <returns>응답</returns>
		public IObservable<RegisterDeviceResponse> RegisterDevice(RegisterDeviceInfo registerDeviceInfo)
		{
			var webResponseMessage = new WebResponseMessage()
			{
				StatusCode = WebStatusCode.OK,
			};

			webResponseMessage.Content.SetAs<RegisterDeviceResult>(new RegisterDeviceResult()
			{
				IsSuccess = true,
				IsMasterCode = false,
			});

			return Observable.Return<RegisterDeviceResponse>(new RegisterDeviceResponse(webResponseMessage));
		}
	}
}
