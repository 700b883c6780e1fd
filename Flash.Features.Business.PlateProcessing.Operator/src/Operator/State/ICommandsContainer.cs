namespace Flash.Features.Business.PlateProcessing.Operator.Operator.State;

using Commands;
using Commands.Concrete.Normal.ImagingCommand;
using DataModel.Modules;

public interface ICommandsContainer
{
    Task<INormalProtocolCommand?> AbortCommandAsync(string barcode);

    void AbortAllCommands();

    void AddOrReplaceCommand(string barcode, INormalProtocolCommand command);

    INormalProtocolCommand GetCommand(string barcode);

    INormalProtocolCommand GetCommand(IModule module);

    Task<ImagingCommand?> InterruptAnyOngoingImagingCommand();

    bool ContainsPcrCommand(string barcode);

    void RemoveCommand(string barcode);
}
