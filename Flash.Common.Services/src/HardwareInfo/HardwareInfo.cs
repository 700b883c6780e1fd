using System;
using System.Collections.Generic;
using System.Linq;
using Flash.Common.Configuration.InstrumentSettings;
using Flash.Common.Services.HardwareInfo.Abstractions;
using Flash.Configuration;
using Flash.DataModel;
using Flash.DataModel.Modules;
using Flash.Features.LowLevel.InstrumentBuilder.Abstractions;
using Flash.Module.BarcodeScanner.Abstractions;
using Flash.Module.Common;
using Flash.Module.Common.States;
using Flash.Module.Drawer;
using Flash.Module.Hand;
using Flash.Module.Imager;
using Flash.Module.PrimerRoller;
using Flash.Module.Thermocycler;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Talbetra.Flash.Driver;

namespace Flash.Common.Services.HardwareInfo;

/// <summary>
/// The modules the instrument builder built, the instrument's settings and what the modules' devices report.
/// The drawer events are those of every drawer.
/// </summary>
internal sealed class HardwareInfo : IHardwareInfo
{
    private readonly IInstrumentModules _modules;
    private readonly ICacheService _cache;

    public HardwareInfo(IInstrumentModules modules, ICacheService cache)
    {
        _modules = modules;
        _cache = cache;
        AllModules = new IModule[] { HandModule, ImagerModule, PrimerRollerModule, BarcodeScannerModule }
            .Concat(DrawerModules).Concat(ThermoCyclerModules).Where(m => m != null).ToArray();
    }

    public IHandModule HandModule => _modules.Hand;

    public IImagerModule ImagerModule => _modules.Imager;

    public IPrimerRollerModule PrimerRollerModule => _modules.PrimerRoller;

    public IBarcodeScannerModule BarcodeScannerModule => _modules.BarcodeScanner;

    public IDrawerModule[] DrawerModules => _modules.Drawers;

    public ITCModule[] ThermoCyclerModules => _modules.TCModules;

    public IReadOnlyList<IModule> AllModules { get; }

    public IEnumerable<IModuleWithPlate> ModulesWithPlate => AllModules.OfType<IModuleWithPlate>();

    public IModulesLock ModulesLock { get; } = new ModulesLock();

    public InstrumentSettingsJson InstrumentSettings => _cache.GetInstrumentSettingsJson();

    public SystemFeatureConfigJson SystemFeature => _cache.GetSystemFeatureConfig();

    public event EventHandler<DrawerButtonPressedEventArgs> DrawerButtonPressed
    {
        add { foreach (var drawer in DrawerModules) drawer.DrawerButtonPressed += value; }
        remove { foreach (var drawer in DrawerModules) drawer.DrawerButtonPressed -= value; }
    }

    public event EventHandler<DrawerPushedEventArgs> DrawerPushed
    {
        add { foreach (var drawer in DrawerModules) drawer.DrawerPushed += value; }
        remove { foreach (var drawer in DrawerModules) drawer.DrawerPushed -= value; }
    }

    public IReadOnlyList<IModule> GetAllModules() => AllModules;

    public IDictionary<DeviceType, int> GetDeviceHardwareVersion()
    {
        var versions = new Dictionary<DeviceType, int>();
        foreach (var device in GetDevices())
        {
            if (Enum.TryParse(device.Identifier, out DeviceType type))
            {
                versions[type] = device.HardwareVersion;
            }
        }

        return versions;
    }

    public IDictionary<string, string> GetDeviceFirmwareVersionsByDeviceName() =>
        ByName(device => device.Version);

    public IDictionary<string, string> GetDeviceSerialNumber() => ByName(device => device.SerialNumber);

    private IDictionary<string, string> ByName(Func<DeviceBasicInfo, string> value)
    {
        var values = new Dictionary<string, string>();
        foreach (var device in GetDevices())
        {
            values[device.Identifier] = value(device);
        }

        return values;
    }

    private IEnumerable<DeviceBasicInfo> GetDevices() =>
        AllModules.SelectMany(GetDevicesInfo).Where(d => !string.IsNullOrEmpty(d.Identifier));

    private static IEnumerable<DeviceBasicInfo> GetDevicesInfo(IModule module) => module switch
    {
        ModuleBase<ModuleState> m => m.GetDevicesInfo(),
        ModuleBase<DrawerModuleState> m => m.GetDevicesInfo(),
        ModuleBase<PrimerRollerModuleState> m => m.GetDevicesInfo(),
        ModuleBase<TCModuleState> m => m.GetDevicesInfo(),
        _ => Enumerable.Empty<DeviceBasicInfo>()
    };
}
