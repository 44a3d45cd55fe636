/*
 * Signs a user in and out against the auth service and keeps the resulting tokens in the shared
 * AuthenticationSettings singleton. Both Login overloads POST to the login endpoint. On a
 * successful reply they store the access and refresh keys as IdentityToken and RefreshToken, then
 * chain into _GetAPIKey, which sends that IdentityToken to fetch the key stored as AccessToken.
 * Logout sends IdentityToken and, on an OK reply, empties all three tokens. Every request targets
 * ProxySettings.AuthServiceEndPoint, which must already hold an absolute URI because new Uri
 * rejects an empty string.
 */
using Newtonsoft.Json.Linq;
using OBRANOR.Mobile.API.Common.Authentication;
using OBRANOR.Mobile.API.ServiceProxy.Authentication;
using OBRANOR.Mobile.Framework;
using OBRANOR.Mobile.Framework.Net.Web;
using System;
using UniRx;

namespace OBRANOR.Mobile.API.ServiceProxy
{
    /// <summary>
    /// 인증 API 서비스를 Proxying 합니다.
    /// </summary>
    class AuthProxy
    {
        /// <summary>
        /// Proxy Login Method
        /// </summary>
        /// <param name="accessType">프로젝트 접근유형</param>
        /// <param name="id">계정 ID</param>
        /// <param name="password">계정 Password</param>
        /// <returns></returns>
        public static IObservable<LoginResponse> Login(AccessType accessType, string id, string password)
        {
            var client = new WebClient();
            // The app type and other login fields come from the AccessType held in ProxySettings;
            // only Id and Password are filled in here from the arguments.
            var parameter = AuthenticationUtility.GetLoginParameter(Singleton<ProxySettings>.Instance.AccessType);
            parameter.Id = id;
            parameter.Password = password;

            var requestMessage = new WebRequestMessage();
            requestMessage.RequestUri = "/api/auth/login";
            requestMessage.Method = WebMethod.Post;
            // The filled parameter object becomes the POST body.
            requestMessage.Content.SetAs<LoginParameter>(parameter);

            //Auth Service EndPoint
            client.BaseUri = new Uri(Singleton<ProxySettings>.Instance.AuthServiceEndPoint);

            // A reply counts as success only when IsError is false and the status is exactly OK;
            // any other status takes the failure branch.
            return client.Post(requestMessage)
                         .SelectMany(webResponseMessage =>
                         {
                             //Request Success
                             if (webResponseMessage.IsError == false && webResponseMessage.StatusCode == WebStatusCode.OK)
                             {
                                 // The body is parsed with Json.NET; if the text is not JSON or
                                 // lacks AccessKey or RefreshKey, the lookups throw inside the
                                 // selector rather than yielding a LoginResponse.
                                 var response = JObject.Parse(webResponseMessage.Content.ReadAsString());

                                 // Both tokens must be stored before _GetAPIKey runs, because it
                                 // reads IdentityToken from the singleton for its X-ACCESS-KEY
                                 // header.
                                 Singleton<AuthenticationSettings>.Instance.IdentityToken = response["AccessKey"]["Key"].Value<string>();
                                 Singleton<AuthenticationSettings>.Instance.RefreshToken = response["RefreshKey"]["Key"].Value<string>();

                                 // On success the caller's LoginResponse comes from the API-key
                                 // call, so a login that passes here can still be reported as
                                 // Unauthorized if the key fetch fails.
                                 return _GetAPIKey();
                             }

                             // Failed login replies are wrapped as they are, and no token in
                             // AuthenticationSettings is changed.
                             return Observable.Return(new LoginResponse(webResponseMessage));
                         });
        }

        /// <summary>
        /// Proxy Login Method
        /// </summary>
        /// <param name="accessType">프로젝트 접근유형</param>
        /// <param name="sessionId">세션 ID</param>
        /// <returns></returns>
        public static IObservable<LoginResponse> Login(AccessType accessType, string sessionId)
        {
            var client = new WebClient();
            var parameter = AuthenticationUtility.GetLoginParameter(Singleton<ProxySettings>.Instance.AccessType);

            var requestMessage = new WebRequestMessage();
            // Session login puts the app type into the query string, using the ToString of
            // parameter.App.Type.
            requestMessage.RequestUri = $"/api/auth/login?appType={parameter.App.Type.ToString()}";
            // The session ID travels in the X-SESSION-KEY header; the body carries no Id or
            // Password because neither is set on this parameter.
            requestMessage.Headers.Add("X-SESSION-KEY", sessionId);
            requestMessage.Method = WebMethod.Post;
            requestMessage.Content.SetAs<LoginParameter>(parameter);

            //Auth Service EndPoint
            client.BaseUri = new Uri(Singleton<ProxySettings>.Instance.AuthServiceEndPoint);

            // The success test and token flow match the ID and password overload.
            return client.Post(requestMessage)
                         .SelectMany(webResponseMessage =>
                         {
                             //Request Success
                             if (webResponseMessage.IsError == false && webResponseMessage.StatusCode == WebStatusCode.OK)
                             {
                                 var response = JObject.Parse(webResponseMessage.Content.ReadAsString());

                                 Singleton<AuthenticationSettings>.Instance.IdentityToken = response["AccessKey"]["Key"].Value<string>();
                                 Singleton<AuthenticationSettings>.Instance.RefreshToken = response["RefreshKey"]["Key"].Value<string>();

                                 return _GetAPIKey();
                             }

                             return Observable.Return(new LoginResponse(webResponseMessage));
                         });
        }


        /// <summary>
        /// Proxy Logout Method
        /// </summary>
        /// <returns></returns>
        public static IObservable<LogoutResponse> Logout()
        {
            var client = new WebClient();
            var parameter = AuthenticationUtility.GetLogoutParameter(Singleton<ProxySettings>.Instance.AccessType);

            var requestMessage = new WebRequestMessage();
            requestMessage.RequestUri = "/api/auth/logout";
            // Logout identifies the session through headers: the app type and the IdentityToken
            // stored at login.
            requestMessage.Headers.Add("X-APP-TYPE", parameter.App.Type.ToString());
            requestMessage.Headers.Add("X-ACCESS-KEY", Singleton<AuthenticationSettings>.Instance.IdentityToken);
            requestMessage.Method = WebMethod.Put;
            requestMessage.Content.SetAs<LogoutParameter>(parameter);

            //Auth Service EndPoint
            client.BaseUri = new Uri(Singleton<ProxySettings>.Instance.AuthServiceEndPoint);

            // Unlike login, logout uses PUT and chains no second call.
            return client.Put(requestMessage)
                         .SelectMany(webResponseMessage =>
                         {
                             if (webResponseMessage.IsError == false && webResponseMessage.StatusCode == WebStatusCode.OK)
                             {
                                 // Tokens are cleared only on an OK reply; on failure they stay as
                                 // they were.
                                 Singleton<AuthenticationSettings>.Instance.IdentityToken = string.Empty;
                                 Singleton<AuthenticationSettings>.Instance.AccessToken = string.Empty;
                                 Singleton<AuthenticationSettings>.Instance.RefreshToken = string.Empty;
                             }

                             // A LogoutResponse is emitted in both cases, so callers must inspect
                             // it to learn whether the tokens were cleared.
                             return Observable.Return(new LogoutResponse(webResponseMessage));
                         });
        }


        /// <summary>
        /// Get APIKey
        /// </summary>
        /// <returns></returns>
        private static IObservable<LoginResponse> _GetAPIKey()
        {
            var requestMessage = new WebRequestMessage();
            requestMessage.RequestUri = "api/auth/keys/APIKey";
            requestMessage.Headers.Add("X-ACCESS-KEY", Singleton<AuthenticationSettings>.Instance.IdentityToken);
            // This app type header is built by AuthenticationUtility.GetAppTypeString from the
            // configured AccessType rather than from a login parameter.
            requestMessage.Headers.Add("X-APP-TYPE", AuthenticationUtility.GetAppTypeString(Singleton<ProxySettings>.Instance.AccessType));

            var client = new WebClient() { BaseUri = new Uri(Singleton<ProxySettings>.Instance.AuthServiceEndPoint) };

            return client.Get(requestMessage).SelectMany(webResponseMessage =>
            {
                if (webResponseMessage.IsError == false && webResponseMessage.StatusCode == WebStatusCode.OK)
                {
                    var response = JObject.Parse(webResponseMessage.Content.ReadAsString());

                    // The reply's top-level Key becomes AccessToken, the third token alongside
                    // IdentityToken and RefreshToken.
                    Singleton<AuthenticationSettings>.Instance.AccessToken = response["Key"].Value<string>();
                    webResponseMessage.StatusCode = WebStatusCode.OK;
                }
                else //업데이트 API Key 실패 로그인 실패로 간주
                {
                    // Any failure of this second call is rewritten to Unauthorized, so callers of
                    // Login see one failure code. For example, a 500 from the key endpoint reaches
                    // them as Unauthorized, with IsError left unchanged.
                    webResponseMessage.StatusCode = WebStatusCode.Unauthorized;
                }
                // The same response object, with its status possibly rewritten, is wrapped as the
                // login result.
                return Observable.Return(new LoginResponse(webResponseMessage));
            });

        }
    }

}
