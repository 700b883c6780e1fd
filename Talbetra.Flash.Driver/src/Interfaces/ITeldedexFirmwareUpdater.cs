using Flash.Common.ServiceResponse;

namespace Talbetra.Flash.Driver.Interfaces;

/// <summary>
/// Flashes a firmware file onto a Teldedex device.
/// </summary>
public interface ITeldedexFirmwareUpdater
{
    ServiceResponseCode Flash(string firmwareFile, DeviceType targetDeviceType);
}
