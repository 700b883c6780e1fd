using Flash.Connectors.SuiteConnector.Core.Client;

namespace Flash.Connectors.SuiteConnector.Core.Api.Notification
{
    internal interface INotificationApiServiceResponseConverter
    {
        Common.ServiceResponse.ServiceResponse ConvertResult(CommonHttpResponse<string> response);
    }
}
