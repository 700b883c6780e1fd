using Flash.Common.Configuration.InstrumentSettings;
using Flash.Common.Services.HardwareInfo.Abstractions;
using Flash.Configuration;
using Flash.DataModel.Modules;
using Flash.Module.BarcodeScanner.Abstractions;
using Flash.Module.Drawer;
using Flash.Module.Hand;
using Flash.Module.Imager;
using Flash.Module.PrimerRoller;
using Flash.Module.Thermocycler;
using Talbetra.Flash.Driver;

namespace Flash.UIService.Tests.Fakes;

/// <summary>
/// Hardware info for tests that build no modules: a test overrides only what its code reads.
/// </summary>
public abstract class NoModulesHardware : IHardwareInfo
{
    public virtual IDictionary<DeviceType, int> GetDeviceHardwareVersion() => new Dictionary<DeviceType, int>();
    public IDictionary<string, string> GetDeviceFirmwareVersionsByDeviceName() => new Dictionary<string, string>();
    public IDictionary<string, string> GetDeviceSerialNumber() => new Dictionary<string, string>();
    public virtual InstrumentSettingsJson InstrumentSettings => null;
    public virtual SystemFeatureConfigJson SystemFeature => null;
    public IReadOnlyList<IModule> AllModules => Array.Empty<IModule>();
    public IEnumerable<IModuleWithPlate> ModulesWithPlate => Array.Empty<IModuleWithPlate>();
    public IModulesLock ModulesLock => null;
    public event EventHandler<DrawerButtonPressedEventArgs> DrawerButtonPressed { add { } remove { } }
    public event EventHandler<DrawerPushedEventArgs> DrawerPushed { add { } remove { } }
    public IReadOnlyList<IModule> GetAllModules() => AllModules;
    public IHandModule HandModule => null;
    public IImagerModule ImagerModule => null;
    public IPrimerRollerModule PrimerRollerModule => null;
    public IBarcodeScannerModule BarcodeScannerModule => null;
    public IDrawerModule[] DrawerModules => Array.Empty<IDrawerModule>();
    public ITCModule[] ThermoCyclerModules => Array.Empty<ITCModule>();
}
