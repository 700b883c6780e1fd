using Flash.Common.ServiceResponse;
using Flash.Connectors.SuiteConnector.Core.Client;
using Talbetra.Flash.Common.Logger;

namespace Flash.Connectors.SuiteConnector.Core.Api.Notification
{
    /// <summary>
    /// Maps a notification HTTP response to a ServiceResponse. When response.IsSuccessStatusCode is
    /// true, it logs the code at debug level and returns Success. Any other response returns a
    /// ServiceResponse&lt;string&gt; with HttpResponseHasErrorSpecificCode, carrying the status
    /// code's string form, and logs nothing.
    /// </summary>
    internal class NotificationApiServiceResponseConverter : INotificationApiServiceResponseConverter
    {
        private readonly ICSWLogger _logger;

        public NotificationApiServiceResponseConverter(ICSWLogger logger)
        {
            _logger = logger;
        }

        public Common.ServiceResponse.ServiceResponse ConvertResult(CommonHttpResponse<string> response)
        {
            if (response.IsSuccessStatusCode)
            {
                _logger.LogDebug($"Response code : {response.StatusCode}");
                return new Common.ServiceResponse.ServiceResponse(ServiceResponseCode.Success);
            }
            // Callers that need the failing status must read the string payload, because the
            // response code alone does not tell one error status from another.
            return new ServiceResponse<string>(ServiceResponseCode.HttpResponseHasErrorSpecificCode, response.StatusCode.ToString());
        }
    }
}
