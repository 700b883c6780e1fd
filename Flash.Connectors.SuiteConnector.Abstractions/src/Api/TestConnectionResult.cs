/*
 * Outcome of a connection test to the suite, made of the HTTP status, the raw response body and
 * whether an accept-version header came back. ToServiceResponseCode turns it into the
 * application's response code, and the body can override the status.
 */
using System.Net;
using Flash.Common.ServiceResponse;

namespace Flash.Connectors.SuiteConnector.Abstractions.Api
{
    public sealed class TestConnectionResult
    {
        public TestConnectionResult(HttpStatusCode statusCode, string? responseBody, bool isAcceptVersionHeaderReturned = false)
        {
            IsAcceptVersionHeaderReturned = isAcceptVersionHeaderReturned;
            StatusCode = statusCode;
            ResponseBody = responseBody;
        }

        public bool IsAcceptVersionHeaderReturned { get; }

        public HttpStatusCode StatusCode { get; }

        public string? ResponseBody { get; }

        public override string ToString()
        {
            return $"StatusCode: {StatusCode}, AcceptedVersion: {IsAcceptVersionHeaderReturned}.";
        }

        public ServiceResponseCode ToServiceResponseCode()
        {

            // The body check runs before the status switch. A body containing "201" anywhere, or
            // the incompatible-versions text, yields NotAcceptable_ApiMissMatch even when the
            // status is OK.
            if (ResponseBody is not null &&
                (ResponseBody.Contains("201") || ResponseBody.Contains("Incompatible software versions")))
            {
                return ServiceResponseCode.NotAcceptable_ApiMissMatch;
            }

            // Any status not listed, such as 404, falls to UserConnectionSettingsFailed.
            return StatusCode switch
            {
                HttpStatusCode.OK => ServiceResponseCode.Success,
                HttpStatusCode.Unauthorized => ServiceResponseCode.ReStockingStatus_LogInFailed,
                HttpStatusCode.InternalServerError => ServiceResponseCode.InternalServerError,
                HttpStatusCode.UseProxy => ServiceResponseCode.UnknownSuiteHostException,
                HttpStatusCode.ProxyAuthenticationRequired => ServiceResponseCode.ProxyAuthenticationRequired,
                _ => ServiceResponseCode.UserConnectionSettingsFailed
            };
        }
    }
}
