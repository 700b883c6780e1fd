/*
 * Serves general instrument data over HTTP: the calibration plate type config, a combined map of
 * firmware and software versions, the assembly version, and a command to eject the primary
 * removable disk. The plate config is read from the cache once per controller instance in the
 * constructor. GetInfo reuses GetSoftwareVersion, so both endpoints report the same version
 * string. Disk removal failures are logged and rethrown as a ServiceException with a dedicated
 * response code.
 */
using Flash.Common.ServiceResponse;
using Flash.Common.Services.HardwareInfo.Abstractions;
using Flash.Common.Services.RemovableDisk.Abstractions;
using Flash.Configuration;
using Flash.ExternLibs.InstrumentFunctionsLibHelper;
using Flash.NorvoLio.Client.Attributes;
using Flash.NorvoLio.Client.Permissions;
using Flash.Storages.Cache.Abstractions;
using Flash.Utils.Application;
using Talbetra.Flash.Common.Logger;

namespace Flash.UIService.Controllers;

[ApiController]
[Route("api")]
public class CommonController : Common.ControllerBase.ControllerBase
{
    /// <summary>
    /// This stays null when the cache service is null. GetCalibrationPlateType then still returns
    /// OK, with a null payload.
    /// </summary>
    private readonly CalibrationPlateTypeConfigJson _calibrationPlateTypeConfig;
    private readonly IRemovableDiskService _diskService;
    private readonly IHardwareInfo _hardwareInfo;

    /// <summary>
    ///     Provides methods to retrieve common information.
    /// </summary>
    public CommonController(IRemovableDiskService diskService, IHardwareInfo hardwareInfo,
        ICacheService cacheService, ICSWLogger logger) : base(logger)
    {
        _diskService = diskService;
        _hardwareInfo = hardwareInfo;
        // The null-conditional call yields null instead of throwing when no cache service is
        // supplied.
        _calibrationPlateTypeConfig = cacheService?.GetConfigCacheItem<CalibrationPlateTypeConfigJson>(ConfigCacheKey
            .CalibrationPlateTypeConfig);
    }

    [HttpGet("calibration-plate-type")]
    [Microsoft.AspNetCore.Authorization.AllowAnonymous]
    public ServiceResponse<CalibrationPlateTypeConfigJson> GetCalibrationPlateType()
    {
        return new ServiceResponse<CalibrationPlateTypeConfigJson>(ServiceResponseCode.OK,
            _calibrationPlateTypeConfig);
    }

    /// <summary>
    ///     Api/info
    /// </summary>
    [HttpGet("info")]
    [Microsoft.AspNetCore.Authorization.AllowAnonymous]
    public ServiceResponse<IDictionary<string, string>> GetInfo()
    {
        // This is a direct method call rather than a routed request, so the permission attribute
        // on GetSoftwareVersion is not checked here. That lets this anonymous endpoint include the
        // version.
        var controlVersion = GetSoftwareVersion().Payload;
        Logger.LogInfo(nameof(GetInfo) + " : control software version: " + controlVersion);
        var functionLibVersion = InstrumentFunctionsLibUtils.GetVersionFromDllFile();
        Logger.LogInfo(nameof(GetInfo) + " : instrument function version: " + functionLibVersion);

        // The firmware map is copied into a new dictionary before the two extra entries are added.
        // Add throws if that map already contains a "ControlSoftware" or "InstrumentFunctionLib"
        // key.
        var info = new Dictionary<string, string>(_hardwareInfo.GetDeviceFirmwareVersionsByDeviceName());
        info.Add("ControlSoftware", controlVersion);
        info.Add("InstrumentFunctionLib", functionLibVersion);

        return new ServiceResponse<IDictionary<string, string>>(ServiceResponseCode.OK, info);
    }

    /// <summary>
    ///     Api/version
    /// </summary>
    [HttpGet("version")]
    [NorvoLioAuthorization(NorvoLioPermission.ReadInstrumentInformation)]
    public ServiceResponse<string> GetSoftwareVersion()
    {
        var version = AssemblyUtil.GetVersion().ToString();

        return new ServiceResponse<string>(ServiceResponseCode.OK, version);
    }

    [HttpPost("disk/safe-remove")]
    [NorvoLioAuthorization(NorvoLioPermission.ControlDiskDrive, NorvoLioPermission.ControlSport)]
    public ServiceResponse SafelyRemoveDisk()
    {
        try
        {
            _diskService.SafelyRemovePrimaryRemovableDisk();

            return new ServiceResponse(ServiceResponseCode.OK);
        }
        catch (Exception e)
        {
            Logger.LogException(e.Message, e);
            // The ServiceException carries only the original message, not the exception itself;
            // the full exception is kept only in the log entry above.
            throw new ServiceException(ServiceResponseCode.RemovableDiskSafelyRemoveError, e.Message);
        }
    }
}
