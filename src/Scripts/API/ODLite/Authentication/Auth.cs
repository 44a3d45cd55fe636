/*
 * Gives the ODLite login and logout calls a single entry point. When Configuration reports test
 * mode, each call returns an already-completed observable holding a response with only an OK
 * status. Otherwise it forwards to AuthProxy, so callers subscribe the same way in both modes.
 */
using System;
using UniRx;
using OBRANOR.Mobile.API.ServiceProxy;
using OBRANOR.Mobile.API.Common.Authentication;
using OBRANOR.Mobile.Framework.Net.Web;

namespace OBRANOR.Mobile.API.ODLite
{
    public class Auth
    {
        /// <summary>
        /// Id and password reach only the AccessType.ODLite proxy call; test mode ignores them and
        /// makes no network request.
        /// </summary>
        public static IObservable<LoginResponse> Login(string id, string password)
        {
            IObservable<LoginResponse> observable = null;
            
            if (IsTestMode == true)
            {
                var webResponseMessage = new WebResponseMessage() { StatusCode = WebStatusCode.OK, };

                observable = Observable.Return(new LoginResponse(webResponseMessage));
            }
            else
            {
                observable = AuthProxy.Login(AccessType.ODLite, id, password);
            }

            return observable;
        }

        public static IObservable<LogoutResponse> Logout()
        {
            IObservable<LogoutResponse> observable = null;
            
            if (IsTestMode == true)
            {
                var webResponseMessage = new WebResponseMessage() { StatusCode = WebStatusCode.OK, };

                observable = Observable.Return(new LogoutResponse(webResponseMessage));
            }
            else
            {
                observable = AuthProxy.Logout();
            }

            return observable;
        }

        /// <summary>
        /// Read on every call, so it reflects whatever Configuration holds at that moment.
        /// </summary>
        static bool IsTestMode => Configuration.Instance.IsTestMode;
    }
}
