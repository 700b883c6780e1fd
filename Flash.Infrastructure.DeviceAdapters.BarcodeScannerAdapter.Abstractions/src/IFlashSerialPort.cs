using System.IO.Ports;

namespace Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Abstractions;

/// <summary>
/// The serial port a serial barcode scanner talks through.
/// </summary>
public interface IFlashSerialPort
{
    bool IsOpen { get; }

    string PortName { get; }

    void AssignDataReceived(SerialDataReceivedEventHandler handler);

    void ClearBuffer();

    void Close();

    string[] GetPortNames();

    void Open();

    string ReadExisting();

    string ReadLine();

    void Write(string text);
}
