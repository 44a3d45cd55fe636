/*
 * Picks a user service implementation on each call: TestUserService with fixed data when
 * Configuration is in test mode, otherwise the server-backed UserService, always as a new
 * instance.
 */
using OBRANOR.Mobile.API.FGLite.Services.User;
using OBRANOR.Mobile.Framework;

namespace OBRANOR.Mobile.API.FGLite.Services
{
	class ServiceFactory : Singleton<ServiceFactory>
	{
		#region [Public Methods]
		/// <summary>
		/// 사용자 서비스 생성자
		/// </summary>
		/// <returns>사용자 서비스 오브젝트</returns>
		public static IUserService GetUserService()
		{
			IUserService service = null;

			if (IsTestMode)
			{
				service = new TestUserService();
			}
			else
			{
				service = new UserService();
			}

			return service;
		}

		public static bool IsTestMode { get { return Configuration.Instance.IsTestMode; } }
		#endregion
	}
}
