using System;
using System.Collections.Generic;
using Flash.Common.Configuration.InstrumentSettings;
using Flash.Configuration;
using Flash.DataModel.Modules;
using Flash.Module.Drawer;
using Talbetra.Flash.Driver;

namespace Flash.Common.Services.HardwareInfo.Abstractions;

/// <summary>
/// What the instrument is made of and what its devices report.
/// </summary>
public interface IHardwareInfo : IModulesAccessor
{
    /// <summary>
    /// Hardware version each device reported when it started.
    /// </summary>
    IDictionary<DeviceType, int> GetDeviceHardwareVersion();

    /// <summary>
    /// Firmware version of each device, by device name.
    /// </summary>
    IDictionary<string, string> GetDeviceFirmwareVersionsByDeviceName();

    /// <summary>
    /// Serial number of each device, by device name.
    /// </summary>
    IDictionary<string, string> GetDeviceSerialNumber();

    InstrumentSettingsJson InstrumentSettings { get; }

    SystemFeatureConfigJson SystemFeature { get; }

    IReadOnlyList<IModule> AllModules { get; }

    IEnumerable<IModuleWithPlate> ModulesWithPlate { get; }

    IModulesLock ModulesLock { get; }

    /// <summary>
    /// A drawer's button was pressed (raised by any of the drawers).
    /// </summary>
    event EventHandler<DrawerButtonPressedEventArgs> DrawerButtonPressed;

    /// <summary>
    /// A drawer was pushed by hand (raised by any of the drawers).
    /// </summary>
    event EventHandler<DrawerPushedEventArgs> DrawerPushed;

    IReadOnlyList<IModule> GetAllModules();
}
