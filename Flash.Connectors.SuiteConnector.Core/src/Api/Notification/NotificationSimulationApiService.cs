/*
 * Answers plate notifications from the fake test-case plates held in the cache, without any HTTP
 * call. A notification succeeds only when a plate with its uuid exists in those settings;
 * otherwise it gets HttpResponseHasErrorSpecificCode. Nothing is recorded and the settings are not
 * changed.
 */
using Flash.Connectors.SuiteConnector.Abstractions.Api.Notification;
using Flash.Connectors.SuiteConnector.Core.Api.Plate;
using Flash.Configuration;
using Flash.DataModel.Suite;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;

namespace Flash.Connectors.SuiteConnector.Core.Api.Notification
{
    internal class NotificationSimulationApiService : INotificationApiService
    {
        private readonly ICacheService _cacheService;

        public NotificationSimulationApiService(ICacheService cacheService)
        {
            _cacheService = cacheService;
        }

        /// <summary>
        /// Read from the cache again on each access rather than held by this class.
        /// </summary>
        private FakeTestCasesSettings Settings => _cacheService.GetFakeTestCases();

        public async Task<Common.ServiceResponse.ServiceResponse> NotifyAsync(IFlashNotification notification)
        {
            // The null-conditional passes null to GetByUuid when the notification itself is null.
            var code = Settings.PlateInfos.GetByUuid(notification?.GetUuid()) != null ? Common.ServiceResponse.ServiceResponseCode.Success : Common.ServiceResponse.ServiceResponseCode.HttpResponseHasErrorSpecificCode;
            return new Common.ServiceResponse.ServiceResponse(code);
        }
    }
}
