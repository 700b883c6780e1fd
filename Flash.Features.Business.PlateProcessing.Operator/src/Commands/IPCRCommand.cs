using Flash.DataModel.Tasks;

namespace Flash.Features.Business.PlateProcessing.Operator.Commands;

/// <summary>
/// A process step of a plate's run (prime and roll, thermocycle, imaging).
/// </summary>
public interface IPCRCommand : INormalProtocolCommand
{
    ProgressiveTaskBase PCRTask { get; }
}
