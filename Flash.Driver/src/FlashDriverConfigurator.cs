/*
 * Registers the driver's services in the dependency-injection container as an extension on
 * IServiceCollection. Each service gets its own lifetime: transient, scoped or singleton. The
 * instrument function is built once, on first request, from the instrument settings read from the
 * cache.
 */
using Flash.Common.Services.HardwareInfo.Abstractions;
using Flash.Configuration;
using Flash.Driver.DeviceDependency;
using Flash.Entities.Repositories;
using Flash.Entities.Repositories.Interfaces;
using Flash.Operator.FirmwareCompatibility;
using Flash.Driver.Motor.ErrorMessage;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver;
using Talbetra.Flash.Driver.Interfaces;
using InstrumentInterface;
using Microsoft.Extensions.DependencyInjection;
using System.Diagnostics.CodeAnalysis;

namespace Flash.Driver;

[ExcludeFromCodeCoverage]
public static class FlashDriverConfigurator
{
    public static void ConfigureFlashDriverServices(this IServiceCollection services)
    {
        services.AddTransient<IInstrumentFunctionFactory, InstrumentFunctionFactory>();
        services.AddTransient<ITeldedexDependenciesProvider, TeldedexDependenciesProvider>();
        // The lambda runs on first resolution, so the cache must hold the instrument settings by
        // then; the return type of Create decides which service type this registers.
        services.AddSingleton(sp =>
        {
            var instrumentSettings = sp.GetService<ICacheService>().GetInstrumentSettingsJson();
            var instrumentFunctionFactory = sp.GetService<IInstrumentFunctionFactory>();
            return instrumentFunctionFactory.Create(instrumentSettings.InstrumentInterface);
        });
        // As a singleton, this service resolves its transient dependencies provider only once and
        // keeps that provider's instrument function.
        services.AddSingleton<IInstrumentFunctionLifecycleService, InstrumentFunctionLifecycleService>();
        services.AddTransient<ITeldedexFirmwareUpdater, TeldedexFirmwareUpdater>();
        services.AddTransient<IJsonDeserializer<FlashFirmwareCompatibility>, JsonDeserializer<FlashFirmwareCompatibility>>();
        services.AddTransient<IFirmwareCompatibilityChecker, FirmwareCompatibilityChecker>();
        services.AddScoped<IFirmwareUpdateInfoRepository, FirmwareUpdateInfoRepository>();
    }
}
