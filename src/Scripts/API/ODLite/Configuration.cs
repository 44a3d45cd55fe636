/*
 * A scene-placed singleton that holds the ODLite endpoints and the test flag. Its Start copies
 * them once into the shared ProxySettings that WebClientProxy reads, while Auth and ServiceFactory
 * read IsTestMode from here directly.
 */
using UnityEngine;
using OBRANOR.Mobile.Framework;
using OBRANOR.Mobile.API.ServiceProxy;

namespace OBRANOR.Mobile.API.ODLite
{
    public class Configuration : MonoSingleton<Configuration>
    {
        [SerializeField] string _APIServiceEndPoint = "http://localhost:5000/";
        [SerializeField] string _authServiceEndPoint = "http://localhost:5000/";
        [SerializeField] bool _isTestMode = true;

        /// <summary>
        /// These setters take effect only before Start; after it, assignments are silently dropped,
        /// since ProxySettings already holds the copied values.
        /// </summary>
        public string APIServiceEndPoint { get { return _APIServiceEndPoint; } set { if (_isDesignMode) _APIServiceEndPoint = value; } }
        public string AuthServiceEndPoint { get { return _authServiceEndPoint; } set { if (_isDesignMode) _authServiceEndPoint = value; } }
        public bool IsTestMode { get { return _isTestMode; } set { if (_isDesignMode) _isTestMode = value; } }

        bool _isDesignMode = true;

        void Start()
        {
            // Cleared first so the property setters stop writing once the values have been
            // published.
            _isDesignMode = false;

            if (_isTestMode) Debug.Log($"Test Mode (Start: {System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")})");

            Singleton<ProxySettings>.Instance.AccessType = AccessType.ODLite;
            Singleton<ProxySettings>.Instance.APIServiceEndPoint = _APIServiceEndPoint;
            Singleton<ProxySettings>.Instance.AuthServiceEndPoint = _authServiceEndPoint;
            Singleton<ProxySettings>.Instance.IsTestMode = _isTestMode;
        }
    }
}
