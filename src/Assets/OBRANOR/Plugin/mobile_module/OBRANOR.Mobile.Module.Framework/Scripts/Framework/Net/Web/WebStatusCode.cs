/*
 * Names the HTTP statuses that responses switch on, as the login and logout responses do with
 * BadRequest and Unauthorized; an enum cast can still hold an unlisted code.
 */
namespace OBRANOR.Mobile.Framework.Net.Web
{
    /// <summary>
    /// HTTP 상태코드 (값은 HTTP 번호)
    /// </summary>
    public enum WebStatusCode
    {
        OK = 200,
        Created = 201,
        Accepted = 202,
        NoContent = 204,
        BadRequest = 400,
        Unauthorized = 401,
        NotFound = 404,
        RequestTimeout = 408,
        InternalServerError = 500,
        BadGateway = 502,
        ServiceUnavailable = 503,
        GatewayTimeout = 504
    }
}
