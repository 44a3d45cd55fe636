/*
 * Wraps the Lite API's auth, license, user and order calls in static methods that each start an
 * observable request, show or hide popup indicators, and hand the outcome to a caller-supplied
 * onNext callback. Each method that sends a request sets the shared IsRequestInProgress flag
 * before subscribing and clears it in both the response handler and the error handler, so callers
 * can poll it. A response with IsSuccess false goes through ResponseError, which turns the error
 * type into a warning or login popup tagged with the FunctionCode number. An exception raised by
 * the observable instead opens a SystemException warning with that number and the exception
 * message. onNext runs on every path, on failure usually with null, false or zero, and
 * GetOrderInfos chains a count request and a page request into one stream through the private
 * GetOrderFlow record.
 */
using OBRANOR.Mobile.API.Common;
using OBRANOR.Mobile.API.Common.Authentication;
using OBRANOR.Mobile.API.Common.Utility;
using OBRANOR.Mobile.API.Lite;
using OBRANOR.Mobile.API.Lite.Services;
using OBRANOR.Mobile.API.Lite.Services.License;
using OBRANOR.Mobile.API.Lite.Services.Order;
using OBRANOR.Mobile.API.Lite.Services.User;
using SysaTix.Content.Popup;
using SysaTix.Core.Defines;
using SysaTix.Core.Files;
using SysaTix.Core.Sceen;
using System;
using System.Collections.Generic;
using System.Text;
using UniRx;

namespace SysaTix.Core.RalsaBex
{
    /// <summary>
    /// RalsaBex 모듈 확장 (API 교환 동기화 기능 추가, 통신 실패 처리)
    /// </summary>
    public static class RalsaBexEX
    {
        #region Ennum
        /// <summary>
        /// RalsaBex 함수 코드 (에러 정보 표시용)
        /// </summary>
        public enum FunctionCode
        {
            /// <summary>
            /// 예외
            /// </summary>
            None,
            /// <summary>
            /// 앱 메타 정보 요청
            /// </summary>
            GetAppMetaInfo,
            /// <summary>
            /// 로그인 요청
            /// </summary>
            Login,
            /// <summary>
            /// 로그아웃 요청
            /// </summary>
            Logout,
            /// <summary>
            /// 디바이스 인증 정보 확인 요청
            /// </summary>
            CheckDeviceRegistered,
            /// <summary>
            /// 디바이스 인증 요청
            /// </summary>
            RegisterDevice,
            /// <summary>
            /// 유저 정보 요청
            /// </summary>
            GetUserInfo,
            /// <summary>
            /// 유저 오더 수량 정보 요청
            /// </summary>
            GetOrderCount,
            /// <summary>
            /// 유저 오더 상세 정보 요청
            /// </summary>
            GetOrderInfo,
            /// <summary>
            /// 유저 오더 목록 정보 요청
            /// </summary>
            GetOrderInfos,
            /// <summary>
            /// 첨부 파일 목록 정보 요청
            /// </summary>
            GetAttachedFiles,
            /// <summary>
            /// 오더 처리 요청
            /// </summary>
            OrderProcess,
            /// <summary>
            /// 로그 파일 첨부 요청 생성 요청
            /// </summary>
            RegisterAttachmentCandidates,
            /// <summary>
            /// 로그 취득 완료 요청
            /// </summary>
            NotifyAttachmentsUploadComplete,
        }

        /// <summary>
        /// 오더 정보 취득 요청하기 상세 Step 정보
        /// </summary>
        internal enum OrderStep
        {
            /// <summary>
            /// 오더 수량 취득
            /// </summary>
            GetCount,
            /// <summary>
            /// 오더 정보 취득
            /// </summary>
            GetInfos,
        }
        #endregion

        #region Class
        /// <summary>
        /// 오더 정보 취득 흐름 정보
        /// </summary>
        private class GetOrderFlow
        {
            /// <summary>
            /// Which request produced this record: GetCount only when the count request failed,
            /// GetInfos whenever the page request ran, whether it succeeded or not.
            /// </summary>
            public OrderStep Step;
            /// <summary>
            /// Success of the request named by Step; the subscriber branches on this first and uses
            /// Step only to choose the callback or the error code.
            /// </summary>
            public bool IsSuccess;
            /// <summary>
            /// Total order count from the count response; the GetInfos record copies it as well, so
            /// the page and the total reach onNext together.
            /// </summary>
            public int Count;
            /// <summary>
            /// Page of orders from the list response; it stays null in records built from the count
            /// response.
            /// </summary>
            public IEnumerable<OrderInfo> Value;
            /// <summary>
            /// Error of the request named by Step, handed to ResponseError when IsSuccess is false.
            /// </summary>
            public ErrorResponse Error;
        }
        #endregion

        #region Property
        /// <summary>
        /// API 요청 진행 중 여부
        /// </summary>
        public static bool IsRequestInProgress { get; private set; }
        #endregion

        #region Method
        /// <summary>
        /// 앱 메타 정보 요청하기
        /// </summary>
        /// <param name="onNext">요청 후 실행할 작업</param>
        public static void GetAppMetaInfo(Action<AppMetaInfo> onNext)
        {
            // No wait popup is opened here, so only the flag marks this request as running and the
            // caller decides what the user sees meanwhile.
            IsRequestInProgress = true;

            // API 메타 정보 요청
            OBRANOR.Mobile.API.Lite.Utility.GetAppMetaInfo()
                .Subscribe(metaInfoResponse =>
                {
                    // The flag is cleared before the callback runs, so code inside onNext that
                    // checks IsRequestInProgress already sees the request as finished.
                    IsRequestInProgress = false;
                    if (metaInfoResponse.IsSuccess)
                    {
                        // 완료
                        onNext?.Invoke(metaInfoResponse.Content);
                    }
                    else
                    {
                        // 에러 팝업
                        ResponseError(metaInfoResponse.Error, FunctionCode.GetAppMetaInfo);
                        // Callers receive null both for an error response and for an exception, so
                        // null means no usable meta info at all.
                        onNext?.Invoke(null);
                    }
                },
                e =>
                {
                    IsRequestInProgress = false;
                    // The exception path closes the wait popup even though the success path does
                    // not touch it.
                    UIPopupManager.Instance.WaitClose();
                    // Warning arguments are the FunctionCode number as text and the exception
                    // message; GetAppMetaInfo is 1, so the first argument here is "1".
                    UIPopupManager.Instance.WarningOpen(ErrorCode.SystemException_Version, new string[] { ((int)FunctionCode.GetAppMetaInfo).ToString(), e.Message });
                    onNext?.Invoke(null);
                });
        }

        /// <summary>
        /// 로그인 요청하기
        /// </summary>
        /// <param name="email">이메일</param>
        /// <param name="password">비밀번호</param>
        /// <param name="onNext">요청 후 실행할 작업</param>
        public static void Login(string email, string password, Action<bool> onNext)
        {
            // Null or empty email or password is rejected before any network call: no flag is set,
            // no wait popup opens, and the user sees a popup built from two language entries
            // separated by a blank line.
            if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password))
            {
                // 입력 정보 오류 팝업
                StringBuilder builder = new StringBuilder();
                builder.AppendLine(FileManager.Instance.GetLanguageData(91001));
                builder.AppendLine();
                builder.AppendLine(FileManager.Instance.GetLanguageData(91022));
                UIPopupManager.Instance.PopupOpen(PopupButtonType.CHECK, builder.ToString());
                // The callback still runs with false, so callers handle bad input the same way as
                // a failed login.
                onNext?.Invoke(false);
                return;
            }

            // Flag and wait popup are set together; every later path closes the popup again before
            // onNext runs.
            IsRequestInProgress = true;
            UIPopupManager.Instance.WaitOpen();

            // API 로그인 요청
            OBRANOR.Mobile.API.Lite.Auth.Login(email, password)
                .Subscribe(loginResponse =>
                {
                    IsRequestInProgress = false;
                    // The wait popup is closed before the result is examined, on both the success
                    // and the failure branch.
                    UIPopupManager.Instance.WaitClose();
                    // On success the credentials are stored through FileManager and SceneControl
                    // is marked logged in; the session-ID overload below sets the login state but
                    // stores nothing.
                    if (loginResponse.IsSuccess)
                    {
                        // 이메일, 패스워드 저장
                        FileManager.Instance.LoginInfoSave(email, password);

                        // 로그인 상태 설정
                        SceneControl.Instance.IsLogin = true;
                    }
                    else
                    {
                        // 에러 팝업
                        ResponseError(loginResponse.Error, FunctionCode.Login);
                    }

                    // 실패시 재시도 불필요 (로그인 실패)
                    onNext?.Invoke(loginResponse.IsSuccess);
                },
                e =>
                {
                    IsRequestInProgress = false;
                    UIPopupManager.Instance.WaitClose();
                    // Exceptions skip ResponseError and use the login-specific SystemException
                    // code, tagged with FunctionCode.Login, which is 2.
                    UIPopupManager.Instance.WarningOpen(ErrorCode.SystemException_Login, new string[] { ((int)FunctionCode.Login).ToString(), e.Message });
                    onNext?.Invoke(false);
                });
        }

        /// <summary>
        /// 로그인 요청하기 (자동 로그인)
        /// </summary>
        /// <param name="sessionID">세션 ID</param> 
        /// <param name="onNext">요청 후 실행할 작업</param>
        public static void Login(string sessionID, Action<bool> onNext)
        {
            // Same input-error popup and false result as the email overload, here triggered by a
            // null or empty session ID.
            if (string.IsNullOrEmpty(sessionID))
            {
                // 입력 정보 오류 팝업
                StringBuilder builder = new StringBuilder();
                builder.AppendLine(FileManager.Instance.GetLanguageData(91001));
                builder.AppendLine();
                builder.AppendLine(FileManager.Instance.GetLanguageData(91022));
                UIPopupManager.Instance.PopupOpen(PopupButtonType.CHECK, builder.ToString());
                onNext?.Invoke(false);
                return;
            }

            IsRequestInProgress = true;
            UIPopupManager.Instance.WaitOpen();

            // API 로그인 요청
            OBRANOR.Mobile.API.Lite.Auth.Login(sessionID)
                .Subscribe(loginResponse =>
                {
                    IsRequestInProgress = false;
                    UIPopupManager.Instance.WaitClose();
                    // Only the login state is set; unlike the email overload, no credentials are
                    // saved because only a session ID was passed.
                    if (loginResponse.IsSuccess)
                    {
                        // 로그인 상태 설정
                        SceneControl.Instance.IsLogin = true;
                    }
                    else
                    {
                        // 에러 팝업
                        ResponseError(loginResponse.Error, FunctionCode.Login);
                    }

                    // 실패시 재시도 불필요 (로그인 실패)
                    onNext?.Invoke(loginResponse.IsSuccess);
                },
                e =>
                {
                    IsRequestInProgress = false;
                    UIPopupManager.Instance.WaitClose();
                    // Both overloads report FunctionCode.Login, so the warning alone does not tell
                    // which overload raised it.
                    UIPopupManager.Instance.WarningOpen(ErrorCode.SystemException_Login, new string[] { ((int)FunctionCode.Login).ToString(), e.Message });
                    onNext?.Invoke(false);
                });
        }

        /// <summary>
        /// 로그아웃 요청하기
        /// </summary>
        /// <param name="onNext">요청 후 실행할 작업</param>
        public static void Logout(Action<bool> onNext)
        {
            // No check of the current login state: the logout request is sent whatever
            // SceneControl.IsLogin holds.
            IsRequestInProgress = true;
            UIPopupManager.Instance.WaitOpen();

            // API 로그아웃 요청
            OBRANOR.Mobile.API.Lite.Auth.Logout()
                .Subscribe(logoutResponse =>
                {
                    IsRequestInProgress = false;
                    UIPopupManager.Instance.WaitClose();
                    // Only a successful logout clears the login flag, user ID and nickname; on an
                    // error response the local session state stays as it was.
                    if (logoutResponse.IsSuccess)
                    {
                        // 로그인 상태 설정
                        SceneControl.Instance.IsLogin = false;

                        // 로그인 정보 제거
                        SceneControl.Instance.UserID = string.Empty;
                        // UserID and NickName are the fields GetUserInfo fills, so after logout
                        // they stay empty until the next successful GetUserInfo.
                        SceneControl.Instance.NickName = string.Empty;
                    }
                    else
                    {
                        // 에러 팝업
                        ResponseError(logoutResponse.Error, FunctionCode.Logout);
                    }

                    onNext?.Invoke(logoutResponse.IsSuccess);
                },
                e =>
                {
                    IsRequestInProgress = false;
                    UIPopupManager.Instance.WaitClose();
                    // The exception path also leaves the login state untouched and tags the
                    // warning with FunctionCode.Logout, which is 3.
                    UIPopupManager.Instance.WarningOpen(ErrorCode.SystemException_Logout, new string[] { ((int)FunctionCode.Logout).ToString(), e.Message });
                    onNext?.Invoke(false);
                });
        }

        /// <summary>
        /// 디바이스 등록 확인하기
        /// </summary>
        /// <param name="onNext">요청 후 실행할 작업</param>
        public static void CheckDeviceRegistered(Action<CheckDeviceRegisteredResult> onNext)
        {
            IsRequestInProgress = true;
            UIPopupManager.Instance.WaitOpen();

            // Device identity is the email held by FileManager plus SceneControl's device
            // identifier; RegisterDevice builds the same pair and adds a coupon code.
            IdentifyInfo deviceInfo = new IdentifyInfo()
            {
                UserId = FileManager.Instance.GetLoginEMail, // 디바이스 바인딩에 사용되는 메일
                DeviceId = SceneControl.Instance.DeviceUniqueIdentifier
            };

            // API 인증 확인 요청
            OBRANOR.Mobile.API.Lite.Services.ServiceFactory.GetLicenseService().CheckDeviceRegistered(deviceInfo)
                .Subscribe(deviceRegisteredResponse =>
                {
                    IsRequestInProgress = false;
                    UIPopupManager.Instance.WaitClose();
                    if (!deviceRegisteredResponse.IsSuccess)
                    {
                        // 에러 팝업
                        ResponseError(deviceRegisteredResponse.Error, FunctionCode.CheckDeviceRegistered);
                    }

                    // This callback runs after an error response too, with the result read from
                    // the response content rather than null; null is passed only from the
                    // exception path.
                    onNext?.Invoke(deviceRegisteredResponse.Content.Result);
                },
                e =>
                {
                    IsRequestInProgress = false;
                    UIPopupManager.Instance.WaitClose();
                    UIPopupManager.Instance.WarningOpen(ErrorCode.SystemException_CheckDeviceRegistered, new string[] { ((int)FunctionCode.CheckDeviceRegistered).ToString(), e.Message });
                    onNext?.Invoke(null);
                });
        }

        /// <summary>
        /// 디바이스 인증하기
        /// </summary>
        /// <param name="couponCode">쿠폰 코드</param>
        /// <param name="onNext">요청 후 실행할 작업</param>
        public static void RegisterDevice(string couponCode, Action<RegisterDeviceResult> onNext)
        {
            IsRequestInProgress = true;
            UIPopupManager.Instance.WaitOpen();

            // The coupon code is passed as given with no empty check here; invalid or already
            // registered codes come back as error responses that ResponseError maps to their own
            // coupon warnings.
            RegisterDeviceInfo deviceInfo = new RegisterDeviceInfo()
            {
                UserId = FileManager.Instance.GetLoginEMail, // 디바이스 바인딩에 사용되는 메일
                DeviceId = SceneControl.Instance.DeviceUniqueIdentifier,
                CouponCode = couponCode
            };

            // API 인증 요청
            OBRANOR.Mobile.API.Lite.Services.ServiceFactory.GetLicenseService().RegisterDevice(deviceInfo)
                .Subscribe(deviceResponse =>
                {
                    IsRequestInProgress = false;
                    UIPopupManager.Instance.WaitClose();
                    if (!deviceResponse.IsSuccess)
                    {
                        // 에러 팝업
                       ResponseError(deviceResponse.Error, FunctionCode.RegisterDevice);
                    }

                    // As in CheckDeviceRegistered, the result object comes from the response
                    // content even when IsSuccess is false, and null is passed only for
                    // exceptions.
                    onNext?.Invoke(deviceResponse.Content.Result);
                },
                e =>
                {
                    IsRequestInProgress = false;
                    UIPopupManager.Instance.WaitClose();
                    UIPopupManager.Instance.WarningOpen(ErrorCode.SystemException_RegisterDevice, new string[] { ((int)FunctionCode.RegisterDevice).ToString(), e.Message });
                    onNext?.Invoke(null);
                });
        }

        /// <summary>
        /// 유저 정보 취득하기
        /// </summary>
        /// <param name="onNext">요청 후 실행할 작업</param>
        public static void GetUserInfo(Action<bool> onNext)
        {
            // No wait popup is opened or closed on any path of this method, so the user info
            // refresh runs without one.
            IsRequestInProgress = true;

            // API 유저 정보 요청
            OBRANOR.Mobile.API.Lite.Services.ServiceFactory.GetUserService().GetUserInfo()
                .Subscribe(userInfoResponce =>
                {
                    IsRequestInProgress = false;
                    if (userInfoResponce.IsSuccess)
                    {
                        // 유저 정보 동기화
                        UserInfo user = userInfoResponce.Content;
                        // On success the server's Id and Name overwrite SceneControl's UserID and
                        // NickName, the same fields Logout clears.
                        SceneControl.Instance.UserID = user.Id;
                        SceneControl.Instance.NickName = user.Name;
                    }
                    else
                    {
                        // 에러 팝업
                        ResponseError(userInfoResponce.Error, FunctionCode.GetUserInfo);
                    }

                    // Callers get only a success flag; the user data itself is read back from
                    // SceneControl afterwards.
                    onNext?.Invoke(userInfoResponce.IsSuccess);
                },
                e =>
                {
                    IsRequestInProgress = false;
                    // The exception warning is tagged 6 (FunctionCode.GetUserInfo), false is
                    // reported, and the stored user fields keep their old values.
                    UIPopupManager.Instance.WarningOpen(ErrorCode.SystemException_UserInfo, new string[] { ((int)FunctionCode.GetUserInfo).ToString(), e.Message });
                    onNext?.Invoke(false);
                });
        }

        /// <summary>
        /// 오더 정보 요청하기
        /// </summary>
        /// <param name="orderNo">주문번호</param>
        /// <param name="onNext">요청 후 실행할 작업</param>
        public static void GetOrderInfo(string orderNo, Action<OrderInfo> onNext)
        {
            IsRequestInProgress = true;
            UIPopupManager.Instance.WaitOpen();

            // API 오더 정보 요청
            OBRANOR.Mobile.API.Lite.Services.ServiceFactory.GetOrderService().GetOrderInfo(orderNo)
                .Subscribe(infoResponse =>
                {
                    IsRequestInProgress = false;
                    UIPopupManager.Instance.WaitClose();
                    // A null OrderInfo means failure; an L_OS_GetOrderInfo_NotFound error opens no
                    // popup in ResponseError, so in that case the caller gets null with nothing
                    // shown.
                    if (infoResponse.IsSuccess)
                    {
                        // 완료
                        onNext?.Invoke(infoResponse.Content);
                    }
                    else
                    {
                        // 에러 팝업
                        ResponseError(infoResponse.Error, FunctionCode.GetOrderInfo);
                        onNext?.Invoke(null);
                    }
                },
                e =>
                {
                    IsRequestInProgress = false;
                    UIPopupManager.Instance.WaitClose();
                    // Exception warnings here are tagged with FunctionCode.GetOrderInfo, which is
                    // 8.
                    UIPopupManager.Instance.WarningOpen(ErrorCode.SystemException_OrderInfo, new string[] { ((int)FunctionCode.GetOrderInfo).ToString(), e.Message });
                    onNext?.Invoke(null);
                });
        }

        /// <summary>
        /// (진단) 오더 목록 정보 요청하기
        /// </summary>
        /// <param name="page">페이지</param>
        /// <param name="rowsPerPage">페이지에 표시할 행 개수</param>
        /// <param name="isOnlyDiagnose">진단 기기 유무</param>
        /// <param name="onNext">요청 후 실행할 작업</param>
        public static void GetOrderInfos(int page, int rowsPerPage, bool isOnlyDiagnose, Action<IEnumerable<OrderInfo>, int> onNext)
        {
            IsRequestInProgress = true;
            UIPopupManager.Instance.WaitOpen();

            // API 오더 정보 요청
            IOrderService orderService = OBRANOR.Mobile.API.Lite.Services.ServiceFactory.GetOrderService();
            // Both branches run the same two-step chain; the diagnose branch only passes
            // OrderStatusType.Diagnose to the count and list requests, so the count and the page
            // cover diagnose orders alone.
            if (isOnlyDiagnose)
            {
                // The count comes first: the list request is made only after the count response
                // arrives and succeeds, so a failed count never sends the page request.
                orderService.GetOrderCount(OrderStatusType.Diagnose)
                    .SelectMany(countResponse =>
                    {
                        // flow becomes either the mapped list request or a single failed-count
                        // record, and the outer SelectMany flattens whichever one is chosen into
                        // the stream the subscriber sees.
                        IObservable<GetOrderFlow> flow = null;
                        // Record for the count result; it is built before the success check but
                        // returned only on the failure branch.
                        GetOrderFlow countFlow = new GetOrderFlow()
                        {
                            Step = OrderStep.GetCount,
                            IsSuccess = countResponse.IsSuccess,
                            Count = countResponse.Content.Count,
                            Error = countResponse.Error
                        };
                        if (countResponse.IsSuccess)
                        {
                            // page and rowsPerPage go to the service unchanged; how pages are
                            // numbered is decided by the API.
                            flow = orderService.GetOrderInfos(OrderStatusType.Diagnose, page, rowsPerPage)
                                .SelectMany(orderInfoResponse =>
                                {
                                    // Each list response becomes one GetInfos record that keeps
                                    // the count from the earlier response, so a count of 42
                                    // followed by a successful page gives onNext(page, 42).
                                    return Observable.Return(new GetOrderFlow()
                                    {
                                        Step = OrderStep.GetInfos,
                                        IsSuccess = orderInfoResponse.IsSuccess,
                                        Count = countResponse.Content.Count,
                                        Value = orderInfoResponse.Content,
                                        Error = orderInfoResponse.Error
                                    });
                                });
                        }
                        else
                        {
                            // A failed count ends the chain here, and the subscriber receives a
                            // GetCount record with IsSuccess false.
                            flow = Observable.Return(countFlow);
                        }

                        return flow;
                    })
                    .Subscribe(orderFlow =>
                    {
                        IsRequestInProgress = false;
                        if (orderFlow.IsSuccess)
                        {
                            switch (orderFlow.Step)
                            {
                                case OrderStep.GetCount:
                                    onNext?.Invoke(null, orderFlow.Count);
                                    break;

                                // Only this branch closes the wait popup on success; the GetCount
                                // and default branches leave it open.
                                case OrderStep.GetInfos:
                                    UIPopupManager.Instance.WaitClose();
                                    onNext?.Invoke(orderFlow.Value, orderFlow.Count);
                                    break;

                                default:
                                    onNext?.Invoke(null, 0);
                                    break;
                            }
                        }
                        else
                        {
                            // 에러 팝업
                            FunctionCode functionCode = orderFlow.Step == OrderStep.GetCount ? FunctionCode.GetOrderCount : FunctionCode.GetOrderInfos;
                            // The error tag follows the step that failed: a failed count reports
                            // GetOrderCount (7) and a failed page reports GetOrderInfos (9), so a
                            // page timeout shows the Timeout warning with "9".
                            UIPopupManager.Instance.WaitClose();
                            ResponseError(orderFlow.Error, functionCode);
                            // Any failure yields a null list and a count of 0, so a null list is
                            // the sign of failure.
                            onNext?.Invoke(null, 0);
                        }
                    },
                    e =>
                    {
                        IsRequestInProgress = false;
                        UIPopupManager.Instance.WaitClose();
                        // Exceptions from either request arrive here and are both tagged
                        // GetOrderInfos (9), unlike error responses, which tell the count step
                        // apart.
                        UIPopupManager.Instance.WarningOpen(ErrorCode.SystemException_AllOrderInfo, new string[] { ((int)FunctionCode.GetOrderInfos).ToString(), e.Message });
                        onNext?.Invoke(null, 0);
                    });
            }
            else
            {
                // Same chain as the diagnose branch, but the count and list requests carry no
                // status filter.
                orderService.GetOrderCount()
                    .SelectMany(countResponse =>
                    {
                        IObservable<GetOrderFlow> flow = null;
                        GetOrderFlow countFlow = new GetOrderFlow()
                        {
                            Step = OrderStep.GetCount,
                            IsSuccess = countResponse.IsSuccess,
                            Count = countResponse.Content.Count,
                            Error = countResponse.Error
                        };
                        if (countResponse.IsSuccess)
                        {
                            // The list request starts only inside this success branch, after the
                            // unfiltered count has succeeded.
                            flow = orderService.GetOrderInfos(page, rowsPerPage)
                                .SelectMany(orderInfoResponse =>
                                {
                                    // As above, the page result is paired with the count from the
                                    // first response before it reaches the subscriber.
                                    return Observable.Return(new GetOrderFlow()
                                    {
                                        Step = OrderStep.GetInfos,
                                        IsSuccess = orderInfoResponse.IsSuccess,
                                        Count = countResponse.Content.Count,
                                        Value = orderInfoResponse.Content,
                                        Error = orderInfoResponse.Error
                                    });
                                });
                        }
                        else
                        {
                            // A failed unfiltered count also ends the chain with a GetCount record
                            // whose IsSuccess is false.
                            flow = Observable.Return(countFlow);
                        }

                        return flow;
                    })
                    .Subscribe(orderFlow =>
                    {
                        IsRequestInProgress = false;
                        if (orderFlow.IsSuccess)
                        {
                            switch (orderFlow.Step)
                            {
                                case OrderStep.GetCount:
                                    onNext?.Invoke(null, orderFlow.Count);
                                    break;

                                case OrderStep.GetInfos:
                                    UIPopupManager.Instance.WaitClose();
                                    onNext?.Invoke(orderFlow.Value, orderFlow.Count);
                                    break;

                                default:
                                    onNext?.Invoke(null, 0);
                                    break;
                            }
                        }
                        else
                        {
                            // 에러 팝업
                            FunctionCode functionCode = orderFlow.Step == OrderStep.GetCount ? FunctionCode.GetOrderCount : FunctionCode.GetOrderInfos;
                            // The failed step picks the tag here as well: 7 for the count request,
                            // 9 for the page request.
                            UIPopupManager.Instance.WaitClose();
                            ResponseError(orderFlow.Error, functionCode);
                            onNext?.Invoke(null, 0);
                        }
                    },
                    e =>
                    {
                        IsRequestInProgress = false;
                        UIPopupManager.Instance.WaitClose();
                        // Exceptions in the unfiltered chain use the same warning code and tag 9
                        // as the diagnose branch.
                        UIPopupManager.Instance.WarningOpen(ErrorCode.SystemException_AllOrderInfo, new string[] { ((int)FunctionCode.GetOrderInfos).ToString(), e.Message });
                        onNext?.Invoke(null, 0);
                    });
            }
        }

        /// <summary>
        /// 첨부파일 목록 정보 요청하기
        /// </summary>
        /// <param name="orderNo">주문번호</param>
        /// <param name="onNext">요청 후 실행할 작업</param>
        public static void GetAttachedFiles(string orderNo, bool isDiagnose, Action<string, bool, IEnumerable<AttachedFile>> onNext)
        {
            // The service receives the negation of isDiagnose, while the callback gets isDiagnose
            // back as it was passed.
            IsRequestInProgress = true;
            UIPopupManager.Instance.WaitOpen();

            // API 오더 첨부파일 목록 정보 요청
            OBRANOR.Mobile.API.Lite.Services.ServiceFactory.GetOrderService().GetAttachedFiles(orderNo, !isDiagnose)
                .Subscribe(fileResponse =>
                {
                    IsRequestInProgress = false;
                    UIPopupManager.Instance.WaitClose();
                    // orderNo and isDiagnose are echoed back in every callback, failures included,
                    // so one handler can serve several requests and still know which order a
                    // result belongs to.
                    if (fileResponse.IsSuccess)
                    {
                        // 완료
                        onNext?.Invoke(orderNo, isDiagnose, fileResponse.Content);
                    }
                    else
                    {
                        // 에러 팝업
                        ResponseError(fileResponse.Error, FunctionCode.GetAttachedFiles);
                        // A failed lookup gives a null file list; NotFound and MismatchStatus
                        // errors from this call get their own warnings in ResponseError, with the
                        // server message attached.
                        onNext?.Invoke(orderNo, isDiagnose, null);
                    }
                },
                e =>
                {
                    IsRequestInProgress = false;
                    UIPopupManager.Instance.WaitClose();
                    UIPopupManager.Instance.WarningOpen(ErrorCode.SystemException_AttachedFiles, new string[] { ((int)FunctionCode.GetAttachedFiles).ToString(), e.Message });
                    onNext?.Invoke(orderNo, isDiagnose, null);
                });
        }

        /// <summary>
        /// 오더 처리
        /// </summary>
        /// <param name="type">처리 타입</param>
        /// <param name="order">주문 정보</param>
        /// <param name="onNext">요청 후 실행할 작업</param>
        public static void OrderProcess(OrderProcessType type, Order order, Action<bool> onNext)
        {
            // Neither a wait popup nor an upload popup is opened here; this method only closes the
            // upload popup, and only on an error response.
            IsRequestInProgress = true;

            // API 오더 처리
            OBRANOR.Mobile.API.Lite.Services.ServiceFactory.GetOrderService().OrderProcess(type, order)
                .Subscribe(processResponse =>
                {
                    IsRequestInProgress = false;
                    // On an error response the upload popup is closed before the warning opens; on
                    // success it stays up and the caller gets true.
                    if (!processResponse.IsSuccess)
                    {
                        // 로딩 닫기
                        UIPopupManager.Instance.UploadClose();

                        // 에러 팝업
                        ResponseError(processResponse.Error, FunctionCode.OrderProcess);
                    }
                    onNext?.Invoke(processResponse.IsSuccess);
                },
                e =>
                {
                    IsRequestInProgress = false;
                    // Exceptions are tagged with FunctionCode.OrderProcess, which is 11, and the
                    // caller receives false.
                    UIPopupManager.Instance.WarningOpen(ErrorCode.SystemException_OrderProcess, new string[] { ((int)FunctionCode.OrderProcess).ToString(), e.Message });
                    onNext?.Invoke(false);
                });
        }

        /// <summary>
        /// 첨부파일 목록 등록 요청하기
        /// </summary>
        /// <param name="orderNo">주문번호</param>
        /// <param name="type">처리 타입</param>
        /// <param name="candidates">첨부파일 목록</param>
        /// <param name="onNext">요청 후 실행할 작업</param> 
        public static void RegisterAttachmentCandidates(string orderNo, OrderProcessType type, IEnumerable<AttachmentCandidate> candidates, Action<IEnumerable<Attachment>> onNext)
        {
            IsRequestInProgress = true;
            UIPopupManager.Instance.WaitOpen();

            // API 첨부파일 목록 등록 요청
            OBRANOR.Mobile.API.Lite.Services.ServiceFactory.GetOrderService().RegisterAttachmentCandidates(orderNo, type, candidates)
                .Subscribe(candidatesResponse =>
                {
                    IsRequestInProgress = false;
                    UIPopupManager.Instance.WaitClose();
                    // The Attachment list from the server is passed on as is; the caller gets null
                    // when registration returns an error or the request throws.
                    if (candidatesResponse.IsSuccess)
                    {
                        // 완료
                        onNext?.Invoke(candidatesResponse.Content);
                    }
                    else
                    {
                        // 에러 팝업
                        ResponseError(candidatesResponse.Error, FunctionCode.RegisterAttachmentCandidates);
                        onNext?.Invoke(null);
                    }
                },
                e =>
                {
                    IsRequestInProgress = false;
                    UIPopupManager.Instance.WaitClose();
                    UIPopupManager.Instance.WarningOpen(ErrorCode.SystemException_RegisterAttachmentCandidates, new string[] { ((int)FunctionCode.RegisterAttachmentCandidates).ToString(), e.Message });
                    onNext?.Invoke(null);
                });
        }

        /// <summary>
        /// 첨부파일 업로드 완료 여부 요청하기
        /// </summary>
        /// <param name="orderNo">주문번호</param>
        /// <param name="isUploaded">업로드 완료 여부</param>
        /// <param name="onNext">요청 후 실행할 작업</param> 
        public static void NotifyAttachmentsUploadComplete(string orderNo, bool isUploaded, Action<bool> onNext)
        {
            // isUploaded is sent as given, so this one call tells the server about either outcome
            // of the upload for orderNo.
            IsRequestInProgress = true;
            UIPopupManager.Instance.WaitOpen();

            // API 첨부파일 업로드 완료 여부 요청
            OBRANOR.Mobile.API.Lite.Services.ServiceFactory.GetOrderService().NotifyAttachmentsUploadComplete(orderNo, isUploaded)
                .Subscribe(completeResponse =>
                {
                    IsRequestInProgress = false;
                    UIPopupManager.Instance.WaitClose();
                    if (!completeResponse.IsSuccess)
                    {
                        // 에러 팝업
                        ResponseError(completeResponse.Error, FunctionCode.NotifyAttachmentsUploadComplete);
                    }

                    // The callback gets only the server's success flag for this notification, not
                    // whether the upload itself was complete.
                    onNext?.Invoke(completeResponse.IsSuccess);
                },
                e =>
                {
                    IsRequestInProgress = false;
                    UIPopupManager.Instance.WaitClose();
                    // Tagged 13, the last FunctionCode value.
                    UIPopupManager.Instance.WarningOpen(ErrorCode.SystemException_NotifyAttachmentsUploadComplete, new string[] { ((int)FunctionCode.NotifyAttachmentsUploadComplete).ToString(), e.Message });
                    onNext?.Invoke(false);
                });
        }

        /// <summary>
        /// API 요청 에러 확인 파악하기
        /// </summary>
        /// <param name="error">에러</param>
        /// <param name="code">에러 확인 코드</param>
        public static void ResponseError(ErrorResponse error, FunctionCode code)
        {
            // Most error types open a warning whose first argument is the FunctionCode number, so
            // the same Timeout warning shows "7" during an order count and "2" during login.
            switch (error.Type)
            {
                // LoginFail and LogoutFail use their own warning codes whichever function reported
                // them.
                case ErrorType.LoginFail: // 로그인 요청 실패 일 경우
                    UIPopupManager.Instance.WarningOpen(ErrorCode.Login_Fail, new string[] { ((int)code).ToString() });
                    break;

                case ErrorType.LogoutFail: // 로그아웃 요청 실패 일 경우
                    UIPopupManager.Instance.WarningOpen(ErrorCode.Logout_Fail, new string[] { ((int)code).ToString() });
                    break;

                case ErrorType.Unauthorized: // 세션 만료 등 인증 실패 일 경우
                    // Session errors open the login popup with a language entry instead of a
                    // warning, for any function code, and the code number is not shown.
                    UIPopupManager.Instance.LoginOpen(FileManager.Instance.GetLanguageData(91084));
                    break;

                case ErrorType.Timeout: // 요청 타임아웃 일 경우
                    UIPopupManager.Instance.WarningOpen(ErrorCode.Timeout, new string[] { ((int)code).ToString() });
                    break;

                case ErrorType.InternalServerError: // 서버 내부 에러 일 경우
                    UIPopupManager.Instance.WarningOpen(ErrorCode.InternalServerError, new string[] { ((int)code).ToString() });
                    break;

                case ErrorType.ServiceEnvironmentFault: // 서버 운영 중단 일 경우
                    UIPopupManager.Instance.WarningOpen(ErrorCode.ServiceEnvironmentFault, new string[] { ((int)code).ToString() });
                    break;

                case ErrorType.ServiceUnavailable: // 서버 응답 실패 일 경우
                    UIPopupManager.Instance.WarningOpen(ErrorCode.ServiceUnavailable, new string[] { ((int)code).ToString() });
                    break;

                case ErrorType.SystemError: // 시스템 관련 문제 일 경우
                    // SystemError and the two attached-file cases below also pass the server's
                    // error message as a second argument.
                    UIPopupManager.Instance.WarningOpen(ErrorCode.SystemError, new string[] { ((int)code).ToString(), error.Message });
                    break;

                case ErrorType.L_OS_GetAttachedFiles_NotFound: // 첨부파일 목록 정보 취득 실패
                    UIPopupManager.Instance.WarningOpen(ErrorCode.Not_Found_AttachedFiles, new string[] { ((int)code).ToString(), error.Message });
                    break;

                case ErrorType.L_OS_GetAttachedFiles_MismatchStatus: // 로그 데이터 준비 상태가 취득 준비 미완료
                    UIPopupManager.Instance.WarningOpen(ErrorCode.Mismatch_Oder_Status, new string[] { ((int)code).ToString(), error.Message });
                    break;

                // Coupon errors come back from RegisterDevice, so the number shown with these
                // warnings is normally 5.
                case ErrorType.L_LS_RegisterDevice_InvalidCouponCode: // 잘못된 쿠폰 코드 입력
                    UIPopupManager.Instance.WarningOpen(ErrorCode.Invalid_Coupon_Code, new string[] { ((int)code).ToString() });
                    break;

                case ErrorType.L_LS_RegisterDevice_AlreadyRegisteredCouponCode: // 이미 등록된 쿠폰 코드 입력
                    UIPopupManager.Instance.WarningOpen(ErrorCode.Already_Registered_Coupon_Code, new string[] { ((int)code).ToString() });
                    break;

                // Order-not-found errors and any type not listed open no popup, so the caller's
                // null, false or zero result is then the only sign of failure.
                case ErrorType.L_OS_GetOrderInfo_NotFound: // 오더 정보 없음
                case ErrorType.L_OS_GetOrderInfos_NotFound: // 오더 정보 없음
                default:
                    break;
            }
        }
        #endregion
    }
}
