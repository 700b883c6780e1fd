using System.Collections.Generic;
using Flash.Common.Configuration.InstrumentSettings;
using Flash.Configuration;
using Talbetra.Flash.Driver;

namespace Flash.Common.Services.HardwareInfo.Abstractions;

/// <summary>
/// What the instrument is made of and what its devices report.
/// </summary>
public interface IHardwareInfo
{
    /// <summary>
    /// Hardware version each device reported when it started.
    /// </summary>
    IDictionary<DeviceType, int> GetDeviceHardwareVersion();

    InstrumentSettingsJson InstrumentSettings { get; }

    SystemFeatureConfigJson SystemFeature { get; }
}
