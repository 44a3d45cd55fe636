/*
 * Holds the settings the service proxies read on every call: the configured access type, the API
 * and auth service base addresses, and a test-mode flag.
 */
namespace OBRANOR.Mobile.API.ServiceProxy
{
    /// <summary>
    /// The proxies reach this class through Singleton&lt;ProxySettings&gt;.Instance.
    /// </summary>
    internal class ProxySettings : Framework.Singleton<ProxySettings>
    { 
        /// <summary>
        /// ODLite is used until another AccessType is assigned.
        /// </summary>
        private AccessType _accessType = AccessType.ODLite;
        /// <summary>
        /// Both endpoints start empty and must be set to absolute URIs before any proxy call, since
        /// each call passes them to new Uri.
        /// </summary>
        private string _apiServiceEndPoint = string.Empty;
        private string _authServiceEndPoint = string.Empty;
        private bool _isTestMode = false;

        /// <summary>
        /// AccessType
        /// </summary>
        public AccessType AccessType
        {
            get
            {
                return _accessType;
            }
            set
            {
                _accessType = value;
            }
        }

        /// <summary>
        /// APIServiceEndPoint
        /// </summary>
        public string APIServiceEndPoint
        {
            get {
                return _apiServiceEndPoint;
            }
            set
            {
                _apiServiceEndPoint = value;
            }
        }

        /// <summary>
        /// AuthServiceEndPoint
        /// </summary>
        public string AuthServiceEndPoint
        {
            get
            {
                return _authServiceEndPoint;
            }
            set
            {
                _authServiceEndPoint = value;
            }
        }

        /// <summary>
        /// Test Mode
        /// </summary>
        public bool IsTestMode
        {
            get
            {
                return _isTestMode;
            }
            set
            {
                _isTestMode = value;
            }
        }
    }

}
