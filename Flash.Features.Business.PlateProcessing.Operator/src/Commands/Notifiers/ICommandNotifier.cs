using Flash.DataModel.Tasks;

namespace Flash.Features.Business.PlateProcessing.Operator.Commands.Notifiers;

/// <summary>
/// Told by a command each time its task changes state.
/// </summary>
public interface ICommandNotifier
{
    void NotifyTaskStateChange(TaskBase task);
}
