/*
 * The logout request body, which carries only the app descriptor from GetLogoutParameter.
 */
using Newtonsoft.Json;
using OBRANOR.Mobile.API.ServiceProxy.Authentication.Model;

namespace OBRANOR.Mobile.API.ServiceProxy.Authentication
{
    internal class LogoutParameter
    {
        [JsonProperty("App")]
        public AppInfo App { get; set; }
    }
}
