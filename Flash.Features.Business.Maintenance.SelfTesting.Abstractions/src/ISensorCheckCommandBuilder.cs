namespace Flash.Features.Business.Maintenance.SelfTesting.Abstractions;

/// <summary>
/// Builds the presence-sensor check command over the instrument's modules.
/// </summary>
public interface ISensorCheckCommandBuilder
{
    ISensorCheckCommand CreateSensorCheckCommand();
}
