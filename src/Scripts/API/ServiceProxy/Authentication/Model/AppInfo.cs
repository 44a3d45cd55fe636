/*
 * An app descriptor serialized into the login, logout and refresh bodies. GetAppInfo fills it with
 * a fresh Key, the app type and a three-part string version.
 */
using Newtonsoft.Json;

namespace OBRANOR.Mobile.API.ServiceProxy.Authentication.Model
{
    internal class AppInfo
    {
        [JsonProperty("Type")]
        public AppType Type { get; set; }

        [JsonProperty("Key")]
        public string Key { get; set; }

        [JsonProperty("MajorVersion")]
        public string MajorVersion { get; set; }

        [JsonProperty("MinorVersion1")]
        public string MinorVersion1 { get; set; }

        [JsonProperty("MinorVersion2")]
        public string MinorVersion2 { get; set; }
    }
}
