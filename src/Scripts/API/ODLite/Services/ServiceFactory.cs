/*
 * Chooses the implementation behind IUserService and IFileService from Configuration's test flag,
 * returning either canned-data test services or network-backed ones.
 */
using OBRANOR.Mobile.API.ODLite.Services.User;
using OBRANOR.Mobile.API.ODLite.Services.File;

namespace OBRANOR.Mobile.API.ODLite.Services
{
    internal class ServiceFactory
    {
        /// <summary>
        /// Each call builds a new instance; nothing is cached.
        /// </summary>
        public static IUserService GetUserService()
        {
            IUserService userService = null;
            
            if (IsTestMode == true)
            {
                userService = new TestUserService();
            }
            else
            {
                userService = new UserService();
            }

            return userService;
        }
        
        public static IFileService GetFileService()
        {
            IFileService fileService = null;
            
            if (IsTestMode == true)
            {
                fileService = new TestFileService();
            }
            else
            {
                fileService = new FileService();
            }

            return fileService;
        }

        /// <summary>
        /// The same flag Auth consults, so login and the services agree on test mode.
        /// </summary>
        static bool IsTestMode => Configuration.Instance.IsTestMode;
    }
}
