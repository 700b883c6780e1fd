using Flash.Common.ServiceResponse;
using Flash.DataModel.Plates;
using Flash.DataModel.Suite;

namespace Flash.Features.Business.PlateCreating.Abstractions;

/// <summary>
/// Plate definitions: create or edit one in the Suite and link it to a loaded plate; a loaded plate's
/// definition looked up, locked and turned into tasks; lock/unlock queued for the Suite.
/// </summary>
public interface IPlateService
{
    Task<ServiceResponse<string>> CreatePlateAsync(FlashPlateInfo plateNewData, FlashPlateInfo? plateOldData = null);

    Task<ServiceResponse<string>> EditPlateAsync(FlashPlateInfo plateNewData, FlashPlateInfo plateOldData);

    Task<FlashPlateInfo> GetPlateInfo(IPlate plate);

    Task QueueLockPlateTask(string plateUuid);

    Task QueueUnlockPlateTask(string plateUuid);

    void ValidateAndSetPlateTasks(FlashPlateInfo plateInfo);
}
