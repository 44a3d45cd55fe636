/*
 * Holds the inspector-set endpoints and test-mode flag for the Lite client as a MonoSingleton. On
 * Start it copies them into the ProxySettings singleton along with AccessType.Lite. The public
 * setters only take effect before Start, so the values are fixed once the proxy layer has been
 * configured.
 */
using OBRANOR.Mobile.API.ServiceProxy;
using OBRANOR.Mobile.Framework;
using System;
using UnityEngine;

namespace OBRANOR.Mobile.API.Lite
{
	public class Configuration : MonoSingleton<Configuration>
	{
        [SerializeField]
        string _APIServiceEndPoint = "http://localhost:5000/";
        public string APIServiceEndPoint
        {
            get => _APIServiceEndPoint;
            set
            {
                if (_isDesignMode) { _APIServiceEndPoint = value; }
            }
        }

		[SerializeField]
		string _authServiceEndPoint = "http://localhost:5000/";
		public string AuthServiceEndPoint
		{
			get => _authServiceEndPoint;
			set
			{
				if( _isDesignMode ) { _authServiceEndPoint = value; }
			}
		}

        [SerializeField]
		bool _isTestMode = true;
		/// <summary>
		/// Not serialized, so it starts true in every run. Start clears it, which turns every
		/// setter in this class into a no-op.
		/// </summary>
		bool _isDesignMode = true;

		public bool IsTestMode
		{
			get => _isTestMode;
			set
			{
				if( _isDesignMode ) { _isTestMode = value; }
			}
		}

		new void Start()
		{
			_isDesignMode = false;

			if( _isTestMode )
			{
				Debug.Log( $"Test Mode (Start: {DateTime.Now.ToString( "yyyy-MM-dd HH:mm:ss" )})" );
			}

			Singleton<ProxySettings>.Instance.AccessType = AccessType.Lite;
            Singleton<ProxySettings>.Instance.APIServiceEndPoint = _APIServiceEndPoint;
            Singleton<ProxySettings>.Instance.AuthServiceEndPoint = _authServiceEndPoint;
			Singleton<ProxySettings>.Instance.IsTestMode = _isTestMode;
		}
	}
}
