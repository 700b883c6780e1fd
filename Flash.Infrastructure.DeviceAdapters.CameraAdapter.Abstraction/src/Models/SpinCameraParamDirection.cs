/*
 * Names the minimum, maximum or current value of a camera parameter.
 */
namespace Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction.Models;

public enum SpinCameraParamDirection
{
    Min,
    Max,
    Current,
    Negative,
    Positive,
    Rewind,
    Down
}
