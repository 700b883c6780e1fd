/*
 * Declares the contract for an imaging module that ties a camera, a light source, an LED power
 * selector and a rotating optical filter arm together with statistics, homing and self-test
 * support. Callers can capture a frame with the current settings or with explicit gain, exposure,
 * rotation, binning and light power, or apply those settings without capturing. Filter rotations
 * return a time per arm axis. The same file also declares two small interfaces for per-filter LED
 * power data.
 */
using System.Collections.Generic;
using Flash.Configuration;
using Flash.DataModel.Modules;
using Flash.Module.Common;
using Flash.Features.Business.Maintenance.SelfTesting.Abstractions;
using Flash.Module.Common.States;
using Talbetra.Flash.Driver.Illuminator;
using Talbetra.Flash.Driver.Arm;
using Flash.Common.ServiceResponse;
using Flash.DataModel.Profile;
using Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction;
using Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction.Models;
using Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction.Settings;

namespace Flash.Module.Imager
{
    public interface IImagerModule : IModuleWithStatistics<ModuleState>, IModuleWithHome, ISelfTestModule
    {
        ILedPowerSelector LedPowerSelector { get; }
        /// <summary>
        /// The min and max exposure and gain pairs give the bounds callers can check against before
        /// passing values to the setters and capture overloads.
        /// </summary>
        double MaxExposureDuration { get; }
        double MaxGain { get; }
        double MinExposureDuration { get; }
        double MinGain { get; }
        IIlluminator LightSource { get; }
        ICamera Camera { get; }
        ImagingSettings ImagingSetting { get; }
        /// <summary>
        /// Dictates the which optical filter used by the LED.
        /// </summary>
        Rotating2DArm OpticalFilterArm { get; } 

        ServiceResponseCode GenericErrorCode { get; }

        void CaptureImage(out IFrame frame);

        /// <summary>
        /// This is the fullest capture overload: it also returns camera information through an out
        /// parameter, and its limit flag defaults to false, so the LED current limit is kept unless
        /// a caller opts out.
        /// </summary>
        void CaptureImage(
             out IFrame frame, 
             float gain,
             float durationOfExposure,
             RotationFlag rotationFlag, 
             Binning binning, 
             double lightSourcePower,
             out CameraInfo cameraInfo, 
             bool ignoreMaxCurrentLimitation = false 
        );

        /// <summary>
        /// Takes the same settings as the fuller overload but returns no camera information and
        /// offers no way to skip the current limit.
        /// </summary>
        void CaptureImage(
             out IFrame frame,
             float gain,
             float durationOfExposure,
             RotationFlag rotationFlag,
             Binning binning,
             double lightSourcePower  
        );

        /// <summary>
        /// Accepts the same settings as the fullest capture overload but only applies them, so a
        /// later capture call can reuse them.
        /// </summary>
        void SetupCameraParameters( float gain,
                                             float durationOfExposure,
                                             RotationFlag rotationFlag, 
                                             Binning binning, 
                                             double lightSourcePower, 
                                             bool ignoreMaxCurrentLimitation = false );
       
        double GetAfCompensation(OpticalFilter filter);

        ICollection<OpticalFilter> GetAllSupportedFilters();

        CameraInfo GetCameraInformation();

        BinningMode GetCaptureBinningMode();

        double GetCaptureExposure();

        double GetCaptureGain();

        double GetLightSourcePower();

        /// <summary>
        /// Gets the light source power in amperes.
        /// </summary>
        /// <returns></returns>
        double GetLightSourcePowerInAmperes();

        OpticalFilter GetOpticalFilter(string filterName);

        void IncrementModuleUsageCount();

        void Initialize();

        /// <summary>
        /// Rotates the LED filter and the camera filter to the specified channel.
        /// </summary>
        Dictionary<ArmAxes, DateTime> RotateLedAndCamFilterTo(OpticalFilter channel);

        /// <summary>
        /// Lets the LED filter and the camera filter be set to different channels, while the pair
        /// overload below passes both in one value.
        /// </summary>
        Dictionary<ArmAxes, DateTime> RotateChannelTo(OpticalFilter ledChannel, OpticalFilter camChannel );
        Dictionary<ArmAxes, DateTime> RotateChannelTo(OpticalFilterPair pair);

        void SetCaptureBinning(Binning binningMode);

        void SetCaptureExposure(double exposure);
        /// <summary>
        /// Takes a direction in place of an absolute exposure value, so the step size is left to
        /// the implementation.
        /// </summary>
        void SetCaptureExposure(SpinCameraParamDirection direction);

        void SetCaptureGain(double gain);
        /// <summary>
        /// Power is given as a relative value, unlike the ampere reading above, and the limit flag
        /// defaults to false.
        /// </summary>
        void SetLightSourcePower(double relativePower, bool ignoreMaxCurrentLimitation = false);

        void SetRotationFlag(RotationFlag rotationFlag);

        void Shutdown();

        /// <summary>
        /// Streams on the given port until the stop method below is called.
        /// </summary>
        void StartLiveStreaming(int port);
        void StopLiveStreaming();
    }

    public interface ILedPowerSelector
    {
        /// <summary>
        /// Returns a power value keyed by each requested filter.
        /// </summary>
        IReadOnlyDictionary<OpticalFilter, double> GetOptimalLedPowers( IReadOnlyCollection<OpticalFilter> opticalFilters);
    }

    public interface ILedPowerService
    {
        /// <summary>
        /// Exposes two read-only per-filter maps, one of relative LED powers and one of LED
        /// currents.
        /// </summary>
        IReadOnlyDictionary<OpticalFilter, double> EepromRelativeLedPower { get; }
        IReadOnlyDictionary<OpticalFilter, double> EepromLedCurrents { get; }
    }
}
