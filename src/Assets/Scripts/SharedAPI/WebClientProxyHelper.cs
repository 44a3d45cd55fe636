/*
 * Builds a WebRequestMessage from a URI, a method and an optional body, and hands it to
 * WebClientProxy. Each WebResponseMessage the observable emits is then turned into TRes by
 * reflection. Requests with a body get it through Content.SetAs; Get and the body-less Send carry
 * none.
 */
using System;
using OBRANOR.Mobile.API.ServiceProxy;
using OBRANOR.Mobile.Framework.Net.Web;
using UniRx;

namespace OBRANOR.Mobile.API.Common
{
	/// <summary>
	/// WebClientProxy(기본 URL, API 키, 401 갱신)를 응답 타입으로 감싼다.
	/// </summary>
	public static class WebClientProxyHelper
	{
		public static IObservable<TRes> Get<TRes>(string uri)
		{
			return WebClientProxy.Get(new WebRequestMessage() { RequestUri = uri }).Select(_Response<TRes>);
		}

		public static IObservable<TRes> Post<TReq, TRes>(string uri, TReq body)
			where TReq : class
		{
			return WebClientProxy.Post(_Request(WebMethod.Post, uri, body)).Select(_Response<TRes>);
		}

		public static IObservable<TRes> Send<TReq, TRes>(WebMethod method, string uri, TReq body)
			where TReq : class
		{
			return WebClientProxy.Send(_Request(method, uri, body)).Select(_Response<TRes>);
		}

		public static IObservable<TRes> Send<TRes>(WebMethod method, string uri)
		{
			return WebClientProxy.Send(new WebRequestMessage() { RequestUri = uri, Method = method }).Select(_Response<TRes>);
		}

		static WebRequestMessage _Request<TReq>(WebMethod method, string uri, TReq body)
			where TReq : class
		{
			var webRequestMessage = new WebRequestMessage() { RequestUri = uri, Method = method };

			webRequestMessage.Content.SetAs<TReq>(body);

			return webRequestMessage;
		}

		static TRes _Response<TRes>(WebResponseMessage webResponseMessage)
		{
			// TRes needs a public constructor that takes a WebResponseMessage, as each Response
			// subclass shown has; without one, CreateInstance throws MissingMethodException when
			// the response arrives.
			return (TRes)Activator.CreateInstance(typeof(TRes), webResponseMessage);
		}
	}
}
