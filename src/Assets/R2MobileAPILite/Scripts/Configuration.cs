/*
 * Unity singleton that holds the service endpoints and the test-mode flag, all editable in the
 * inspector. Its property setters take effect only until Start runs. Start then locks the values
 * and copies them into ProxySettings, so later assignments through the properties are silently
 * ignored.
 */
using System;
using UnityEngine;
using OBRANOR.Mobile.Framework;
using OBRANOR.Mobile.API.ServiceProxy;

namespace OBRANOR.Mobile.API.FGLite
{
	public class Configuration : MonoSingleton<Configuration>
	{
		#region [Variables]

		[SerializeField]
		string _APIServiceEndPoint = "http://localhost:5000/";

		[SerializeField]
		string _authServiceEndPoint = "http://localhost:5000/";

		[SerializeField]
		bool _isTestMode = true;

		/// <summary>
		/// True until Start runs; it is not serialized, so every instance begins unlocked.
		/// </summary>
		bool _isDesignMode = true;

		#endregion

		#region [Properties]

		public string APIServiceEndPoint
		{
			get
			{
				return _APIServiceEndPoint;
			}
			set
			{
				if (_isDesignMode)
				{
					_APIServiceEndPoint = value;
				}
			}
		}

		public string AuthServiceEndPoint
		{
			get
			{
				return _authServiceEndPoint;
			}
			set
			{
				if (_isDesignMode)
				{
					_authServiceEndPoint = value;
				}
			}
		}

		public bool IsTestMode
		{
			get
			{
				return _isTestMode;
			}
			set
			{
				if (_isDesignMode)
				{
					_isTestMode = value;
				}
			}
		}

		#endregion

		#region [Monobehavior Methods]

		void Start()
		{
			_isDesignMode = false;

			if (_isTestMode)
				Debug.Log(string.Format("Test Mode (Start: {0})", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
			
			// ProxySettings receives the values only once, here, so later edits to the serialized
			// fields do not reach it.
			ProxySettings.Instance.AccessType = AccessType.FGLite;
			ProxySettings.Instance.APIServiceEndPoint = _APIServiceEndPoint;
			ProxySettings.Instance.AuthServiceEndPoint = _authServiceEndPoint;
			ProxySettings.Instance.IsTestMode = _isTestMode;
		}
		#endregion
	}
}
