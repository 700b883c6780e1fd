using System.ComponentModel;
using System.IO.Ports;
using Newtonsoft.Json;

namespace Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Abstractions.Settings;

/// <summary>
/// Settings of a scanner on a serial port; the factory opens FlashSerialPort with them.
/// </summary>
public class SerialPortSettings : BarcodeScannerSettings
{
    [JsonProperty(Required = Required.Always)]
    public string PortName { get; set; }

    [DefaultValue(9600)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public int BaudRate { get; set; }

    [DefaultValue(Parity.None)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public Parity Parity { get; set; }

    [DefaultValue(8)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public int DataBits { get; set; }

    [DefaultValue(StopBits.One)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public StopBits StopBits { get; set; }

    /// <summary>
    /// Milliseconds a read waits for data.
    /// </summary>
    [DefaultValue(500)]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    public int ReadTimeOut { get; set; }
}
