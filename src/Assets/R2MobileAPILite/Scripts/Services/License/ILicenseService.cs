using System;

namespace OBRANOR.Mobile.API.Lite.Services.License
{
	/// <summary>
	/// 사용자 라이선스 서비스
	/// </summary>
	public interface ILicenseService
	{
		IObservable<CheckDeviceRegisteredResponse> CheckDeviceRegistered(IdentifyInfo identifyInfo);

		IObservable<RegisterDeviceResponse> RegisterDevice(RegisterDeviceInfo registerDeviceInfo);
	}

	/// <summary>
	/// 디바이스 등록 실패 이유
	/// </summary>
	public enum __RegistrationFailReasonType
	{
		None = 0,
		InvalidCouponCode,
		AlreadyRegisteredCouponCode
	}
}
