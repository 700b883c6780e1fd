namespace Flash.Features.Business.Maintenance.SelfTesting.Abstractions;

/// <summary>
/// The presence-sensor check command.
/// </summary>
public interface ISensorCheckCommand
{
    Task RunWithIterations(int totalIterations);
}
