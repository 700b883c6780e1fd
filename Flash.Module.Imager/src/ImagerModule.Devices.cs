using System.Collections.Generic;
using Flash.Common.ServiceResponse;
using Flash.DataModel;
using Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction.Models;
using Flash.Module.Common.States;
using Flash.Storages.Cache.Abstractions.Extensions;
using Talbetra.Flash.Driver.Arm;

namespace Flash.Module.Imager;

public partial class ImagerModule
{
    public double MinGain => Camera.GetMinCaptureGain();

    public double MaxGain => Camera.GetMaxCaptureGain();

    public double MinExposureDuration => Camera.GetMinCaptureExposure();

    public double MaxExposureDuration => Camera.GetMaxCaptureExposure();

    /// <summary>
    /// The capture exposure of the capture settings, which a rewind returns to.
    /// </summary>
    private double ExposureDuration => _cacheService.GetCaptureSettings().ExposureTime;

    public CameraInfo GetCameraInformation() =>
        StateTransition.Prerequisite
                       .Except(ModuleState.Faulted, default(ModuleState))
                       .Execute(() => Camera.GetCameraInformation());

    public double GetCaptureExposure() =>
        StateTransition.Prerequisite
                       .Except(ModuleState.Faulted, default(ModuleState))
                       .Execute(() => Camera.GetCaptureExposure());

    public double GetCaptureGain() =>
        StateTransition.Prerequisite
                       .Except(ModuleState.Faulted, default(ModuleState))
                       .Execute(() => Camera.GetCaptureGain());

    public void Shutdown()
    {
        _logger.LogInfo($"Module, {Name}, Shutdown.");
        StopLiveStreaming();
        _statisticsService.SaveStatistics();
        StateTransition.Begin(ModuleState.ShutdownBusy)
                       .End(default(ModuleState))
                       .Execute(ShutdownDevices);
    }

    protected override IEnumerable<DeviceBasicInfo> GetDeviceBasicInfo()
    {
        var infos = new List<DeviceBasicInfo>
        {
            DeviceBasicInfo.Create("Camera", GetCameraVersion, () =>
            {
                Camera.GetSerialNumber(out var serialNumber);
                return serialNumber;
            }, () => 0, _logger)
        };

        foreach (var motor in OpticalFilterArm.Motors.Values)
        {
            infos.Add(DeviceBasicInfo.Create(motor.Name, motor.GetVersion, motor.GetSerialNumber, motor.GetHardwareVersion,
                _logger));
        }

        return infos;
    }
}
