using System;

namespace Talbetra.Flash.Driver;

/// <summary>
/// A device that reports its firmware version, serial number and hardware version.
/// </summary>
public interface IBasicDevice
{
    Version GetVersion();

    string GetSerialNumber();

    int GetHardwareVersion();
}
