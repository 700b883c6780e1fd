using System;
using System.Linq;
using Flash.Common.Instrument;
using Flash.Common.Services.SystemInfo.Abstractions;
using Flash.Configuration;
using Flash.Driver;
using Flash.Features.Business.HardwareStatistics.Abstractions;
using Flash.Features.LowLevel.InstrumentBuilder.Abstractions;
using Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Abstractions;
using Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction;
using Flash.Module.BarcodeScanner;
using Flash.Module.BarcodeScanner.Abstractions;
using Flash.Module.Drawer;
using Flash.Module.Hand;
using Flash.Module.Imager;
using Flash.Module.PrimerRoller;
using Flash.Module.Thermocycler;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Flash.Utils.Time;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Talbetra.Flash.Common.Logger;

namespace Flash.Features.LowLevel.InstrumentBuilder;

/// <summary>
/// Builds each module with its builder from its settings file (devices chosen by the settings' types, so the
/// simulators where the settings say so). A Lite instrument has one drawer, the others two. The thermocyclers are
/// the ones registered by the thermocycler module's services.
/// </summary>
internal sealed class InstrumentModules : IInstrumentModules
{
    private static readonly (ConfigCacheKey drawer, ConfigCacheKey slotsStatus)[] DrawerKeys =
    {
        (ConfigCacheKey.Drawer0, ConfigCacheKey.DrawerSlotsStatus0),
        (ConfigCacheKey.Drawer1, ConfigCacheKey.DrawerSlotsStatus1)
    };

    public InstrumentModules(IServiceProvider services)
    {
        var logger = services.GetRequiredService<ICSWLogger>();
        var cache = services.GetRequiredService<ICacheService>();
        var dependencies = services.GetRequiredService<ITeldedexDependenciesProvider>();
        var delayer = services.GetRequiredService<IDelayer>();

        logger.LogInfo("Building the instrument's modules.");

        Hand = new HandModuleBuilder(cache.GetHandModuleSettings(), dependencies, logger, cache,
            services.GetRequiredService<ISystemClock>(), services.GetRequiredService<IMemoryCache>()).Build();

        var drawerCount = cache.GetInstrumentSettingsJson().Type == InstrumentType.Lite ? 1 : DrawerKeys.Length;
        var illuminatorConfig = cache.GetConfigCacheItem<IluminatorConfigJson>(ConfigCacheKey.IluminatorConfig);
        Drawers = DrawerKeys.Take(drawerCount).Select(keys =>
        {
            var settings = cache.GetConfigCacheItem<DrawerModuleSettings>(keys.drawer);
            var slotsStatus = cache.GetConfigCacheItem<DrawerSlotsStatus>(keys.slotsStatus);
            var drawer = new DrawerModuleBuilder(settings, slotsStatus, dependencies, settings.SlotSettings.Count,
                illuminatorConfig, cache, logger, services.GetRequiredService<IConfigFileSaver>(), delayer).Build();
            // Named after its settings (Drawer0, Drawer1), as the code that finds a drawer's settings by module name reads it.
            drawer.Name = keys.drawer.ToString();
            return (IDrawerModule)drawer;
        }).ToArray();

        Imager = new ImagerModuleBuilder(services.GetRequiredService<ISystemInformationProvider>(), dependencies,
            services.GetRequiredService<IImagerStatisticsService>(), services.GetRequiredService<ICameraFactory>(),
            cache, logger, delayer).Build();

        PrimerRoller = new PrimerRollerModuleBuilder(cache.GetPrimerRollerModuleSettings(), dependencies, logger, cache,
            services.GetRequiredService<IPrimerRollerStatisticsService>()).Build();

        BarcodeScanner = new BarcodeScannerModule(cache.GetBarcodeScannerModuleSettings(),
            services.GetRequiredService<IBarcodeScannerFactory>(), logger);

        TCModules = services.GetServices<ITCModule>().ToArray();

        logger.LogInfo($"Modules built: {Hand.Name}, {string.Join(", ", Drawers.Select(d => d.Name))}, {Imager.Name}, " +
                       $"{PrimerRoller.Name}, {BarcodeScanner.Name}, {string.Join(", ", TCModules.Select(t => t.Name))}.");
    }

    public IHandModule Hand { get; }

    public IImagerModule Imager { get; }

    public IBarcodeScannerModule BarcodeScanner { get; }

    public IPrimerRollerModule PrimerRoller { get; }

    public ITCModule[] TCModules { get; }

    public IDrawerModule[] Drawers { get; }
}
