/*
 * Defines the contract every camera implementation meets, obtained through ICameraFactory so that
 * simulated and real cameras are interchangeable. Results come back as return values or out
 * parameters, and exposure and gain each have getters for the current, minimum and maximum value.
 * Frames arrive either one at a time from CaptureImage or through the CaptureComplete callback
 * passed to StartLiveStreaming.
 */
using Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction.Models;

namespace Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction;

public interface ICamera
{
    void Initialize();

    void GetSerialNumber(out string serialNumber);

    void GetVersion(out string version);

    void GetVersions(out string driverVersion, out string firmwareVersion);

    ImageBinning GetCaptureBinning();

    void SetCaptureBinning(uint level, BinningMode mode);

    void SetRotationFlag(RotationFlag rotationFlag);

    CameraInfo GetCameraInformation();

    uint GetCaptureBinningLevel();

    void SetCaptureExposure(double exposure);

    double GetCaptureExposure();

    double GetMinCaptureExposure();

    double GetMaxCaptureExposure();

    void SetCaptureGain(double gain);

    double GetCaptureGain();

    double GetMinCaptureGain();

    double GetMaxCaptureGain();

    IFrame CaptureImage();

    void StartLiveStreaming(CaptureComplete freeRunCaptureComplete);

    void StopLiveStreaming();

    void Shutdown();
}
