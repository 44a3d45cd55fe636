/*
 * Lists the error kinds a response can carry, with general failures first and then call-specific
 * ones grouped by prefix; default(ErrorType) is None. Later members take consecutive numbers in
 * declaration order, so inserting one renumbers every member after it, although matching the
 * server goes by name.
 */
namespace OBRANOR.Mobile.API.Common
{
	/// <summary>
	/// 에러 타입 (서버 응답 {"code"}의 이름과 같음)
	/// </summary>
	public enum ErrorType
	{
		None = 0,

		SystemError,
		Unauthorized,
		Timeout,
		InternalServerError,
		ServiceUnavailable,
		ServiceEnvironmentFault,
		LoginFail,
		LogoutFail,

		L_OS_GetOrderInfo_NotFound,
		L_OS_GetOrderInfos_NotFound,
		L_OS_GetAttachedFiles_NotFound,
		L_OS_GetAttachedFiles_MismatchStatus,
		L_LS_RegisterDevice_InvalidCouponCode,
		L_LS_RegisterDevice_AlreadyRegisteredCouponCode,

		OL_US_ReceiptCheck_Valid,
		OL_US_ReceiptCheck_AppStoreCouldNotRead,
		OL_US_ReceiptCheck_ReceiptDataWasMalformOrMissing,
		OL_US_ReceiptCheck_ReceiptCouldNotAuthenticated,
		OL_US_ReceiptCheck_SharedSecretDoesNotMatch,
		OL_US_ReceiptCheck_ReceiptServerNotAvailable,
		OL_US_ReceiptCheck_SubscriptionExpired,
		OL_US_ReceiptCheck_SentFromTestEnvironment,
		OL_US_ReceiptCheck_SentFromProductionEnvironment,
		OL_US_ReceiptCheck_ReceiptNotBeAuthorized,
		OL_US_ReceiptCheck_InternalDataAccessError
	}
}
