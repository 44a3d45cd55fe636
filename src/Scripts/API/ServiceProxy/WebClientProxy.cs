/*
 * Sends REST calls to the configured API service endpoint and recovers automatically when the API
 * key has expired. Each static method builds a fresh WebAPIClient, whose base URI comes from
 * ProxySettings. That client sets the HTTP method, attaches the stored access token and sends the
 * request. When a non-error response comes back Unauthorized, it refreshes the tokens, fetches a
 * new API key and resends the original request once. All token state lives in the
 * AuthenticationSettings singleton, which this code both reads and overwrites.
 */
using System;
using UniRx;
using OBRANOR.Mobile.Framework;
using OBRANOR.Mobile.Framework.Net.Web;
using OBRANOR.Mobile.API.ServiceProxy.Authentication;

using Newtonsoft.Json.Linq;

namespace OBRANOR.Mobile.API.ServiceProxy
{
    internal class WebClientProxy
    {
        public static IObservable<WebResponseMessage> Get(WebRequestMessage webRequestMessage)
        {
            return _WebAPIClient().Get(webRequestMessage);
        }

        public static IObservable<WebResponseMessage> Post(WebRequestMessage webRequestMessage)
        {
            return _WebAPIClient().Post(webRequestMessage);
        }

        public static IObservable<WebResponseMessage> Put(WebRequestMessage webRequestMessage)
        {
            return _WebAPIClient().Put(webRequestMessage);
        }

        public static IObservable<WebResponseMessage> Delete(WebRequestMessage webRequestMessage)
        {
            return _WebAPIClient().Delete(webRequestMessage);
        }

        public static IObservable<WebResponseMessage> Head(WebRequestMessage webRequestMessage)
        {
            return _WebAPIClient().Head(webRequestMessage);
        }

        public static IObservable<WebResponseMessage> Send(WebRequestMessage webRequestMessage)
        {
            return _WebAPIClient().Send(webRequestMessage);
        }
        /// <summary>
        /// A new client is built on every call, so the endpoint setting is read again for each
        /// request rather than captured once.
        /// </summary>
        static WebAPIClient _WebAPIClient() => new WebAPIClient() { BaseUri = new Uri(Singleton<ProxySettings>.Instance.APIServiceEndPoint) };

        class WebAPIClient
        {
            private Uri _baseUri;

            public WebAPIClient()
            {

            }

            public Uri BaseUri { get { return _baseUri; } set { _baseUri = value; } }

            /// <summary>
            /// Each verb method overwrites Method on the caller's own message object before sending
            /// it.
            /// </summary>
            public IObservable<WebResponseMessage> Get(WebRequestMessage webRequestMessage)
            {
                webRequestMessage.Method = WebMethod.Get;
                return _Send(webRequestMessage);
            }

            public IObservable<WebResponseMessage> Post(WebRequestMessage webRequestMessage)
            {
                webRequestMessage.Method = WebMethod.Post;
                return _Send(webRequestMessage);
            }

            public IObservable<WebResponseMessage> Put(WebRequestMessage webRequestMessage)
            {
                webRequestMessage.Method = WebMethod.Put;
                return _Send(webRequestMessage);
            }

            public IObservable<WebResponseMessage> Delete(WebRequestMessage webRequestMessage)
            {
                webRequestMessage.Method = WebMethod.Delete;
                return _Send(webRequestMessage);
            }

            public IObservable<WebResponseMessage> Head(WebRequestMessage webRequestMessage)
            {
                webRequestMessage.Method = WebMethod.Head;
                return _Send(webRequestMessage);
            }

            /// <summary>
            /// Sends with whatever Method the caller already set on the message.
            /// </summary>
            public IObservable<WebResponseMessage> Send(WebRequestMessage webRequestMessage)
            {
                return _Send(webRequestMessage);
            }

            /// <summary>
            /// Only a successful transport result with status Unauthorized triggers the refresh
            /// path. Responses flagged IsError pass through unchanged, as do all other statuses.
            /// </summary>
            private IObservable<WebResponseMessage> _Send(WebRequestMessage webRequestMessage)
            {
                return _Process(webRequestMessage)
                    .SelectMany(webResponseMessage =>
                    {
                        return (webResponseMessage.IsError == false && webResponseMessage.StatusCode == WebStatusCode.Unauthorized) ? _Retry(webRequestMessage) : Observable.Return(webResponseMessage);
                    });
            }

            /// <summary>
            /// The access token is read at send time, not at construction, so the resend after a
            /// refresh picks up the new AccessToken.
            /// </summary>
            private IObservable<WebResponseMessage> _Process(WebRequestMessage webRequestMessage)
            {
                var apiKey = Singleton<AuthenticationSettings>.Instance.AccessToken;

                webRequestMessage.Headers.Add("X-API-KEY", $"{apiKey}");

                var webClient = new WebClient()
                {
                    BaseUri = BaseUri
                };

                return webClient.Send(webRequestMessage);
            }

            /// <summary>
            /// If refreshing fails, the caller receives the failing refresh or key response instead
            /// of the original Unauthorized response.
            /// </summary>
            private IObservable<WebResponseMessage> _Retry(WebRequestMessage webRequestMessage)
            {
                return _Refresh()
                    .SelectMany(webResponseMessage =>
                    {
                        // This calls _Process rather than _Send, so the resend is attempted at
                        // most once. A second Unauthorized is returned to the caller as is. The
                        // check relies on _GetAPIKey having normalised the status to OK or
                        // Unauthorized.
                        return (webResponseMessage.IsError == false && webResponseMessage.StatusCode == WebStatusCode.OK) ? _Process(webRequestMessage) : Observable.Return(webResponseMessage);
                    });
            }

            private IObservable<WebResponseMessage> _Refresh()
            {
                // The refresh body starts from a parameter chosen by the configured AccessType,
                // then carries the stored refresh token.
                var refreshParameter = AuthenticationUtility.GetRefreshParameter(Singleton<ProxySettings>.Instance.AccessType);

                refreshParameter.RefreshKey = Singleton<AuthenticationSettings>.Instance.RefreshToken;

                var webRequestMessage = new WebRequestMessage()
                {
                    RequestUri = "/api/auth/refresh"
                };

                webRequestMessage.Content.SetAs<RefreshParameter>(refreshParameter);

                var webClient = new WebClient()
                {
                    BaseUri = BaseUri
                };

                // On success, both the identity token and the refresh token are replaced from the
                // response. This must happen before _GetAPIKey, which sends the new identity token
                // as its X-ACCESS-KEY header.
                return webClient.Put(webRequestMessage)
                    .SelectMany(webResponseMessage =>
                    {
                        if (webResponseMessage.IsError == false && webResponseMessage.StatusCode == WebStatusCode.OK)
                        {
                            var json = JObject.Parse(webResponseMessage.Content.ReadAsString());

                            Singleton<AuthenticationSettings>.Instance.IdentityToken = json["AccessKey"]["Key"].Value<string>();

                            Singleton<AuthenticationSettings>.Instance.RefreshToken = json["RefreshKey"]["Key"].Value<string>();
                            
                            return _GetAPIKey();
                        }

                        // Any non-OK or error refresh response ends the chain here, and no key
                        // request is made.
                        return Observable.Return(webResponseMessage);
                    });
            }
            /// <summary>
            /// Exchanges the identity token for a new API key and stores it as AccessToken for the
            /// resend in _Retry.
            /// </summary>
            private IObservable<WebResponseMessage> _GetAPIKey()
            {
                var webRequestMessage = new WebRequestMessage()
                {
                    RequestUri = "api/auth/keys/APIKey",
                };

                webRequestMessage.Headers.Add("X-ACCESS-KEY", Singleton<AuthenticationSettings>.Instance.IdentityToken);
                webRequestMessage.Headers.Add("X-APP-TYPE", AuthenticationUtility.GetAppTypeString(Singleton<ProxySettings>.Instance.AccessType));

                var webClient = new WebClient()
                {
                    BaseUri = BaseUri
                };

                return webClient.Get(webRequestMessage).SelectMany(webResponseMessage =>
                {
                    if (webResponseMessage.IsError == false && webResponseMessage.StatusCode == WebStatusCode.OK)
                    {
                        var json = JObject.Parse(webResponseMessage.Content.ReadAsString());

                        // The key is read from the top-level "Key" property, unlike the nested
                        // "Key" properties in the refresh response.
                        Singleton<AuthenticationSettings>.Instance.AccessToken = json["Key"].Value<string>();

                        // The status is rewritten so that _Retry only has to distinguish OK from
                        // Unauthorized.
                        webResponseMessage.StatusCode = WebStatusCode.OK;
                    }
                    else
                    {
                        // Any other outcome is reported as Unauthorized. For example, an error
                        // response from the key endpoint keeps IsError set, so _Retry returns it
                        // rather than resending.
                        webResponseMessage.StatusCode = WebStatusCode.Unauthorized;
                    }

                    return Observable.Return(webResponseMessage);
                });
            }
        }
    }
}
