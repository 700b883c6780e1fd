/*
 * Lists the camera kinds; CameraSettings uses this enum as its DeviceSettings type argument.
 */
namespace Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction.Models;

public enum CameraTypes
{
    Simulation,
    SpinCamera
}
