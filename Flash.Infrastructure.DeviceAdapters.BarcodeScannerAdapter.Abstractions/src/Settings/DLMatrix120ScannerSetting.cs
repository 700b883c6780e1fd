using System.ComponentModel;
using Newtonsoft.Json;

namespace Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Abstractions.Settings;

/// <summary>
/// The serial DataLogic Matrix 120 scanner: the trigger and stop commands, and how many scans are
/// tried, each reading a line from the port.
/// </summary>
public class DLMatrix120ScannerSetting : SerialPortSettings
{
    [JsonProperty(Required = Required.Always)]
    public string ScanTrigger { get; set; }

    [JsonProperty(Required = Required.Always)]
    public string StopTrigger { get; set; }

    [DefaultValue(3)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public int RescanCycles { get; set; }
}
