/*
 * Fetches app metadata for an access type and platform from the API service and wraps the raw
 * reply in a GetAppMetaInfoResponse.
 */
using OBRANOR.Mobile.API.Common.Utility;
using OBRANOR.Mobile.Framework;
using OBRANOR.Mobile.Framework.Net.Web;
using System;
using UniRx;

namespace OBRANOR.Mobile.API.ServiceProxy
{
    class UtilityProxy
    {
        public static IObservable<GetAppMetaInfoResponse> GetAppMetaInfo(AccessType accessType, string platform = "IOS")
        {
            var client = new WebClient();

            // EndPoint
            client.BaseUri = new Uri(Singleton<ProxySettings>.Instance.APIServiceEndPoint);

            WebRequestMessage requestMessage = new WebRequestMessage();
            // The enum name fills the path; for example, ODLite with the default platform gives
            // api/meta/app/ODLite?platform=IOS.
            requestMessage.RequestUri = string.Format("api/meta/app/{0}?platform={1}", Enum.GetName(typeof(AccessType), accessType), platform);
            requestMessage.Method = WebMethod.Get;

            return client.Get(requestMessage)
                         .SelectMany(webResponseMessage =>
                         {
                             // Every reply, errors included, is wrapped without a status check.
                             return Observable.Return(new GetAppMetaInfoResponse(webResponseMessage));
                         });
        }
    }
}
