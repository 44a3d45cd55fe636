/*
 * Drives the Lite, ODLite and FGLite API clients against an in-process server; xUnit builds a new
 * instance of this class for each test and calls Dispose after it, so each test gets its own
 * TestServer. A test selects a client stack with Configure, signs in where the endpoint needs an
 * API key, and calls the services through their factories. It then checks the client's results
 * and, in some tests, the server's request log, which holds each answered request as method, path
 * with query, and status, in arrival order.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using OBRANOR.Mobile.API.Common;
using OBRANOR.Mobile.API.Lite.Services.License;
using OBRANOR.Mobile.API.Lite.Services.Order;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;
using FGLite = OBRANOR.Mobile.API.FGLite;
using Lite = OBRANOR.Mobile.API.Lite;
using ODLite = OBRANOR.Mobile.API.ODLite;

namespace SysaTix.Tests
{
    /// <summary>The API client (Lite, ODLite, FGLite) against the server stand-in, with test mode off.</summary>
    public class ApiTests : IDisposable
    {
        private const string Doctor = "doctor@sysatix.example";
        private const string Password = "implant1234";

        private readonly TestServer _server = new TestServer();

        public void Dispose()
        {
            _server.Dispose();
        }

        // The ServiceFactory classes are internal: reach them as the app does, through their static methods.
        private static T Factory<T>(string stack, string method)
        {
            // GetType gives null when the stack has no ServiceFactory type, and GetMethod gives
            // null when no public method has that name, so a bad argument ends the test with a
            // NullReferenceException rather than a failed assertion; Invoke(null, null) calls a
            // static method that takes no parameters.
            return (T)typeof(Lite.Auth).Assembly.GetType($"OBRANOR.Mobile.API.{stack}.Services.ServiceFactory").GetMethod(method).Invoke(null, null);
        }

        private static IOrderService Orders
        {
            get { return Factory<IOrderService>("Lite", "GetOrderService"); }
        }

        private static T Run<T>(IObservable<T> source)
        {
            return TestServer.Run(source);
        }

        private void SignIn()
        {
            // The stack must be configured before Login, and Login must succeed: the server
            // answers 401 on api/me paths to any request without a known API key.
            _server.Configure<Lite.Configuration>();
            Assert.True(Run(Lite.Auth.Login(Doctor, Password)).IsSuccess);
        }

        private byte[] Download(string url)
        {
            UnityWebRequest request = TestServer.Send(UnityWebRequest.Get(url));
            // A non-200 code fails the test here instead of handing back an empty or error body.
            Assert.Equal(200, request.responseCode);
            return request.downloadHandler.data;
        }

        [Fact]
        public void SignInGetsTheApiKeyWithPasswordOrSessionKey()
        {
            SignIn();
            // Sign-in by session key alone: the server takes a non-empty X-SESSION-KEY header in
            // place of Id and password and finds the account whose SessionKey equals it.
            Assert.True(Run(Lite.Auth.Login("session-doctor-0001")).IsSuccess);

            // Each sign-in is two requests: the login, which creates a session with fresh access
            // and refresh keys, and the key request that issues the API key. The session-key login
            // also carries appType in its query, which the server logs but does not read.
            Assert.Equal(new[] { "POST /api/auth/login 200", "GET /api/auth/keys/APIKey 200", "POST /api/auth/login?appType=R2GATE_MOBILE 200", "GET /api/auth/keys/APIKey 200" }, _server.Server.Requests);
        }

        [Fact]
        public void WrongPasswordOrSessionKeyGivesLoginFail()
        {
            _server.Configure<Lite.Configuration>();

            var byPassword = Run(Lite.Auth.Login(Doctor, "wrong"));
            // No account has this session key, so the server gives the same 400 LoginFail refusal
            // as for a wrong password.
            var bySession = Run(Lite.Auth.Login("no-such-session"));

            Assert.False(byPassword.IsSuccess);
            Assert.Equal(ErrorType.LoginFail, byPassword.Error.Type);
            Assert.False(bySession.IsSuccess);
            Assert.Equal(ErrorType.LoginFail, bySession.Error.Type);
        }

        [Fact]
        public void LogoutEndsTheSessionSoTheRefreshIsRefused()
        {
            SignIn();

            // Logout removes the session whose access key matches, so both its API key and its
            // refresh key stop matching. The next call gets 401, and the refresh the client then
            // tries gets 401 too, which surfaces as Unauthorized.
            Assert.True(Run(Lite.Auth.Logout()).IsSuccess);
            var user = Run(Factory<Lite.Services.User.IUserService>("Lite", "GetUserService").GetUserInfo());

            Assert.False(user.IsSuccess);
            Assert.Equal(ErrorType.Unauthorized, user.Error.Type);
        }

        [Fact]
        public void OrderCountAndInfosByStatusAndByPage()
        {
            SignIn();
            IOrderService orders = Orders;

            Assert.Equal(15, Run(orders.GetOrderCount()).Content.Count);
            Assert.Equal(4, Run(orders.GetOrderCount(OrderStatusType.Diagnose)).Content.Count);
            Assert.Equal(15, Run(orders.GetOrderInfos()).Content.Count());
            var page1 = Run(orders.GetOrderInfos(1, 12)).Content.ToList();
            var page2 = Run(orders.GetOrderInfos(2, 12)).Content.ToList();
            Assert.Equal(12, page1.Count);
            // With 15 orders and 12 rows per page, page 1 holds rows 0 to 11, and page 2 skips (2
            // - 1) * 12 = 12 rows and keeps the last 3; the server counts pages from 1 and treats
            // page 0 or lower as page 1.
            Assert.Equal(3, page2.Count);
            Assert.Empty(page1.Select(o => o.OrderNo).Intersect(page2.Select(o => o.OrderNo)));
            Assert.All(Run(orders.GetOrderInfos(OrderStatusType.Diagnose)).Content, o => Assert.Equal(OrderStatusType.Diagnose, o.StatusType));
            // The status filter runs before paging, and the server compares status names ignoring
            // case. Of the 4 Diagnose orders, page 1 of size 3 holds 3, and page 2 skips 3 and
            // holds the single last one.
            Assert.Equal(3, Run(orders.GetOrderInfos(OrderStatusType.Diagnose, 1, 3)).Content.Count());
            Assert.Single(Run(orders.GetOrderInfos(OrderStatusType.Diagnose, 2, 3)).Content);
        }

        [Fact]
        public void OneOrderInfoAndAnUnknownOrder()
        {
            SignIn();

            var info = Run(Orders.GetOrderInfo("R-24050106"));
            // The server looks only among the signed-in user's orders and answers 404 for any
            // other number, which the client reports as L_OS_GetOrderInfo_NotFound.
            var unknown = Run(Orders.GetOrderInfo("R-24060101"));

            Assert.Equal("Yoon Jisoo", info.Content.PatientName);
            Assert.Equal(OrderStatusType.Diagnose, info.Content.StatusType);
            Assert.False(unknown.IsSuccess);
            Assert.Equal(ErrorType.L_OS_GetOrderInfo_NotFound, unknown.Error.Type);
        }

        [Fact]
        public void AttachedFilesAreListedAndServed()
        {
            SignIn();

            var files = Run(Orders.GetAttachedFiles("R-24050110")).Content.ToList();
            var unknown = Run(Orders.GetAttachedFiles("R-99999999"));

            Assert.Equal(new[] { "R-24050110.ctd", "R-24050110.smd", "R-24050110.mpack", "R-24050110.proj", "R-24050110.txt" }, files.Select(f => f.Name));
            Assert.Equal(AttachType.Project, files[3].Type);
            // This entry has no uploaded bytes, so the server reads it from the data file named by
            // its Source; the URL is built from the request's own scheme and host.
            Assert.NotEmpty(Download(files[3].AccessUrl));
            Assert.Equal(ErrorType.L_OS_GetAttachedFiles_NotFound, unknown.Error.Type);
        }

        [Fact]
        public void RegisteredAttachmentsAreUploadedThenAttachedByTheCompleteNotice()
        {
            SignIn();
            var candidates = new[]
            {
                new AttachmentCandidate { Name = "R-24050106_C.txt", Type = AttachType.Project },
                new AttachmentCandidate { Name = "R-24050106_C.proj", Type = AttachType.Project }
            };

            // Registration drops any earlier pending files of the order. It gives each candidate a
            // new stored name (a GUID plus the candidate's extension) and an upload URL under
            // uploads/, which needs no API key.
            var attachments = Run(Orders.RegisterAttachmentCandidates("R-24050106", OrderProcessType.Confirm, candidates)).Content.ToList();
            foreach (var attachment in attachments)
            {
                // As FileManager.FileUpload sends it.
                var form = new WWWForm();
                // The server takes the bytes from the form field named file and finds the pending
                // entry by the stored name in the URL, so the file name given here does not decide
                // where the bytes land.
                form.AddBinaryData("file", Encoding.UTF8.GetBytes("bytes of " + attachment.FileName), attachment.ChangedFileName);
                Assert.Null(TestServer.Send(UnityWebRequest.Post(attachment.UploadUrl, form)).error);
            }
            // Success attaches the pending files only when each one has bytes, stamping each with
            // the current time; had an upload above been skipped, the server would answer 400
            // listing the missing names.
            Assert.True(Run(Orders.NotifyAttachmentsUploadComplete("R-24050106", true)).IsSuccess);
            // The latest flag keeps, for each extension, the file with the greatest CreateDate
            // under ordinal string comparison.
            var latest = Run(Orders.GetAttachedFiles("R-24050106", true)).Content.ToList();

            Assert.Equal(new[] { "R-24050106_C.txt", "R-24050106_C.proj" }, attachments.Select(a => a.FileName));
            var proj = latest.Single(f => f.Name.EndsWith(".proj"));
            Assert.Equal("R-24050106_C.proj", proj.Name);
            // AccessUrl carries the stored name, and the server serves the last file with that
            // name, so the download returns the bytes uploaded above.
            Assert.Equal("bytes of R-24050106_C.proj", Encoding.UTF8.GetString(Download(proj.AccessUrl)));
            Assert.Contains(latest, f => f.Name == "R-24050106_C.txt");
        }

        [Fact]
        public void OrderProcessConfirmsSendsBackOrCreatesTheOrder()
        {
            SignIn();
            IOrderService orders = Orders;

            // ConfirmButModified and Confirm both set status Confirm on the server, and Rework
            // sets Rework; each replaces the order's items with the ones sent. Create posts a new
            // order, which the server refuses if the number is already used and otherwise starts
            // in status Order.
            Assert.True(Run(orders.OrderProcess(OrderProcessType.ConfirmButModified, new Order { OrderNo = "R-24050106", Items = new OrderItem[0] })).IsSuccess);
            Assert.True(Run(orders.OrderProcess(OrderProcessType.Rework, new Order { OrderNo = "R-24050107", Items = new OrderItem[0] })).IsSuccess);
            Assert.True(Run(orders.OrderProcess(OrderProcessType.Create, new Order { OrderNo = "R-24070101", PatientName = "New Patient", Items = new OrderItem[0] })).IsSuccess);

            Assert.Equal(OrderStatusType.Confirm, Run(orders.GetOrderInfo("R-24050106")).Content.StatusType);
            Assert.Equal(OrderStatusType.Rework, Run(orders.GetOrderInfo("R-24050107")).Content.StatusType);
            Assert.Equal(OrderStatusType.Order, Run(orders.GetOrderInfo("R-24070101")).Content.StatusType);
        }

        [Fact]
        public void DeviceCheckAndDeviceRegistrationAreRefused()
        {
            SignIn();
            var licenses = Factory<ILicenseService>("Lite", "GetLicenseService");

            // The server refuses both device calls: the check answers not registered, and
            // registration answers unsuccessful with reason InvalidCouponCode, which the client
            // maps to its own error type.
            var check = Run(licenses.CheckDeviceRegistered(new IdentifyInfo { UserId = Doctor, DeviceId = SystemInfo.deviceUniqueIdentifier }));
            var register = Run(licenses.RegisterDevice(new RegisterDeviceInfo { UserId = Doctor, DeviceId = SystemInfo.deviceUniqueIdentifier, CouponCode = "ABCDEFGHIJKLMNOP" }));

            Assert.False(check.Content.Result.IsRegistered);
            Assert.False(register.Content.Result.IsSuccess);
            Assert.Equal(ErrorType.L_LS_RegisterDevice_InvalidCouponCode, register.Error.Type);
        }

        [Fact]
        public void AppMetaGivesThePlayersVersionAndAServedUpdateHistory()
        {
            // No sign-in is needed, because the meta endpoint lies outside api/me; the server
            // turns the meta's Url and HistoryUrl into absolute addresses on its own host.
            _server.Configure<Lite.Configuration>();

            var meta = Run(Lite.Utility.GetAppMetaInfo());

            Assert.Equal("1.0.0", meta.Content.Version);
            var history = new BinaryReader(new MemoryStream(Download(meta.Content.HistoryUrl)));
            // The history file starts with a 32-bit little-endian count, 2 here, followed by a
            // name stored as a 32-bit byte length and that many UTF-8 bytes.
            Assert.Equal(2, history.ReadInt32());
            Assert.Equal("English", Encoding.UTF8.GetString(history.ReadBytes(history.ReadInt32())));
        }

        [Fact]
        public void UserInfoOfTheSignedInAccount()
        {
            SignIn();

            var user = Run(Factory<Lite.Services.User.IUserService>("Lite", "GetUserService").GetUserInfo());

            Assert.Equal(Doctor, user.Content.Id);
            Assert.Equal("Kim Minjun", user.Content.Name);
            Assert.Equal(8950, user.Content.RPoint);
        }

        [Fact]
        public void ODLiteReceiptIsNotPaidAndFGLiteGetsUserInfo()
        {
            // Each stack is configured before its own login, and each login makes a new session. A
            // session's app type is fixed by its first key request and any other type is refused,
            // so a fresh session keeps that binding from blocking the next stack.
            _server.Configure<ODLite.Configuration>();
            Assert.True(Run(ODLite.Auth.Login(Doctor, Password)).IsSuccess);
            var receipt = Run(Factory<ODLite.Services.User.IUserService>("ODLite", "GetUserService").ReceiptCheck(new ODLite.Services.User.ReceiptCheckRequest { Receipt = "receipt" }));

            _server.Configure<FGLite.Configuration>();
            Assert.True(Run(FGLite.Auth.Login(Doctor, Password)).IsSuccess);
            var user = Run(Factory<FGLite.Services.User.IUserService>("FGLite", "GetUserService").GetUserInfo());

            Assert.False(receipt.IsSuccess);
            Assert.Equal(ErrorType.OL_US_ReceiptCheck_ReceiptNotBeAuthorized, receipt.Error.Type);
            Assert.Equal("Dr. Kim", user.Content.NickName);
        }

        [Fact]
        public void CallWithAnExpiredApiKeyIsRefreshedOnceAndRetried()
        {
            SignIn();
            // ExpireApiKeys clears every session's API key while access and refresh keys stay;
            // clearing the log afterwards leaves only the requests of the call below.
            _server.Server.ExpireApiKeys();
            _server.Server.Requests.Clear();

            var user = Run(Factory<Lite.Services.User.IUserService>("Lite", "GetUserService").GetUserInfo());

            Assert.True(user.IsSuccess);
            // The client recovers once: the 401, a refresh that issues new access and refresh keys
            // for the same session, a new API key request that passes because the session keeps
            // its app type, and the retried call.
            Assert.Equal(new[] { "GET /api/me 401", "PUT /api/auth/refresh 200", "GET /api/auth/keys/APIKey 200", "GET /api/me 200" }, _server.Server.Requests);

            _server.Configure<FGLite.Configuration>();
            Assert.True(Run(FGLite.Auth.Login(Doctor, Password)).IsSuccess);
            _server.Server.ExpireApiKeys();
            // The same recovery in the FGLite stack, now with both the Lite and the FGLite
            // sessions expired.
            Assert.True(Run(Factory<FGLite.Services.User.IUserService>("FGLite", "GetUserService").GetUserInfo()).IsSuccess);
        }
    }
}
