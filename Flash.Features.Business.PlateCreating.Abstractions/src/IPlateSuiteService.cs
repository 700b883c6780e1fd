using Flash.Common.ServiceResponse;
using Flash.DataModel.Plates;
using Flash.DataModel.Suite;

namespace Flash.Features.Business.PlateCreating.Abstractions;

/// <summary>
/// The plate traffic with the Suite (lab server) the plate features need.
/// </summary>
public interface IPlateSuiteService
{
    /// <summary>
    /// Links a plate just found in a drawer to its definition in the Suite: looked up by barcode, locked,
    /// its run steps made into tasks; the result goes to the plate store and the UI.
    /// </summary>
    Task TryLinkPlateToSuite(IPlate plate);

    Task<(FlashPlateInfo? PlateInfo, ServiceResponseCode ResponseCode)> GetPlateInfoFromSuite(string barcode);

    Task<FlashPlateInfo> TryGetPlateLockAsync(FlashPlateInfo plate);

    Task PostPlate(FlashPlateInfo plate);

    Task<FlashPlateInfo> PostPlateAsync(FlashPlateInfo plate);
}
