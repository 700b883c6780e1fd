/*
 * Posts one plate notification to the remote service. NotifyAsync builds a URI from a template
 * with the notification, serializes the notification with the shared serializer settings, and logs
 * its uuid together with the full JSON. It then sends the JSON as a UTF-8 application/json body
 * and passes the response to the injected converter, which decides the ServiceResponse. Exceptions
 * from sending or converting are logged and rethrown with their stack intact. Serialization runs
 * before the try block, so a failure there is not logged by this method.
 */
using Flash.Connectors.SuiteConnector.Abstractions.Api.Notification;
using Flash.Connectors.SuiteConnector.Core.Client;
using Flash.DataModel.Suite;
using Flash.Utils.Serialization.Json;
using Talbetra.Flash.Common.Logger;
using System.Text;

namespace Flash.Connectors.SuiteConnector.Core.Api.Notification
{
    internal class NotificationApiService : INotificationApiService
    {
        private readonly ICommonHttpClient<SuiteApiClient, NotificationApiService> _commonHttpClient;
        private readonly ICSWLogger _logger;
        private readonly IJsonConverter _jsonConverter;
        private readonly INotificationApiServiceResponseConverter _notificationApiServiceResponseConverter;
        private readonly UriService _uriService;

        public NotificationApiService(ICommonHttpClient<SuiteApiClient, NotificationApiService> commonHttpClient,
            IJsonConverter jsonConverter,
            ICSWLogger logger,
            UriService uriService,
            INotificationApiServiceResponseConverter notificationApiServiceResponseConverter)
        {
            _commonHttpClient = commonHttpClient;
            _jsonConverter = jsonConverter;
            _logger = logger;
            _uriService = uriService;
            _notificationApiServiceResponseConverter = notificationApiServiceResponseConverter;
        }

        public async Task<Common.ServiceResponse.ServiceResponse> NotifyAsync(IFlashNotification notification)
        {
            // The template has two placeholders, and the notification is passed so that UriService
            // can fill them.
            var uri = _uriService.CreateUri("{0}plate/{1}/notification", notification);
            var json = _jsonConverter.SerializeObject(notification, SerializerSettings.Settings);

            // Logs the whole request body at info level before anything is sent.
            _logger.LogInfo($"{notification.Uuid}, {json}");
            var content = PrepareContent(json);
            try
            {
                // Any non-exception status, including an error status, goes through the converter
                // rather than throwing here.
                var response = await _commonHttpClient.SendPostAsync<string>(uri, content);
                return _notificationApiServiceResponseConverter.ConvertResult(response);
            }
            catch (HttpRequestException we)
            {
                // StatusCode on HttpRequestException is null when no response was received, so the
                // log text can show an empty code.
                _logger.LogError($"Notify exception {we.StatusCode} {we.Message}");
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
            catch (Exception e)
            {
                _logger.LogError($"Notify generic exception {e.Message}");
                throw;
            }
        }

        private HttpContent PrepareContent(string json)
        {
            // The charset and media type set here are what the remote endpoint receives as
            // Content-Type.
            HttpContent bodyContent = new StringContent(json, Encoding.UTF8, "application/json");
            return bodyContent;
        }
    }
}
