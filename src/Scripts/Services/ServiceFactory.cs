/*
 * Hands out user, order and license services, choosing the test implementation or the regular one
 * from the Configuration singleton's test flag at each call. A new instance is built every time
 * and nothing is cached between calls. The license types follow the same pattern as the other two.
 */
using OBRANOR.Mobile.API.Lite.Services.Order;
using OBRANOR.Mobile.API.Lite.Services.User;
using OBRANOR.Mobile.Framework;

namespace OBRANOR.Mobile.API.Lite.Services
{
	class ServiceFactory
	{
		public static User.IUserService GetUserService()
		{
			User.IUserService service = null;

			if( IsTestMode )
			{
				service = new User.TestUserService();
			}
			else
			{
				service = new User.UserService();
			}

			return service;
		}

		public static Order.IOrderService GetOrderService()
		{
			Order.IOrderService service = null;

			if( IsTestMode )
			{
				service = new Order.TestOrderService();
			}
			else
			{
				service = new Order.OrderService();
			}

			return service;
		}

		public static License.ILicenseService GetLicenseService()
		{
			License.ILicenseService service = null;

			if (IsTestMode)
			{
				service = new License.TestLicenseService();
			}
			else
			{
				service = new License.LicenseService();
			}

			return service;
		}

		static bool IsTestMode => MonoSingleton<Configuration>.Instance.IsTestMode;
	}
}
