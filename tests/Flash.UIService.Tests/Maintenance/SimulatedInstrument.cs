using Flash.Common.Services.HardwareInfo.Abstractions;
using Flash.Common.Services.Registrations;
using Flash.DataModel.Modules;
using Flash.Driver;
using Flash.Features.Business.HardwareStatistics.Registrations;
using Flash.Features.LowLevel.InstrumentBuilder.Registrations;
using Flash.Infrastructure.DeviceAdapters.Registrations;
using Flash.Infrastructure.Messaging.Registrations;
using Flash.Module.Drawer;
using Flash.Module.Hand;
using Flash.Module.Imager;
using Flash.Module.PrimerRoller;
using Flash.Module.Thermocycler;
using Flash.Module.ThermoCycler;
using Flash.Storages.Registrations;
using Flash.UIService.Tests.Storages;
using Microsoft.Extensions.DependencyInjection;

namespace Flash.UIService.Tests.Maintenance;

/// <summary>
/// The instrument the instrument builder makes from the shipped settings on the simulators, the bus and every
/// module initialized and homed (after the simulated devices are set as the test says), with the services the given registrations add over it.
/// </summary>
internal static class SimulatedInstrument
{
    public static ServiceProvider Start(Action<IServiceCollection> services, Action<IHardwareInfo> simulate = null)
    {
        var provider = StorageFixture.Services(s =>
        {
            s.AddInstrumentModules();
            s.AddMessaging();
            s.AddPlateStore();
            services(s);
        });
        provider.GetRequiredService<IInstrumentFunctionLifecycleService>().Initialize();
        var hardware = provider.GetRequiredService<IHardwareInfo>();
        simulate?.Invoke(hardware);
        hardware.HandModule.Initialize();
        hardware.ImagerModule.Initialize();
        hardware.PrimerRollerModule.Initialize();
        Array.ForEach(hardware.DrawerModules, d => d.Initialize());
        Array.ForEach(hardware.ThermoCyclerModules, t => t.Initialize());
        foreach (var module in hardware.AllModules.OfType<IModuleWithHome>())
        {
            module.Home();
        }

        return provider;
    }

    /// <summary>The registrations that build the instrument's modules from the shipped settings on the simulators.</summary>
    public static void AddInstrumentModules(this IServiceCollection s)
    {
        s.AddMemoryCache();
        s.AddFlashCommonServices();
        s.ConfigureFlashDriverServices();
        s.AddDeviceAdapters();
        s.AddModulesStatistics();
        s.ConfigureFlashModuleThermocyclerServices();
        s.AddInstrumentBuilderRegistration();
    }
}
