/*
 * The body of the token refresh request. WebClientProxy sets RefreshKey from the stored refresh
 * token, and GetRefreshParameter supplies App and Device.
 */
using Newtonsoft.Json;
using OBRANOR.Mobile.API.ServiceProxy.Authentication.Model;

namespace OBRANOR.Mobile.API.ServiceProxy.Authentication
{
    internal class RefreshParameter
    {
        [JsonProperty("RefreshKey")]
        public string RefreshKey { get; set; }

        [JsonProperty("App")]
        public AppInfo App { get; set; }

        [JsonProperty("Device")]
        public DeviceInfo Device { get; set; }
    }
}
