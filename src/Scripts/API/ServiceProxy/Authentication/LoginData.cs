/*
 * JSON shapes for the login exchange: the request parameter with credentials, app and device info,
 * and the token pair the server returns.
 */
using Newtonsoft.Json;
using OBRANOR.Mobile.API.ServiceProxy.Authentication.Model;

namespace OBRANOR.Mobile.API.ServiceProxy.Authentication
{
    internal class LoginParameter
    {
        [JsonProperty("Id")]
        public string Id { get; set; }

        [JsonProperty("Password")]
        public string Password { get; set; }

        [JsonProperty("SesssionKey")]
        public string SesssionKey { get; set; }

        [JsonProperty("App")]
        public AppInfo App { get; set; }

        [JsonProperty("Device")]
        public DeviceInfo Device { get; set; }

        /// <summary>
        /// GetLoginParameter always sets this to false.
        /// </summary>
        [JsonProperty("AutoLogin")]
        public bool AutoLogin { get; set; }
    }

    /// <summary>
    /// Maps the server's AccessKey and RefreshKey fields onto the AccessToken and RefreshToken
    /// properties.
    /// </summary>
    internal class ResponseToken
    {
        [JsonProperty("AccessKey")]
        public string AccessToken { get; set; }

        [JsonProperty("RefreshKey")]
        public string RefreshToken { get; set; }
    }
}
