using Flash.DataModel.Suite;
using Flash.Storages.Entities.Models;

namespace Flash.Storages.Entities.LegacyModel;

public class FlashRegisterInstrument : FlashTaskParamBase, IFlashRegisterInstrument
{
    public FlashRegisterInstrument(SynchronizationTask task) : base(task)
    {
    }
}
