using Flash.DataModel.Service;

namespace Flash.Features.Business.SystemSettingsManager.Abstractions;

/// <summary>
/// Reads the system settings (Config/SystemSettings) in the form the UI gets them.
/// </summary>
public interface ISystemSettingsReader
{
    SystemSettingsInfo GetSettings();
}
