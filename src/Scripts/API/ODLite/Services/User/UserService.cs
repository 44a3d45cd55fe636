/*
 * The network-backed IUserService for ODLite: the profile is fetched with a GET and the receipt
 * check is sent as a POST through WebClientProxyHelper, each returning the typed response.
 */
using System;
using UniRx;
using Newtonsoft.Json;
using OBRANOR.Mobile.API.Common;

namespace OBRANOR.Mobile.API.ODLite.Services.User
{
    public class UserService : IUserService
    {
        public IObservable<GetUserInfoResponse> GetUserInfo()
        {
            return WebClientProxyHelper.Get<GetUserInfoResponse>("api/odlite/me");
        }

        public IObservable<ReceiptCheckResponse> ReceiptCheck(ReceiptCheckRequest receiptCheckRequest)
        {
            return WebClientProxyHelper.Post<ReceiptCheckRequest, ReceiptCheckResponse>("api/odlite/me/receipt", receiptCheckRequest);
        }
    }
}
