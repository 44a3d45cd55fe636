/*
 * Declares the ODLite user calls, which fetch user info and check a purchase receipt, each through
 * an observable.
 */
using System;

namespace OBRANOR.Mobile.API.ODLite.Services.User
{
    public interface IUserService
    {
        IObservable<GetUserInfoResponse> GetUserInfo();

        IObservable<ReceiptCheckResponse> ReceiptCheck(ReceiptCheckRequest receiptCheckRequest);
    }

    /// <summary>
    /// 영수증 확인 결과 (앞의 11개는 Apple verifyReceipt 상태 0, 21000, 21002-21008, 21010, 21100+)
    /// </summary>
    public enum ReceiptCheckResponseType
    {
        /// <summary>
        /// Members take their default values by position, from 0 here up to 12 for IdUnavailable,
        /// so SubscriptionExpired is 6 rather than an Apple status number.
        /// </summary>
        Valid,
        AppStoreCouldNotRead,
        ReceiptDataWasMalformOrMissing,
        ReceiptCouldNotAuthenticated,
        SharedSecretDoesNotMatch,
        ReceiptServerNotAvailable,
        SubscriptionExpired,
        SentFromTestEnvironment,
        SentFromProductionEnvironment,
        ReceiptNotBeAuthorized,
        InternalDataAccessError,
        UserNotLoggedIn,
        IdUnavailable
    }
}
