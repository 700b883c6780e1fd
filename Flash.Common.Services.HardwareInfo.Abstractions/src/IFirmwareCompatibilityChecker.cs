namespace Flash.Common.Services.HardwareInfo.Abstractions;

/// <summary>
/// Checks the devices' hardware versions against a firmware compatibility file.
/// </summary>
public interface IFirmwareCompatibilityChecker
{
    bool IsCompatible(string compatibilityFilePath, out FirmwareCompatibilityCheckFailureCode compatibilityFailureCode);
}
