using Flash.DataModel.Suite;
using Flash.Storages.Entities.Models;

namespace Flash.Storages.Entities.LegacyModel;

public class FlashLabwareFilesSynchronization : FlashTaskParamBase, IFlashLabwareFilesSynchronization
{
    public FlashLabwareFilesSynchronization(SynchronizationTask task) : base(task)
    {
    }
}
