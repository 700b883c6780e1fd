/*
 * Builds an ICamera for the given CameraSettings, so configuration chooses the implementation.
 */
using Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction.Settings;

namespace Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction;

public interface ICameraFactory
{
    ICamera Create(CameraSettings setting);
}
