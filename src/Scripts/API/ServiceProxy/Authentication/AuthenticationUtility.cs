/*
 * Builds the app and device descriptors sent with login, logout and token refresh. App type and
 * version come from the AccessType, and device details come from Unity's SystemInfo. Credentials
 * and keys are left for the caller to fill in.
 */
using System;
using UnityEngine;
using OBRANOR.Mobile.API.ServiceProxy.Authentication.Model;

namespace OBRANOR.Mobile.API.ServiceProxy.Authentication
{
    internal class AuthenticationUtility
    {
        public static LoginParameter GetLoginParameter(AccessType accessType)
        {
            return new LoginParameter()
            {
                App = GetAppInfo(accessType),

                Device = GetDeviceInfo(),

                AutoLogin = false,
            };
        }

        public static LogoutParameter GetLogoutParameter(AccessType accessType)
        {
            return new LogoutParameter()
            {
                App = GetAppInfo(accessType),
            };
        }

        public static RefreshParameter GetRefreshParameter(AccessType accessType)
        {
            return new RefreshParameter()
            {
                App = GetAppInfo(accessType),

                Device = GetDeviceInfo(),
            };
        }

        /// <summary>
        /// Lite and any unlisted access type yield R2GATE_MOBILE; ODLite and FGLite each get their
        /// own type.
        /// </summary>
        public static AppType GetAppType(AccessType accessType)
        {
            var appType = AppType.R2GATE_MOBILE;

            switch (accessType)
            {
            case AccessType.Lite: appType = AppType.R2GATE_MOBILE; break;
            case AccessType.ODLite: appType = AppType.R2GATE_MOBILE_ODLITE; break;
            case AccessType.FGLite: appType = AppType.R2GATE_MOBILE_FGLITE; break;
            }

            return appType;
        }
        public static string GetAppTypeString(AccessType accessType)
        {
            // Returns the enum member name; for example, ODLite gives "R2GATE_MOBILE_ODLITE".
            return Enum.GetName(typeof(AppType), GetAppType(accessType));
        }

        public static AppInfo GetAppInfo(AccessType accessType)
        {
            var appInfo = new AppInfo();

            // Each call takes a new GUID and removes its hyphens, giving a 32-character hex
            // string, so each built parameter carries a different Key.
            appInfo.Key = Guid.NewGuid().ToString().Replace("-", "");

            // An access type outside the three cases leaves Type at its enum default and all
            // version strings null.
            switch (accessType)
            {
            case AccessType.Lite: appInfo.Type = GetAppType(accessType); appInfo.MajorVersion = "1"; appInfo.MinorVersion1 = "0"; appInfo.MinorVersion2 = "0"; break;
            case AccessType.ODLite: appInfo.Type = GetAppType(accessType); appInfo.MajorVersion = "1"; appInfo.MinorVersion1 = "0"; appInfo.MinorVersion2 = "0"; break;
            // The versions are strings, so FGLite's "09" keeps its leading zero.
            case AccessType.FGLite: appInfo.Type = GetAppType(accessType); appInfo.MajorVersion = "0"; appInfo.MinorVersion1 = "09"; appInfo.MinorVersion2 = "1"; break;
            }

            return appInfo;
        }

        public static DeviceInfo GetDeviceInfo()
        {
            var deviceInfo = new DeviceInfo();

            // IPAddress and RegionCode are not set here and stay null.
            deviceInfo.Key = SystemInfo.deviceUniqueIdentifier;
            deviceInfo.Name = SystemInfo.deviceName;
            deviceInfo.OSVersion = SystemInfo.operatingSystem;

            return deviceInfo;
        }
    }
}
