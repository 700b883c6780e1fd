using Flash.Common.Configuration.InstrumentSettings;
using Flash.Connectors.SuiteConnector.Abstractions.Api.RegisterInstrument;
using Flash.Feature.LowLevel.InstrumentRegistration.Abstractions;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Flash.Utils.Application;
using Talbetra.Flash.Common.Logger;

namespace Flash.Feature.LowLevel.InstrumentRegistration.Core;

/// <summary>
/// Registers the instrument (type, version, serial number, host name, software version) at the Suite. A refused
/// registration fails the synchronization task unless SoftwareSuite.IgnoreRegisterInstrumentApiFailure is set.
/// </summary>
internal class InstrumentRegistrationService : IInstrumentRegistrationService
{
    private readonly IRegisterInstrumentApiService _registerInstrumentApiService;
    private readonly ICacheService _cacheService;
    private readonly ICSWLogger _logger;

    public InstrumentRegistrationService(IRegisterInstrumentApiService registerInstrumentApiService, ICacheService cacheService, ICSWLogger logger)
    {
        _registerInstrumentApiService = registerInstrumentApiService;
        _cacheService = cacheService;
        _logger = logger;
    }

    public async Task RegisterAsync()
    {
        var instrument = _cacheService.GetInstrumentSettingsJson();
        var request = new RegisterInstrumentRequest
        {
            InstrumentType = instrument.Type,
            InstrumentVersion = instrument.Version,
            SerialNumber = instrument.GetSerialNumber(),
            DeviceName = Environment.MachineName,
            ControlSoftwareVersion = AssemblyUtil.GetVersion().ToString()
        };

        var registered = await _registerInstrumentApiService.RegisterInstrumentAsync(request);
        _logger.LogInfo($"Instrument {request.SerialNumber} registration at the Suite: {(registered ? "done" : "refused")}.");
        if (!registered && !_cacheService.GetApplicationSettingsConfigJson().SoftwareSuite.IgnoreRegisterInstrumentApiFailure)
        {
            throw new InvalidOperationException("The Suite refused the instrument registration.");
        }
    }
}
