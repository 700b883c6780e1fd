/*
 * Holds the binning mode and level read from JSON; when either field is absent, deserialization
 * fills it with its default, Average or 1.
 */
using System.ComponentModel;
using Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction.Models;
using Newtonsoft.Json;

namespace Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction.Settings;

public class Binning
{
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    [DefaultValue(BinningMode.Average)]
    public BinningMode Mode { get; set; }

    /// <summary>
    /// Populate sets an absent Level to 1; without it, the level would stay at 0.
    /// </summary>
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    [DefaultValue(1)]
    public uint Level { get; set; }
}
