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
	public class LicenseService : ILicenseService
	{
		/// <summary>
		/// 디바이스 등록 상태를 조회한다.
		/// </summary>
		/// <param name="identifyInfo">디바이스 식별 정보</param>
		/// <returns>응답</returns>
		public IObservable<CheckDeviceRegisteredResponse> CheckDeviceRegistered(IdentifyInfo identifyInfo)
		{
			// POST to the same path as RegisterDevice; the "check" query marks it as a lookup. The
			// answer is read at Content.Result.IsRegistered.
			return WebClientProxyHelper.Post<IdentifyInfo, CheckDeviceRegisteredResponse>("api/me/licenses/devices?check", identifyInfo);
		}

		/// <summary>
		/// 디바이스를 등록한다.(with RegisterDeviceInfo)
		/// </summary>
		/// <param name="registerDeviceInfo">라이센스 디바이스 등록 정보</param>
		/// <returns>응답</returns>
		public IObservable<RegisterDeviceResponse> RegisterDevice(RegisterDeviceInfo registerDeviceInfo)
		{
			// Failure reasons in the response body are turned into error types by
			// RegisterDeviceResponse.Eval.
			return WebClientProxyHelper.Post<RegisterDeviceInfo, RegisterDeviceResponse>("api/me/licenses/devices", registerDeviceInfo);
		}
	}
}
