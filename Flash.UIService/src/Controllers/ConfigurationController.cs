/*
 * Exposes the instrument settings and the device name. The settings are read from the cache once
 * in the constructor and returned unchanged. The name get and set calls are handed to the system
 * service, and its ServiceResponse is returned as is. The class-level authorization attribute
 * lists no permissions, while individual actions add ControlSport or AllowAnonymous.
 */
using Flash.Common.Configuration.InstrumentSettings;
using Flash.Common.ServiceResponse;
using Flash.Common.Services.SystemInfo.Abstractions;
using Flash.DataModel.Service;
using Flash.NorvoLio.Client.Attributes;
using Flash.NorvoLio.Client.Permissions;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Talbetra.Flash.Common.Logger;

namespace Flash.UIService.Controllers;

/// <summary>
///     Provides access to instrument configuration.
/// </summary>
[ApiController]
[Route("api/[controller]")]
[NorvoLioAuthorization()]
public class ConfigurationController : Common.ControllerBase.ControllerBase
{
    /// <summary>
    /// This is a snapshot taken at construction, so later cache changes are not seen by an existing
    /// controller instance.
    /// </summary>
    private readonly InstrumentSettingsJson _instrumentSettings;
    private readonly ISystemService _systemService;

    public ConfigurationController(ICacheService cacheService, ISystemService systemService, ICSWLogger logger) : base(
        logger)
    {
        _instrumentSettings = cacheService.GetInstrumentSettingsJson();
        _systemService = systemService;
    }

    [HttpGet("system/name")]
    [NorvoLioAuthorization(NorvoLioPermission.ControlSport)]
    public ServiceResponse<string> GetDeviceName()
    {
        return _systemService.GetDeviceName();
    }

    /// <summary>
    /// Get instrument config.
    /// </summary>
    /// <returns>Json instrument setting.</returns>
    [HttpGet("system/instrument")]
    [Microsoft.AspNetCore.Authorization.AllowAnonymous]
    public ServiceResponse<InstrumentSettingsJson> GetInstrumentConfig()
    {
        return new ServiceResponse<InstrumentSettingsJson>(ServiceResponseCode.OK, _instrumentSettings);
    }

    [HttpPost("system/name")]
    [NorvoLioAuthorization(NorvoLioPermission.ControlSport)]
    public async Task<ServiceResponse> SetDeviceName(SetDeviceNameRequest request)
    {
        // The request's DeviceName is passed straight through; any checking of the name is up to
        // SetDeviceNameAsync.
        return await _systemService.SetDeviceNameAsync(request.DeviceName);
    }
}
