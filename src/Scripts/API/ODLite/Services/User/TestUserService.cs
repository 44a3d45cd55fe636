/*
 * The offline IUserService used in test mode. Each call builds an OK WebResponseMessage, stores
 * fixed sample data as its content, and wraps it in the typed response with Observable.Return. The
 * result emits once and completes without any network access.
 */
using System;
using System.Collections.Generic;
using UniRx;
using OBRANOR.Mobile.API.Common;
using OBRANOR.Mobile.Framework.Net.Web;

namespace OBRANOR.Mobile.API.ODLite.Services.User
{
    internal class TestUserService : IUserService
    {
        public IObservable<GetUserInfoResponse> GetUserInfo()
        {
            var webResponseMessage = new WebResponseMessage() { StatusCode = WebStatusCode.OK, };

            // IsPromotionPeriod is left unset, so the sample user reads as not being in a
            // promotion period.
            webResponseMessage.Content.SetAs(new UserInfo()
            {
                Id = "test.user@sample.example",
                Name = "Test User",
                EmailAddress = "test.user@sample.example",
                Office = "Sample Clinic",
                IsAvailable = true,
            });

            return Observable.Return(new GetUserInfoResponse(webResponseMessage));
        }

        /// <summary>
        /// The request argument is ignored; the same two records are returned on every call.
        /// </summary>
        public IObservable<ReceiptCheckResponse> ReceiptCheck(ReceiptCheckRequest receiptCheckRequest)
        {
            var webResponseMessage = new WebResponseMessage() { StatusCode = WebStatusCode.OK, };
            
            var list = new List<ReceiptCheckInfo>();
            
            // The first sample entry is disabled and the second enabled. Neither sets
            // ResponseType, so it stays at its enum default.
            list.Add(
                new ReceiptCheckInfo()
                {
                    Id = "rQZN2moAtEOU8xcdPAc+NQ==",
                    ExpireDate = System.DateTime.Parse("2017-12-01"),
                    IsEnabled = false,
                }
                );
                
            list.Add(
                new ReceiptCheckInfo()
                {
                    Id = "g1wu3B+HYUK26anYC/6L7w==",
                    ExpireDate = System.DateTime.Parse("2018-03-01"),
                    IsEnabled = true,
                }
                );
            
            webResponseMessage.Content.SetAs(list);

            return Observable.Return(new ReceiptCheckResponse(webResponseMessage));
        }
    }
}
