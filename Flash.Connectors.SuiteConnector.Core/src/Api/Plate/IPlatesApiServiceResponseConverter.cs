using Flash.Connectors.SuiteConnector.Core.Client;
using Flash.DataModel.Suite;

namespace Flash.Connectors.SuiteConnector.Core.Api.Plate
{
    internal interface IPlatesApiServiceResponseConverter
    {
        Task<IReadOnlyList<FlashPlateInfo>> GetPlatesConvertResultAsync(CommonHttpResponse<string> response);
        FlashPlateInfo GetPlateUuidConvertResult(CommonHttpResponse<string> response);
        Task<FlashPlateInfo> LockUnlockConvertResultAsync(CommonHttpResponse<string> response);
        FlashPlateInfo PostPlateConvertResult(CommonHttpResponse<string> response);
    }
}
