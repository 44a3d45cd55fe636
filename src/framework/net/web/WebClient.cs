/*
 * Wraps UnityWebRequest in UniRx observables for JSON-style HTTP calls. Each verb helper stamps
 * the method and a Content-Type header, then calls Send. Send turns the _Send coroutine into an
 * observable. _Send builds the UnityWebRequest from the message, waits for it, converts the result
 * into a WebResponseMessage, and emits that single value before completing. BaseUri, when set, is
 * the root for relative request URIs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using UniRx;

namespace OBRANOR.Mobile.Framework.Net.Web
{
    /// <summary>Represents a common web http request in Unity3D platform.</summary>
    public class WebClient
    {
        /// <summary>
        /// When non-null, relative RequestUri values are resolved against it. A base path "/api/"
        /// plus "users" gives "/api/users", while "/api" without a trailing slash replaces the last
        /// segment and gives "/users".
        /// </summary>
        private Uri _baseUri;

        /// <summary>Gets or sets a base uri of server api.</summary>
        public Uri BaseUri { get { return _baseUri; } set { _baseUri = value; } }

        /// <summary>Verb http GET.</summary>
        public IObservable<WebResponseMessage> Get(WebRequestMessage webRequestMessage)
        {
            // The verb helpers only set Method and the header; the UnityWebRequest is built later
            // in _UnityWebRequest.
            webRequestMessage.Method = WebMethod.Get;
            webRequestMessage.Headers.Add("Content-Type", "application/json;charset=UTF-8");
            return this.Send(webRequestMessage);
        }
        /// <summary>Verb http POST.</summary>
        public IObservable<WebResponseMessage> Post(WebRequestMessage webRequestMessage)
        {
            webRequestMessage.Method = WebMethod.Post;
            webRequestMessage.Headers.Add("Content-Type", "application/json;charset=UTF-8");
            return this.Send(webRequestMessage);
        }
        /// <summary>Verb http PUT.</summary>
        public IObservable<WebResponseMessage> Put(WebRequestMessage webRequestMessage)
        {
            webRequestMessage.Method = WebMethod.Put;
            webRequestMessage.Headers.Add("Content-Type", "application/json;charset=UTF-8");
            return this.Send(webRequestMessage);
        }
        /// <summary>Verb http DELETE.</summary>
        public IObservable<WebResponseMessage> Delete(WebRequestMessage webRequestMessage)
        {
            webRequestMessage.Method = WebMethod.Delete;
            webRequestMessage.Headers.Add("Content-Type", "application/json;charset=UTF-8");
            return this.Send(webRequestMessage);
        }
        /// <summary>Verb http HEAD.</summary>
        public IObservable<WebResponseMessage> Head(WebRequestMessage webRequestMessage)
        {
            webRequestMessage.Method = WebMethod.Head;
            webRequestMessage.Headers.Add("Content-Type", "application/json;charset=UTF-8");
            return this.Send(webRequestMessage);
        }

        /// <summary>Web http request.</summary>
        /// <param name="webRequestMessage">Web request message.</param>
        /// <returns>Return a web response message.</returns>
        public IObservable<WebResponseMessage> Send(WebRequestMessage webRequestMessage)
        {
            webRequestMessage.Headers.Add("Content-Type", "application/json;charset=UTF-8");
            // FromCoroutine gives a cold observable: the coroutine, and so the request, starts for
            // each subscription, and nothing is sent until someone subscribes.
            return UniRx.Observable.FromCoroutine<WebResponseMessage>(
                    (observer) => this._Send(observer, webRequestMessage));
        }

        private IEnumerator _Send(IObserver<WebResponseMessage> observer, WebRequestMessage webRequestMessage)
        {
            var tmpUnityWebRequest = this._UnityWebRequest(webRequestMessage);

            // The coroutine is suspended here until Unity finishes the request, whether it
            // succeeds or fails.
            yield return tmpUnityWebRequest.SendWebRequest();

            var webResponseMessage = this._WebResponseMessage(tmpUnityWebRequest);

            // Exactly one value is emitted, then completion. Transport failures arrive as IsError
            // on that value rather than through OnError.
            observer.OnNext(webResponseMessage);
            observer.OnCompleted();
        }

        private UnityWebRequest _UnityWebRequest(WebRequestMessage webRequestMessage)
        {
            // Without a base URI, RequestUri must be absolute for the Uri constructor to accept
            // it.
            Uri tmpUri = (this._baseUri != null)
                ? new Uri(this._baseUri, webRequestMessage.RequestUri) : new Uri(webRequestMessage.RequestUri);

            var tmpUnityWebRequest = new UnityWebRequest();
            tmpUnityWebRequest.url = tmpUri.AbsoluteUri;

            // Only POST and PUT upload a body, taken from Content.Read(). HEAD gets no download
            // handler, so its response body ends up as an empty array.
            switch (webRequestMessage.Method)
            {
                case WebMethod.Get:
                    tmpUnityWebRequest.method = UnityWebRequest.kHttpVerbGET;
                    tmpUnityWebRequest.downloadHandler = new DownloadHandlerBuffer();
                    break;
                case WebMethod.Post:
                    tmpUnityWebRequest.method = UnityWebRequest.kHttpVerbPOST;
                    tmpUnityWebRequest.uploadHandler = new UploadHandlerRaw(webRequestMessage.Content.Read());
                    tmpUnityWebRequest.downloadHandler = new DownloadHandlerBuffer();
                    break;
                case WebMethod.Put:
                    tmpUnityWebRequest.method = UnityWebRequest.kHttpVerbPUT;
                    tmpUnityWebRequest.uploadHandler = new UploadHandlerRaw(webRequestMessage.Content.Read());
                    tmpUnityWebRequest.downloadHandler = new DownloadHandlerBuffer();
                    break;
                case WebMethod.Delete:
                    tmpUnityWebRequest.method = UnityWebRequest.kHttpVerbDELETE;
                    tmpUnityWebRequest.downloadHandler = new DownloadHandlerBuffer();
                    break;
                case WebMethod.Head:
                    tmpUnityWebRequest.method = UnityWebRequest.kHttpVerbHEAD;
                    break;
            }

            // Every request header, including Content-Type, is copied onto the UnityWebRequest
            // after the method and handlers are set.
            foreach (KeyValuePair<string, string> header in webRequestMessage.Headers)
            {
                tmpUnityWebRequest.SetRequestHeader(header.Key, header.Value);
            }

            return tmpUnityWebRequest;
        }

        private WebResponseMessage _WebResponseMessage(UnityWebRequest unityWebRequest)
        {
            var webResponseMessage = new WebResponseMessage();

            var headers = unityWebRequest.GetResponseHeaders();

            // Only a connection error sets IsError. HTTP error statuses such as 404 come back as
            // normal responses carrying their StatusCode, headers and body.
            if (unityWebRequest.result == UnityWebRequest.Result.ConnectionError)
            {
                webResponseMessage.IsError = true;
                webResponseMessage.ErrorMessage = unityWebRequest.error;
            }
            else
            {
                // Response headers are copied only when Unity returns a header dictionary.
                if (headers != null)
                {
                    foreach (KeyValuePair<string, string> header in unityWebRequest.GetResponseHeaders())
                    {
                        webResponseMessage.Headers.Add(header.Key, header.Value);
                    }
                }

                // Enum.ToObject keeps the numeric code even if WebStatusCode has no member for it,
                // so 418 stays 418.
                webResponseMessage.StatusCode = (WebStatusCode)Enum.ToObject(typeof(WebStatusCode), unityWebRequest.responseCode);

                // Falls back to an empty array, because WebContent.Set throws on null.
                byte[] bytes = (unityWebRequest.downloadHandler != null && unityWebRequest.downloadHandler.data != null)
                    ? unityWebRequest.downloadHandler.data : new byte[0];

                webResponseMessage.Content.Set(bytes);
            }

            return webResponseMessage;
        }
    }
}
