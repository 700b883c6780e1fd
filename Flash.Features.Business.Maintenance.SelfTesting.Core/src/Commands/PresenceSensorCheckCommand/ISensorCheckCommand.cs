namespace Flash.Features.Business.Maintenance.SelfTesting.Core.Commands.PresenceSensorCheckCommand;

/// <summary>
/// The presence-sensor check command.
/// </summary>
public interface ISensorCheckCommand
{
    Task RunWithIterations(int totalIterations);
}
