using Flash.DataModel.EventArguments;
using Flash.DataModel.Modules;
using Flash.DataModel.Tasks;
using Flash.Features.Business.PlateProcessing.Operator.Commands.Notifiers;

namespace Flash.Features.Business.PlateProcessing.Operator.Operator;

/// <summary>
/// The worker that runs the plates' tasks on the instrument, one command per module at a time.
/// </summary>
public interface INormalOperator : ICommandNotifier
{
    event EventHandler<TaskStateChangedEventArgs> TaskStateChanged;

    event EventHandler<EjectRetractResponseWithSlot> InvalidDrawerPlatePresence;

    void AppendTasks(IEnumerable<TaskWithPlateBase> tasks);

    void AbortPlateAsync(string barcode);

    string GetPlateBarcode(int drawerId, int drawerSlot);
}
