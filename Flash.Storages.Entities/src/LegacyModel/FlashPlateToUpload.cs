using Flash.DataModel.Suite;
using Flash.Storages.Entities.Models;

namespace Flash.Storages.Entities.LegacyModel;

/// <summary>
/// The plate JSON to post (Parameter1, as it was when queued).
/// </summary>
public class FlashPlateToUpload : FlashTaskParamBase, IFlashPlateToUpload
{
    public FlashPlateToUpload(SynchronizationTask task) : base(task)
    {
        SerializedString = task.Parameter1;
    }

    public string SerializedString { get; }
}
