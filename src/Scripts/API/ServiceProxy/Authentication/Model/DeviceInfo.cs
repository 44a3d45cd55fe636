/*
 * A device descriptor sent with login and refresh. GetDeviceInfo fills Name, Key and OSVersion
 * from Unity's SystemInfo and leaves IPAddress and RegionCode null.
 */
using Newtonsoft.Json;

namespace OBRANOR.Mobile.API.ServiceProxy.Authentication.Model
{
    internal class DeviceInfo
    {
        [JsonProperty("Name")]
        public string Name { get; set; }

        [JsonProperty("IPAddress")]
        public string IPAddress { get; set; }

        [JsonProperty("Key")]
        public string Key { get; set; }

        [JsonProperty("OSVersion")]
        public string OSVersion { get; set; }

        [JsonProperty("RegionCode")]
        public string RegionCode { get; set; }
    }
}
