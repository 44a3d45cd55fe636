/*
 * A process-wide token store shared by the proxy layer. WebClientProxy reads AccessToken for each
 * request and RefreshToken for renewal, and writes all three tokens during a refresh.
 */
using OBRANOR.Mobile.Framework;

namespace OBRANOR.Mobile.API.ServiceProxy.Authentication
{
    internal class AuthenticationSettings : Singleton<AuthenticationSettings>
    {
        public string IdentityToken { get { return _identityToken; } set { _identityToken = value; } }
        public string AccessToken { get { return _accessToken; } set { _accessToken = value; } }
        public string RefreshToken { get { return _refreshToken; } set { _refreshToken = value; } }

        string _identityToken = string.Empty;
        string _accessToken = string.Empty;
        string _refreshToken = string.Empty;

        public AuthenticationSettings()
        {
            Initialize();
        }

        /// <summary>
        /// Clears only the access and refresh tokens; IdentityToken keeps its value.
        /// </summary>
        public void Initialize()
        {
            _accessToken = string.Empty;
            _refreshToken = string.Empty;
        }
    }
}
