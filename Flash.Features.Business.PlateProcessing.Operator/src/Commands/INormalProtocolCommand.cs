using Flash.DataModel.Modules;
using Flash.DataModel.Plates;
using Flash.DataModel.Tasks;

namespace Flash.Features.Business.PlateProcessing.Operator.Commands;

/// <summary>
/// A command that carries a plate through the protocol; the commands container keeps it by barcode.
/// </summary>
public interface INormalProtocolCommand : ICommand
{
    TaskWithPlateBase ProtocolTask { get; }

    PlatePosition CurrentPlatePosition { get; }
}
