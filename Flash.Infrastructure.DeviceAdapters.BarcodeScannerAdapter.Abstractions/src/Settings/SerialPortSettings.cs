using System.IO.Ports;

namespace Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Abstractions.Settings;

/// <summary>
/// Serial line of a scanner attached to a serial port.
/// </summary>
public class SerialPortSettings : BarcodeScannerSettings
{
    public string PortName { get; set; }
    public int BaudRate { get; set; } = 9600;
    public Parity Parity { get; set; } = Parity.None;
    public int DataBits { get; set; } = 8;
    public StopBits StopBits { get; set; } = StopBits.One;
    public int ReadTimeOut { get; set; } = 500;
}
