using System.ComponentModel;
using Newtonsoft.Json;

namespace Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Abstractions.Settings;

/// <summary>
/// The serial DE2120 scanner: the command that triggers a scan, how many scans are tried, and how
/// often and how long apart the port is read for each.
/// </summary>
public class DE2120ScannerSettings : SerialPortSettings
{
    [JsonProperty(Required = Required.Always)]
    public string ScanTrigger { get; set; }

    [DefaultValue(3)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public int RescanCycles { get; set; }

    [DefaultValue(10)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public int SerialProbeIterations { get; set; }

    [DefaultValue(100)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public int SerialSleepInMs { get; set; }
}
