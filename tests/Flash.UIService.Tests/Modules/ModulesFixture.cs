using Flash.Common.Services.Registrations;
using Flash.Configuration;
using Flash.Driver;
using Flash.Features.Business.HardwareStatistics.Abstractions;
using Flash.Features.Business.HardwareStatistics.Registrations;
using Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction;
using Flash.Infrastructure.DeviceAdapters.Registrations;
using Flash.Module.Drawer;
using Flash.Module.Hand;
using Flash.Module.Imager;
using Flash.Module.PrimerRoller;
using Flash.Module.Thermocycler;
using Flash.Module.ThermoCycler;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Flash.Storages.Registrations;
using Flash.Utils.Time;
using log4net;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver;

namespace Flash.UIService.Tests.Modules;

/// <summary>
/// The backend's services on the shipped Config folder (simulated devices on the fake bus); each module
/// is made by its builder from its shipped settings. Files the modules save (*.var.json) are removed at the end.
/// </summary>
public sealed class ModulesFixture : IDisposable
{
    public ModulesFixture()
    {
        Directory.SetCurrentDirectory(AppContext.BaseDirectory);
        var services = new ServiceCollection();
        services.AddSingleton<ICSWLogger>(Logger);
        services.AddFlashCommonServices();
        services.AddCacheService();
        services.ConfigureFlashDriverServices();
        services.AddDeviceAdapters();
        services.AddModulesStatistics();
        services.ConfigureFlashModuleThermocyclerServices();
        Services = services.BuildServiceProvider();
        Services.GetRequiredService<IInstrumentFunctionLifecycleService>().Initialize();
    }

    public ICSWLogger Logger { get; } = new CSWLogger(LogManager.GetLogger(typeof(ModulesFixture)));

    public ServiceProvider Services { get; }

    private T Get<T>() => Services.GetRequiredService<T>();

    private ICacheService Cache => Get<ICacheService>();

    public DrawerModule Drawer(int id = 0)
    {
        var (settings, _) = Cache.GetDrawerModuleSettings($"Drawer{id}");
        var slots = Cache.GetConfigCacheItem<DrawerSlotsStatus>(id == 0 ? ConfigCacheKey.PlatesDrawerSlotsStatus : ConfigCacheKey.CapsDrawerSlotsStatus);
        var leds = Cache.GetConfigCacheItem<IluminatorConfigJson>(ConfigCacheKey.IluminatorConfig);
        return new DrawerModuleBuilder(settings, slots, Get<ITeldedexDependenciesProvider>(), 4, leds, Cache, Logger,
            Get<IConfigFileSaver>(), Get<IDelayer>()).Build();
    }

    public HandModule Hand() =>
        new HandModuleBuilder(Cache.GetHandModuleSettings(), Get<ITeldedexDependenciesProvider>(), Logger, Cache,
            Get<ISystemClock>(), new MemoryCache(new MemoryCacheOptions())).Build();

    public ImagerModule Imager() =>
        new ImagerModuleBuilder(Get<Flash.Common.Services.SystemInfo.Abstractions.ISystemInformationProvider>(), Get<ITeldedexDependenciesProvider>(),
            Get<IImagerStatisticsService>(), Get<ICameraFactory>(), Cache, Logger, Get<IDelayer>()).Build();

    public PrimerRollerModule PrimerRoller() =>
        new PrimerRollerModuleBuilder(Cache.GetPrimerRollerModuleSettings(), Get<ITeldedexDependenciesProvider>(), Logger, Cache,
            Get<IPrimerRollerStatisticsService>()).Build();

    /// <summary>
    /// A thermocycler as ConfigureFlashModuleThermocyclerServices registers it.
    /// </summary>
    public ITCModule Thermocycler(int id = 0) => Services.GetServices<ITCModule>().Single(m => m.ID == id);

    public void Dispose()
    {
        Get<IInstrumentFunctionLifecycleService>().Shutdown();
        Services.Dispose();
        foreach (var file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Config"), "*.var.json", SearchOption.AllDirectories))
        {
            if (!file.EndsWith("SystemSettings.var.json"))
            {
                File.Delete(file);
            }
        }
    }
}
