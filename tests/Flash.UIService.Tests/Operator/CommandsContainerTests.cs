using Flash.DataModel.Plates;
using Flash.DataModel.Tasks;
using Flash.Features.Business.PlateProcessing.Operator.Commands;
using Flash.Features.Business.PlateProcessing.Operator.Operator.State;
using Xunit;

namespace Flash.UIService.Tests.Operator;

public class CommandsContainerTests
{
    private sealed class Command : INormalProtocolCommand, IAbortableCommand
    {
        public bool Aborted { get; private set; }
        public TaskWithPlateBase ProtocolTask { get; } = new MovePlateTask(null);
        public PlatePosition CurrentPlatePosition => null;
        public Task RunAsync() => Task.CompletedTask;
        public void Abort() => Aborted = true;
    }

    [Fact]
    public async Task AbortCommandAsync_aborts_only_the_running_command_of_the_barcode()
    {
        var container = new CommandsContainer();
        var done = new Command();
        var running = new Command();
        done.ProtocolTask.State = TaskState.Completed;
        running.ProtocolTask.State = TaskState.Running;
        container.AddOrReplaceCommand("A", done);
        container.AddOrReplaceCommand("B", running);

        Assert.Null(await container.AbortCommandAsync("A"));
        Assert.Same(running, await container.AbortCommandAsync("B"));
        Assert.True(running.Aborted);
        Assert.False(done.Aborted);
        Assert.False(container.ContainsPcrCommand("B"));
    }
}
