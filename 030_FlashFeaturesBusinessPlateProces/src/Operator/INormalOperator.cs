using Flash.DataModel.EventArguments;
using Flash.DataModel.Modules;
using Flash.DataModel.Tasks;

namespace Flash.Features.Business.PlateProcessing.Operator.Operator;

/// <summary>
/// The worker that runs the plates' tasks on the instrument, one command per module at a time.
/// </summary>
public interface INormalOperator
{
    event EventHandler<TaskStateChangedEventArgs> TaskStateChanged;

    event EventHandler<EjectRetractResponseWithSlot> InvalidDrawerPlatePresence;

    void AppendTasks(IEnumerable<TaskWithPlateBase> tasks);

    void AbortPlateAsync(string barcode);

    string GetPlateBarcode(int drawerId, int drawerSlot);
}
