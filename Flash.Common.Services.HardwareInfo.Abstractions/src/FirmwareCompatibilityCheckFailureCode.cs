namespace Flash.Common.Services.HardwareInfo.Abstractions;

public enum FirmwareCompatibilityCheckFailureCode
{
    None,
    VersionNotCompatible,
    MissingDevice,
}
