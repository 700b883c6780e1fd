/*
 * Wraps a System.IO.Ports.SerialPort behind IFlashSerialPort. The port is configured once from
 * SerialPortSettings in the constructor, and each member forwards to it. Open and Close check
 * IsOpen first, so repeated calls do nothing.
 */
using System;
using System.IO.Ports;
using Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Abstractions;
using Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Abstractions.Settings;

namespace Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Core;

public class FlashSerialPort : IFlashSerialPort
{
  private readonly SerialPort _serialPort;

  public FlashSerialPort(SerialPortSettings settings)
  {
    // NewLine decides where ReadLine stops (CRLF on Windows). ReadTimeout, in milliseconds, bounds
    // how long reads block.
    _serialPort = new SerialPort(settings.PortName, settings.BaudRate, settings.Parity, settings.DataBits)
    {
      NewLine = Environment.NewLine,
      StopBits = settings.StopBits,
      ReadTimeout = settings.ReadTimeOut
    };
  }

  public bool IsOpen => _serialPort?.IsOpen ?? false;

  public string PortName => _serialPort?.PortName;

  /// <summary>
  /// Handlers accumulate, so calling this twice runs the handler twice per event. SerialPort raises
  /// DataReceived on a secondary thread.
  /// </summary>
  public void AssignDataReceived(SerialDataReceivedEventHandler handler)
  {
    _serialPort.DataReceived += handler;
  }

  public void ClearBuffer()
  {
    _serialPort.DiscardInBuffer();
    _serialPort.DiscardOutBuffer();
  }

  public void Close()
  {
    if (!IsOpen)
            return;

    _serialPort.Close();
  }

  /// <summary>
  /// Lists every serial port on the machine, not just the one this instance wraps.
  /// </summary>
  public string[] GetPortNames()
  {
    return SerialPort.GetPortNames();
  }

  public void Open()
  {
    if (IsOpen) return;

      _serialPort.Open();
  }

  public string ReadExisting()
  {
    return _serialPort.ReadExisting();
  }

  public string ReadLine()
  {
    // Blocks until the NewLine sequence arrives, or throws TimeoutException once ReadTimeout
    // elapses.
    return _serialPort.ReadLine();
  }

  public void Write(string text)
  {
    _serialPort.Write(text);
  }
}
