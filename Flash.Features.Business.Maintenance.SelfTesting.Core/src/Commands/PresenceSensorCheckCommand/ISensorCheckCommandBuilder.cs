namespace Flash.Features.Business.Maintenance.SelfTesting.Core.Commands.PresenceSensorCheckCommand;

/// <summary>
/// Builds the presence-sensor check command over the instrument's modules.
/// </summary>
public interface ISensorCheckCommandBuilder
{
    ISensorCheckCommand CreateSensorCheckCommand();
}
