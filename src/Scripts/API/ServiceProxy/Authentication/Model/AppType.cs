/*
 * Lists three app type identifiers, usable only within this assembly.
 */
namespace OBRANOR.Mobile.API.ServiceProxy.Authentication.Model
{
    internal enum AppType
    {
        R2GATE_MOBILE,
        R2GATE_MOBILE_ODLITE,
        R2GATE_MOBILE_FGLITE
    }
}
