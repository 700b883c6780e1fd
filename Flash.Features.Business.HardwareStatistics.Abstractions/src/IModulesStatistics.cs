namespace Flash.Features.Business.HardwareStatistics.Abstractions;

/// <summary>
/// Usage statistics a module's devices report.
/// </summary>
public interface IModulesStatistics
{
}
