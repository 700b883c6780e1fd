/*
 * Receives each frame delivered during streaming started by ICamera.StartLiveStreaming.
 */
namespace Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction.Models;

public delegate void CaptureComplete(IFrame frame);
