/*
 * Lists the flips that can be passed to ICamera.SetRotationFlag; No requests no flip.
 */
namespace Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction.Models;

public enum RotationFlag
{
    No,
    FlipVertical,
    FlipHorizontal,
    FlipBoth,
    RotateClockwise_90Degree
}
