/*
 * Data contracts for the ODLite user endpoints: the profile returned by GetUserInfo, and the
 * receipt-check request and result. ReceiptCheckResponse turns the server's
 * ReceiptCheckResponseType into IsSuccess and an ErrorType in Eval. GetUserInfoResponse adds no
 * evaluation of its own.
 */
using Newtonsoft.Json;
using OBRANOR.Mobile.API.Common;
using OBRANOR.Mobile.Framework.Net.Web;

namespace OBRANOR.Mobile.API.ODLite.Services.User
{
    /// <summary>
    /// The JSON names match the property names. The test service does not set IsPromotionPeriod, so
    /// it stays false there.
    /// </summary>
    public class UserInfo
    {
        [JsonProperty("Id")]
        public string Id { get; set; }  

        [JsonProperty("Name")]
        public string Name { get; set; }

        [JsonProperty("Office")]
        public string Office { get; set; }

        [JsonProperty("EmailAddress")]
        public string EmailAddress { get; set; }

        [JsonProperty("IsAvailable")]
        public bool IsAvailable { get; set; }

        [JsonProperty("IsPromotionPeriod")]
        public bool IsPromotionPeriod { get; set; }
    }

    public class GetUserInfoResponse : Response<UserInfo>
    {
        public GetUserInfoResponse(WebResponseMessage webResponseMessage) : base(webResponseMessage) { }

        /// <summary>
        /// Empty override: success or failure is left entirely to whatever the base Response sets.
        /// </summary>
        protected override void Eval()
        {
        }
    }

    /// <summary>
    /// It has no JsonProperty attributes, so serialization uses the property names as written.
    /// </summary>
    public class ReceiptCheckRequest
    {
        public string Receipt { get; set; }
    }
    
    public class ReceiptCheckInfo
    {
        public string Id { get; set; }
        public ReceiptCheckResponseType ResponseType { get; set; }
        public System.DateTime ExpireDate { get; set; }
        public bool IsEnabled { get; set; }
    }
    
    public class ReceiptCheckResponse : Response<ReceiptCheckInfo>
    {
        public ReceiptCheckResponse(WebResponseMessage webResponseMessage) : base(webResponseMessage) { }

        /// <summary>
        /// Only an OK status is inspected; on any other status, IsSuccess and Error keep the values
        /// the base class gave them.
        /// </summary>
        protected override void Eval()
        {
            if(StatusCode == WebStatusCode.OK)
            {
                 var info = Content;
                 
                 // Valid is the only success; every other type sets IsSuccess to false and picks
                 // an error.
                 if(info.ResponseType == ReceiptCheckResponseType.Valid)
                 {
                     IsSuccess = true;
                 }
                 else
                 {
                     IsSuccess = false;
                     
                     switch (info.ResponseType)
                     {
                        // Each listed case maps a ReceiptCheckResponseType to the ErrorType with
                        // the same suffix; for example, SubscriptionExpired maps to
                        // OL_US_ReceiptCheck_SubscriptionExpired.
                        case ReceiptCheckResponseType.AppStoreCouldNotRead: Error.Type = ErrorType.OL_US_ReceiptCheck_AppStoreCouldNotRead; break;
                        case ReceiptCheckResponseType.ReceiptDataWasMalformOrMissing: Error.Type = ErrorType.OL_US_ReceiptCheck_ReceiptDataWasMalformOrMissing; break;
                        case ReceiptCheckResponseType.ReceiptCouldNotAuthenticated: Error.Type = ErrorType.OL_US_ReceiptCheck_ReceiptCouldNotAuthenticated; break;
                        case ReceiptCheckResponseType.SharedSecretDoesNotMatch: Error.Type = ErrorType.OL_US_ReceiptCheck_SharedSecretDoesNotMatch; break;
                        case ReceiptCheckResponseType.ReceiptServerNotAvailable: Error.Type = ErrorType.OL_US_ReceiptCheck_ReceiptServerNotAvailable; break;
                        case ReceiptCheckResponseType.SubscriptionExpired: Error.Type = ErrorType.OL_US_ReceiptCheck_SubscriptionExpired; break;
                        case ReceiptCheckResponseType.SentFromTestEnvironment: Error.Type = ErrorType.OL_US_ReceiptCheck_SentFromTestEnvironment; break;
                        case ReceiptCheckResponseType.SentFromProductionEnvironment: Error.Type = ErrorType.OL_US_ReceiptCheck_SentFromProductionEnvironment; break;
                        case ReceiptCheckResponseType.ReceiptNotBeAuthorized: Error.Type = ErrorType.OL_US_ReceiptCheck_ReceiptNotBeAuthorized; break;
                        case ReceiptCheckResponseType.InternalDataAccessError: Error.Type = ErrorType.OL_US_ReceiptCheck_InternalDataAccessError; break;
                        // UserNotLoggedIn, IdUnavailable and any value not listed above all share
                        // the default branch, which assigns OL_US_ReceiptCheck_Valid.
                        case ReceiptCheckResponseType.UserNotLoggedIn: 
                        case ReceiptCheckResponseType.IdUnavailable:
                        default: Error.Type = ErrorType.OL_US_ReceiptCheck_Valid; break;
                     }
                 }
            }
        }
    }
}
