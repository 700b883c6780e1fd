/*
 * Decides whether the connected hardware can take a firmware package by matching each device's
 * hardware version against the versions a JSON compatibility file lists for it. Devices of types
 * IG600 and IG1000 are left out of the check. For each device, a listed version passes and an
 * unlisted version fails as VersionNotCompatible. A device that is present but absent from the
 * file fails as MissingDevice, and devices named in the file but not present are ignored.
 */
using Flash.Common.Services.HardwareInfo.Abstractions;
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver;
using Flash.Configuration;

namespace Flash.Operator.FirmwareCompatibility;

internal class FirmwareCompatibilityChecker : IFirmwareCompatibilityChecker
{
    private readonly ICSWLogger _logger;
    private readonly IHardwareInfo _hardwareInfo;
    private readonly IJsonDeserializer<FlashFirmwareCompatibility> _deserializer;
    private static readonly DeviceType[] ModulesToOmit = {DeviceType.IG600, DeviceType.IG1000};
    public FirmwareCompatibilityChecker(IJsonDeserializer<FlashFirmwareCompatibility> deserializer,
        IHardwareInfo hardwareInfo, ICSWLogger logger)
    {
        _deserializer = deserializer;
        _hardwareInfo = hardwareInfo;
        _logger = logger;
    }
    
    public bool IsCompatible(string compatibilityFilePath, out FirmwareCompatibilityCheckFailureCode compatibilityFailureCode)
    {
        var dhwVersions = _hardwareInfo.GetDeviceHardwareVersion()
            .Where(x => !ModulesToOmit.Contains(x.Key))
            .ToDictionary(x => x.Key, x => x.Value);

        // Flattens the file so that each compatible device ID maps to its entry's hardware version
        // list; ToDictionary throws if the same ID appears in two entries.
        var fwVersions = _deserializer.Deserialize(compatibilityFilePath)
            .FlashFirmwareVersions.SelectMany(
                f => f.CompatibleDeviceId,
                (f, type) => new {type, f.CompatibleHardwareVersion}).ToDictionary(x => x.type,
                x => x.CompatibleHardwareVersion);

        var failureCode = FirmwareCompatibilityCheckFailureCode.None;
        var isHwCompatible = true;

        // This inner join by device type checks only devices that are both present and listed. For
        // example, hardware A at version 2 and B at version 3, against a file listing only A with
        // versions 1 and 2, gives a result holding A alone. A passes, and B is then reported
        // missing.
        var result = dhwVersions.Join(fwVersions,
                d => d.Key,
                f => f.Key,
                (x, y) => new {dhwVersion = x.Value, fwVersion = y.Value, key = x.Key})
            .ToDictionary(r => r.key,
                r => new {r.dhwVersion, r.fwVersion});

        // For valid cases, print to log.
        result.Where(r => r.Value.fwVersion.Contains(r.Value.dhwVersion)).ToList().ForEach(r =>
        {
            _logger.LogInfo(
                $"Compatibility check success. {string.Join(", ", r.Value.fwVersion)} FW version is compatible with HW version {r.Value.dhwVersion} for {r.Key}");
        });

        // For invalid cases, print error to log
        result.Where(r => !r.Value.fwVersion.Contains(r.Value.dhwVersion)).ToList().ForEach(r =>
        {
            failureCode = FirmwareCompatibilityCheckFailureCode.VersionNotCompatible;
            _logger.LogError(
                $"Compatibility check failed. {string.Join(", ", r.Value.fwVersion)} FW version is not compatible with HW version {r.Value.dhwVersion} for {r.Key}");
            isHwCompatible = false;
        });

        //Validate if there is device present that is not included in the compatibility file.
        dhwVersions.Keys.Except(result.Keys).ToList().ForEach(r =>
        {
            // This loop runs last, so when both kinds of failure occur the reported code is
            // MissingDevice.
            failureCode = FirmwareCompatibilityCheckFailureCode.MissingDevice;
            _logger.LogError($"Compatibility check failed. {r} is not specified in FlashFirmwareCompatibility.json");
            isHwCompatible = false;
        });

        compatibilityFailureCode = failureCode;
        return isHwCompatible;
    }
}
