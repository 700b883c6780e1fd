namespace Flash.Features.Business.HardwareStatistics.Abstractions;

/// <summary>
/// Usage figures of one module, kept in its settings file.
/// </summary>
public interface IModulesStatistics
{
    /// <param name="save">Write the figures to the settings file at once.</param>
    void IncrementModuleUsageCount(bool save = false);

    /// <param name="save">Write the figures to the settings file at once.</param>
    void UpdateCalibrationDate(bool save = false);

    /// <summary>
    /// Writes the figures to the module's settings file.
    /// </summary>
    void SaveStatistics();
}
