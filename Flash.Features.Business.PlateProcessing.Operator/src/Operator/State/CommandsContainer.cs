/*
 * Keeps a lock-guarded registry of the active protocol command for each plate barcode, and lets
 * callers look commands up, add, replace or remove them, and abort or interrupt them. Every member
 * takes _sync, so the list is touched by one thread at a time. The abort and interrupt calls run
 * through Task.Run, outside the lock.
 */
namespace Flash.Features.Business.PlateProcessing.Operator.Operator.State;

using Commands;
using DataModel.Tasks;
using Flash.Features.LowLevel.ImagingPosition.Abstractions;
using System.Collections.Concurrent;

using Commands.Concrete.Normal.ImagingCommand;
using DataModel.Modules;

public sealed class CommandsContainer : ICommandsContainer
{
    /// <summary>
    /// A list of pairs rather than a dictionary, so insertion order is kept and every lookup is a
    /// linear scan.
    /// </summary>
    readonly List<KeyValuePair<string, INormalProtocolCommand>> _commands = [];

    readonly object _sync = new();

    public Task<INormalProtocolCommand?> AbortCommandAsync(string barcode)
    {
        #region AsAsync

        static Task<INormalProtocolCommand?> AsAsync(INormalProtocolCommand? cmd) =>
            Task.FromResult(cmd);

        #endregion

        const int NoIndex = -1;

        lock (_sync)
        {
            // Only the first entry for this barcode whose task state is abortable is considered;
            // if that command is not an IAbortableCommand, the result is null.
            var i = _commands.FindIndex(kvp => kvp.Key == barcode && kvp.Value.ProtocolTask.State.IsAbortable());
            if (i == NoIndex)
                return AsAsync(null);

            var command = _commands[i].Value;
            if (command is IAbortableCommand abortableCommand)
                return Task.Run(() =>
                {
                    // Runs on the thread pool after the lock has been released, and the task then
                    // yields the aborted command.
                    abortableCommand.Abort();
                    return command;
                });

            return AsAsync(null);
        }
    }
    public void AbortAllCommands()
    {
        lock (_sync)
        {
            var commands = _commands
                .Select(kvp => kvp.Value)
                .Where(cmd => cmd.ProtocolTask.State.IsAbortable());

            // The lazy query is enumerated here, still under the lock; commands of types not
            // matched below are skipped.
            foreach (var cmd in commands)
                switch (cmd)
                {
                    case Commands.Concrete.Normal.PrimeAndRollCommand.PrimeAndRollCommand prCmd:
                        prCmd.InstrumentShutdownAbort();
                        break;
                    case Commands.Concrete.Normal.ThermocycleCommand.ThermocycleCommand tcCmd:
                        tcCmd.InstrumentShutdownAbort();
                        break;
                    case ImagingCommand imagingCmd:
                        imagingCmd.InstrumentShutdownAbort();
                        break;
                }
        }
    }

    public void AddOrReplaceCommand(string barcode, INormalProtocolCommand command)
    {
        lock (_sync)
        {
            var kvp = new KeyValuePair<string, INormalProtocolCommand>(barcode, command);
            // Adding "P1" twice leaves one entry, in its original position, holding the later
            // command.
            var index = _commands.FindIndex(kvp => kvp.Key == barcode);
            if (index == -1)
                _commands.Add(kvp);
            else
                _commands[index] = kvp;
        }
    }
    public INormalProtocolCommand GetCommand(string barcode)
    {
        lock (_sync)
        {
            // For an unknown barcode, FirstOrDefault returns a default pair, so the returned Value
            // is null.
            var kvp = _commands.FirstOrDefault(kvp => kvp.Key == barcode);
            return kvp.Value;
        }
    }

    public INormalProtocolCommand GetCommand(IModule module)
    {
        lock (_sync)
        {
            // Compares module references and returns the first command whose current plate
            // position is on that module.
            var kvp = _commands.FirstOrDefault(kvp => kvp.Value.CurrentPlatePosition.Module == module);
            return kvp.Value;
        }
    }

    public Task<ImagingCommand?> InterruptAnyOngoingImagingCommand()
    {
        const int NoIndex = -1;

        lock (_sync)
        {
            // Allows only one interrupt at a time, so a call made while one is in progress returns
            // null.
            if (_interruptingImagingCommand != null)
                return Task.FromResult((ImagingCommand?)null);
        
            var index = _commands.FindIndex(x => x.Value is ImagingCommand &&
                                             (x.Value as ImagingCommand)!.ProtocolTask.State.IsAbortable());
            if (index == NoIndex)
                return Task.FromResult((ImagingCommand?)null);
            
            ImagingCommand? imagingCommand = _commands[index].Value as ImagingCommand;
            _interruptingImagingCommand = imagingCommand;
            return Task.Run(() =>
            {
                try
                {
                    imagingCommand!.Interrupt();
                    return imagingCommand;
                }
                finally
                {
                    // Cleared in finally so that an Interrupt that throws does not block later
                    // interrupts; the lock is taken again because this runs on another thread.
                    lock (_sync)
                    {
                        _interruptingImagingCommand = null;
                    }
                }
            });
        }
    }

    public bool ContainsPcrCommand(string barcode)
    {
        lock (_sync)
        {
            // True only if an entry for this barcode holds an IPCRCommand.
            return _commands.Any(kvp => kvp.Key == barcode && kvp.Value is IPCRCommand);
        }
    }

    public void RemoveCommand(string barcode)
    {
        lock (_sync)
        {
            _commands.RemoveAll(kvp => kvp.Key == barcode);
        }
    }

    private Flash.Features.Business.PlateProcessing.Operator.Commands.Concrete.Normal.ImagingCommand.ImagingCommand? _interruptingImagingCommand;
}
