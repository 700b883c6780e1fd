/*
 * Contract for sending a notification to the suite, returning a ServiceResponse for the outcome.
 */
using Flash.Common.ServiceResponse;
using Flash.DataModel.Suite;

namespace Flash.Connectors.SuiteConnector.Abstractions.Api.Notification
{
    public interface INotificationApiService
    {
        Task<ServiceResponse> NotifyAsync(IFlashNotification notification);
    }
}
