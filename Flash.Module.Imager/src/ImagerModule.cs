/*
 * Drives one imager module made of a camera, a rotating two-axis filter arm and an illuminator.
 * Each device call is wrapped in the base class's state transitions, and device errors become
 * ServiceResponseExceptions with imager-specific codes. The expected order is Initialize from the
 * default state to Uninitialized, then Home from Uninitialized or Ready through InHome to Ready;
 * RotateChannelTo needs Ready, while camera setters and captures run in any state except Faulted
 * and the default one. Parameterized captures and full parameter setups use retry loops that shut
 * the camera down, switch the light off, wait and reinitialize between attempts. Imaging settings
 * are read from the cache service on each use, autofocus compensation is memoized per filter, and
 * a JPEG stream server is created lazily and torn down on stop or dispose.
 */
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver.Arm;
using Talbetra.Flash.Driver.Diagnostics;
using Talbetra.Flash.Driver.Illuminator;
using Flash.Common.ServiceResponse;
using Flash.Configuration;
using Flash.DataModel.Modules;
using Flash.DataModel.Profile;
using Flash.Features.Business.HardwareStatistics.Abstractions;
using Flash.Features.Business.Maintenance.SelfTesting.Abstractions;
using Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction;
using Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction.Models;
using Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction.Settings;
using Flash.Module.Common;
using Flash.Module.Common.States;
using Flash.Module.Imager.Streamer;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Flash.Common.Services.SystemInfo.Abstractions;
using Flash.Utils.Time;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Flash.Module.Imager;

public partial class ImagerModule : ModuleBase<ModuleState>, IImagerModule
{
    private readonly AfCompensationService _afCompensationService;
    /// <summary>
    /// Memo of autofocus compensation per filter. GetAfCompensation only adds entries, so after the
    /// first lookup for a filter the compensation service is not asked for it again.
    /// </summary>
    private readonly Dictionary<OpticalFilter, double> _afCompensationForFilters = new();
    private readonly ICacheService _cacheService;
    private readonly IImagerStatisticsService _statisticsService;
    private readonly ISystemInformationProvider _systemInformationProvider;

    /// <summary>
    /// Sleeps 5000 ms between failed attempts in the capture and setup retry loops.
    /// </summary>
    private readonly IDelayer _delayer;
    /// <summary>
    /// Null until StartLiveStreaming first runs; StopLiveStreaming disposes it and sets it back to
    /// null.
    /// </summary>
    private JpegStreamServer? _streamer;

    public ImagerModule(
        int                           id,
        ICamera                       camera,
        Rotating2DArm                 filterArm,
        IIlluminator                  lightSource,
        AfCompensationService         afCompensationService,
        ICacheService                 cacheService,
        ICSWLogger                    logger,
        IImagerStatisticsService      statisticsService,
        ISystemInformationProvider    systemInformationProvider,
        ILedPowerSelector             ledPowerSelector,
        IDelayer                      delayer) : base(ModuleType.Imager, id, logger)
    {
        _afCompensationService     = afCompensationService;
        _cacheService              = cacheService;
        _statisticsService         = statisticsService;
        _systemInformationProvider = systemInformationProvider;
        Camera                     = camera;
        OpticalFilterArm           = filterArm;
        LightSource                = lightSource;
        LedPowerSelector           = ledPowerSelector;
        _delayer = delayer;
    }

    public IIlluminator LightSource { get; }

    public ICamera Camera { get; }

    public Rotating2DArm OpticalFilterArm { get; }

    public ILedPowerSelector LedPowerSelector { get; }

    /// <summary>
    /// Not stored: every access calls the cache service again, so two reads in one method, as in
    /// RotateChannelTo, each fetch the settings separately.
    /// </summary>
    public ImagingSettings ImagingSetting => _cacheService.GetImagingSettings();

    public override ServiceResponseCode GenericErrorCode => ServiceResponseCode.ImagerModuleError;

    /// <summary>
    /// Being Uninitialized rather than Ready, the module has to be homed again after a fault is
    /// cleared before RotateChannelTo, which requires Ready, is accepted.
    /// </summary>
    protected override ModuleState StateAfterClearFault => ModuleState.Uninitialized;

    protected override ModuleState StateOnFault => ModuleState.Faulted;

    protected override void ClearDeviceFaults()
    {
        _logger.LogInfo($"Module, {Name}, Clearing {Name} devices.");

        // Arm faults are cleared before the light's; each log line follows its device, so the
        // first "Faults cleared." refers to the arm.
        OpticalFilterArm.ClearFaults();
        _logger.LogInfo($"Module, {Name}, Faults cleared.");
        LightSource.ClearFaults();
        _logger.LogInfo($"Module, {Name}, Faults cleared.");

        // Setting 0 percent leaves the LED dark after its faults are cleared, so recovery does not
        // resume with the previous power.
        LightSource.SetPowerPercentage(0);
        _logger.LogInfo($"Module, {Name}, Turned off.");
    }

    protected override DiagnosticInfo GetDiagnosticInfo()
    {
        // The light source diagnostic is cast to HiPowerLedDiagnosticInfo; an illuminator
        // returning any other diagnostic type makes this throw InvalidCastException.
        return new ImagerModuleDiagnosticInfo
        {
            Identifier               = Name,
            OpticalFilterArmDiagnostic = OpticalFilterArm.GetDiagnosticInfo(),
            HiPowerLedDiagnostic       = (HiPowerLedDiagnosticInfo)LightSource.GetDiagnosticInfo(),
        };
    }

    protected override IList<MotorDiagnosticInfo> GetMotorDiagnostics()
    {
        // Motor diagnostics come only from the filter arm; ToList copies them into the IList the
        // base class expects.
        return OpticalFilterArm.GetDiagnosticInfo().MotorDiagnostics.ToList();
    }

    protected override void SelfTest(IProgress<InstrumentTestReport> progressReport, CancellationToken cancellationToken)
    {
        // Base checks run first; the LED self test follows only if they return without throwing.
        base.SelfTest(progressReport, cancellationToken);

        progressReport.Report(InstrumentTestReport.PreProcess($"Imager module Hi Power LED tests"));
        LightSource.SelfTest();
        // Read after SelfTest so the reported power, current and temperature reflect what the LED
        // test left. The three values are reported as Success whatever they are, because nothing
        // here compares them with limits.
        var hiPowerLedDiagnostic = (HiPowerLedDiagnosticInfo)LightSource.GetDiagnosticInfo();
        var diagnostics = new[]
        {
            $"{hiPowerLedDiagnostic.Identifier}: setPowerOutput={hiPowerLedDiagnostic.PowerOutputInfo}",
            $"{hiPowerLedDiagnostic.Identifier}: actualPowerOutput={hiPowerLedDiagnostic.CurrentInfo}",
            $"{hiPowerLedDiagnostic.Identifier}: ledTemperature={hiPowerLedDiagnostic.TemperatureInfo}",
        };
        foreach (var diagnostic in diagnostics)
        {
            progressReport.Report(InstrumentTestReport.Success(diagnostic));
        }
    }

    protected override void SelfTestExtended(IProgress<InstrumentTestReport> progressReport, CancellationToken cancelToken)
    {
        try
        {
            // Homing the arm is the extended test. The finally block reports each motor's homing
            // results even when Home throws, and the exception still propagates to the caller
            // after those reports.
            Home();
        }
        finally
        {
            var armDiagnostic = OpticalFilterArm.GetDiagnosticInfo();

            foreach (var motorDiagnostic in armDiagnostic.MotorDiagnostics)
            {
                var diagnostics = new[]
                {
                    $"{motorDiagnostic.Identifier}: homeStatus={motorDiagnostic.HomeStatus}",
                    $"{motorDiagnostic.Identifier}: homeFlag={motorDiagnostic.HomeFlagPosition}",
                    $"{motorDiagnostic.Identifier}: homePos={motorDiagnostic.HomePosition}",
                    $"{motorDiagnostic.Identifier}: posAfterHome={motorDiagnostic.PositionAfterHome}",
                    $"{motorDiagnostic.Identifier}: encoderPos={motorDiagnostic.EncoderPositionAfterHome}",
                };
                foreach (var diagnostic in diagnostics)
                {
                    progressReport.Report(InstrumentTestReport.Success(diagnostic));
                }
            }
        }
    }

    protected override void SelfTestPlateSensorCheck(IProgress<InstrumentTestReport> progressReport, CancellationToken cancellationToken)
    {
        // The step reports Success without checking anything.
        progressReport.Report(InstrumentTestReport.Success("Plate sensor is not available in this module"));
    }

    public void CaptureImage(out IFrame frame)
    {
        // Captures with whatever gain, exposure, binning and rotation the camera already holds.
        // Unlike the parameterized overloads it has no retry loop, so a camera error goes straight
        // to the caller.
        frame = StateTransition.Prerequisite
                               .Except(ModuleState.Faulted, default(ModuleState))
                               .Execute(() =>
                                        {
                                            var result = Camera.CaptureImage();

                                            return result;
                                        });
    }

    public void CaptureImage(out IFrame frame,
                             float gain,
                             float durationOfExposure,
                             RotationFlag rotationFlag,
                             Binning binning,
                             double lightSourcePower,
                             out CameraInfo cameraInfo,
                             bool ignoreMaxCurrentLimitation = false)
    {
        // Passing false for skipCameraInfo makes CaptureAction read camera information before the
        // frame, so cameraInfo is filled. This is the only capture overload that forwards
        // ignoreMaxCurrentLimitation.
        var tuple = StateTransition.Prerequisite
                                   .Except(ModuleState.Faulted, default(ModuleState))
                                   .Execute(() =>
                                            CaptureAction(gain,
                                                          durationOfExposure,
                                                          rotationFlag,
                                                          binning,
                                                          false,
                                                          lightSourcePower,
                                                          ignoreMaxCurrentLimitation));
        frame      = tuple.Frame;
        cameraInfo = tuple.CameraInfo;
    }

    public void CaptureImage(out IFrame frame,
                             float gain,
                             float durationOfExposure,
                             RotationFlag rotationFlag,
                             Binning binning,
                             double lightSourcePower)
    {
        // skipCameraInfo is true, so the tuple's CameraInfo is null and only the frame is kept;
        // ignoreMaxCurrentLimitation falls back to false when a retry restores the light power.
        var tuple = StateTransition.Prerequisite
                                   .Except(ModuleState.Faulted, default(ModuleState))
                                   .Execute(() =>
                                            CaptureAction(gain,
                                                          durationOfExposure,
                                                          rotationFlag,
                                                          binning,
                                                          true,
                                                          lightSourcePower));
        frame = tuple.Frame;
    }

    public void Dispose()
    {
        // Streaming is stopped before statistics are saved; StopLiveStreaming passes through a
        // guard that excludes only the default state.
        StopLiveStreaming();
        _statisticsService.SaveStatistics();
    }

    public double GetAfCompensation(OpticalFilter filter)
    {
        if (_afCompensationForFilters.TryGetValue(filter, out var compensation))
        {
            return compensation;
        }

        // The assignment expression stores the service result and returns it in one step. For
        // example, the first call for a filter asks the service and caches, say, 1.5; every later
        // call for that filter returns 1.5 from the dictionary.
        return _afCompensationForFilters[filter] = _afCompensationService.GetAfCompensation(filter);
    }

    public ICollection<OpticalFilter> GetAllSupportedFilters()
    {
        // Supported filters are the keys of the LED channel position map only; a filter listed
        // there but not in CamChannelPositions still fails the camera lookup in RotateChannelTo.
        return ImagingSetting.ChannelSetting.LedChannelPositions.Keys;
    }

    public BinningMode GetCaptureBinningMode()
    {
        return StateTransition.Prerequisite
                              .Except(ModuleState.Faulted, default(ModuleState))
                              .Execute(() => Camera.GetCaptureBinning().BinningMode);
    }

    public double GetLightSourcePower()
    {
        // The excluded states are the default one and Faulted, as for the camera methods. Device
        // errors are logged here before being wrapped as ImagerLightSourceError.
        return StateTransition.Prerequisite
                              .Except(default(ModuleState), ModuleState.Faulted)
                              .Execute(() =>
                                       {
                                           try
                                           {
                                               return LightSource.GetPowerPercentage();
                                           }
                                           catch (Exception ex)
                                           {
                                               const string msg =
                                                   "Error occurred while retrieving light power source of imager module";
                                               _logger.LogException(msg, ex);
                                               throw new ServiceResponseException(msg,
                                                                                  ServiceResponseCode.ImagerLightSourceError,
                                                                                  ex);
                                           }
                                       });
    }

    public double GetLightSourcePowerInAmperes()
    {
        // Same guard and error wrapping as GetLightSourcePower, but reads LightSource.GetPower
        // instead of the percentage; the logged message does not distinguish the two reads.
        return StateTransition.Prerequisite
                              .Except(default(ModuleState), ModuleState.Faulted)
                              .Execute(() =>
                                       {
                                           try
                                           {
                                               return LightSource.GetPower();
                                           }
                                           catch (Exception ex)
                                           {
                                               const string msg =
                                                   "Error occurred while retrieving light power source of imager module";
                                               _logger.LogException(msg, ex);
                                               throw new ServiceResponseException(msg,
                                                                                  ServiceResponseCode.ImagerLightSourceError,
                                                                                  ex);
                                           }
                                       });
    }

    public OpticalFilter GetOpticalFilter(string filterName)
    {
        // Enum.TryParse is case-sensitive here and also accepts numeric text, so "3" yields the
        // value 3 even if no named filter has it. Null, empty or unknown names give
        // OpticalFilter.Empty.
        return Enum.TryParse(filterName, out OpticalFilter value) ? value : OpticalFilter.Empty;
    }

    public void Home()
    {
        // Accepted from Uninitialized or Ready, so an already homed module can be homed again. Arm
        // errors become ImagerHomingError without being logged here, unlike in Initialize and
        // RotateChannelTo.
        StateTransition.Prerequisite
                       .Any(ModuleState.Uninitialized, ModuleState.Ready)
                       .Begin(ModuleState.InHome)
                       .End(ModuleState.Ready)
                       .Execute(() =>
                                {
                                    try
                                    {
                                        OpticalFilterArm.Home();
                                    }
                                    catch (Exception ex)
                                    {
                                        const string msg = "Error occurred when homing imager module";
                                        throw new ServiceResponseException(msg,
                                                                           ServiceResponseCode.ImagerHomingError,
                                                                           ex);
                                    }
                                });
    }

    public void Initialize()
    {
        // Accepted only from the default state and leaves the module Uninitialized; Home then
        // brings it to Ready.
        StateTransition.Prerequisite
                       .Any(default(ModuleState))
                       .Begin(ModuleState.Uninitialized)
                       .Execute(() =>
                                {
                                    try
                                    {
                                        // Devices start in the order arm, light, camera. If one
                                        // throws, those before it stay initialized, and the error
                                        // is logged and wrapped as ImagerStartupError.
                                        OpticalFilterArm.Initialize();
                                        LightSource.Initialize();
                                        Camera.Initialize();
                                    }
                                    catch (Exception ex)
                                    {
                                        _logger.LogException("Error occurred when initializing imager module", ex);
                                        throw new ServiceResponseException(
                                            "Error occurred when initializing imager module",
                                            ServiceResponseCode.ImagerStartupError,
                                            ex);
                                    }
                                });
    }

    public Dictionary<ArmAxes, DateTime> RotateLedAndCamFilterTo(OpticalFilter channel)
    {
        // The same filter is used for both the LED side and the camera side of the arm.
        var filterPair = new OpticalFilterPair
        {
            Led    = channel,
            Camera = channel,
        };
        return RotateChannelTo(filterPair);
    }

    public Dictionary<ArmAxes, DateTime> RotateChannelTo(OpticalFilter ledChannel, OpticalFilter camChannel)
    {
        var filterPair = new OpticalFilterPair
        {
            Led    = ledChannel,
            Camera = camChannel,
        };
        return RotateChannelTo(filterPair);
    }

    public Dictionary<ArmAxes, DateTime> RotateChannelTo(OpticalFilterPair pair)
    {
        // Both position lookups happen before the state guard, so an unconfigured filter throws
        // from the lookup itself, is not logged, and is not wrapped in ImagerSetFilterError.
        var ledPFilterPosition   = ImagingSetting.ChannelSetting.LedChannelPositions[pair.Led];
        var cameraFilterPosition = ImagingSetting.ChannelSetting.CamChannelPositions[pair.Camera];

        // Replaced inside the lambda by the arm's per-axis times, so the return value is whatever
        // MoveRotational returned.
        var filterSetTimes = new Dictionary<ArmAxes, DateTime>();
        StateTransition.Prerequisite
                       .Any(ModuleState.Ready)
                       .Begin(ModuleState.InUse)
                       .End(ModuleState.Ready)
                       .Execute(() =>
                                {
                                    try
                                    {
                                        filterSetTimes =
                                            OpticalFilterArm.MoveRotational(ledPFilterPosition,
                                                                            cameraFilterPosition,
                                                                            double.NaN,
                                                                            double.NaN,
                                                                            false);
                                        // Filter usage is counted only after the arm move
                                        // succeeded; a failed move leaves the statistics
                                        // unchanged.
                                        _statisticsService.IncrementFilterUsage(pair.Led, pair.Camera);
                                    }
                                    catch (Exception ex)
                                    {
                                        const string msg = "Error occurred when rotating imager channel";
                                        _logger.LogException(msg, ex);
                                        throw new ServiceResponseException(msg,
                                                                           ServiceResponseCode.ImagerSetFilterError,
                                                                           ex);
                                    }
                                });

        return filterSetTimes;
    }

    public void SetCaptureBinning(Binning binning)
    {
        // Unlike SetupCameraParameters there is no validation and no retry; the level and mode go
        // straight to the camera.
        StateTransition.Prerequisite
                       .Except(ModuleState.Faulted, default(ModuleState))
                       .Execute(() => Camera.SetCaptureBinning(binning.Level, binning.Mode));
    }

    public void SetCaptureExposure(SpinCameraParamDirection direction)
    {
        // Negative and Positive step 0.001 inside the limits rather than onto them. For example,
        // with limits 0.01 and 2.0 they set 0.011 and 1.999. Rewind restores ExposureDuration. Any
        // other direction does nothing, and none of these cases pass through the range check of
        // the double overload.
        switch (direction)
        {
            case SpinCameraParamDirection.Negative:
                SetCameraCaptureExposure(MinExposureDuration + 0.001);
                break;

            case SpinCameraParamDirection.Positive:
                SetCameraCaptureExposure(MaxExposureDuration - 0.001);
                break;

            case SpinCameraParamDirection.Rewind:
                SetCameraCaptureExposure(ExposureDuration);
                break;
        }
    }

    public void SetCaptureExposure(double exposure)
    {
        // Bounds are inclusive, so an exposure equal to MinExposureDuration or MaxExposureDuration
        // passes. The check runs before the state guard, so an out-of-range value is rejected in
        // any state.
        if (exposure < MinExposureDuration || exposure > MaxExposureDuration)
        {
            throw new ServiceResponseException($"Exposure : {exposure} is out of range.",
                                               ServiceResponseCode.CameraExposureOutOfRange);
        }

        SetCameraCaptureExposure(exposure);
    }

    public void SetCaptureGain(double gain)
    {
        // Same inclusive check as for exposure, against MinGain and MaxGain, made before the state
        // guard.
        if (gain < MinGain || gain > MaxGain)
        {
            throw new ServiceResponseException($"Gain : {gain} is out of range.",
                                               ServiceResponseCode.CameraGainOutOfRange);
        }

        StateTransition.Prerequisite
                       .Except(ModuleState.Faulted, default(ModuleState))
                       .Execute(() => Camera.SetCaptureGain(gain));
    }

    public void SetLightSourcePower(double relativePower, bool ignoreMaxCurrentLimitation = false)
    {
        // Only the default state is excluded, so the light can be changed, including switched off,
        // while the module is Faulted. The retry loops call this with 0 after a failure. Errors
        // are wrapped without being logged.
        StateTransition.Prerequisite
                       .Except(default(ModuleState))
                       .Execute(() =>
                                {
                                    try
                                    {
                                        LightSource.SetPowerPercentage(relativePower, ignoreMaxCurrentLimitation);
                                    }
                                    catch (Exception ex)
                                    {
                                        const string msg =
                                            "Error occurred when setting light power source of imager module";
                                        throw new ServiceResponseException(msg,
                                                                           ServiceResponseCode.ImagerLightSourceError,
                                                                           ex);
                                    }
                                });
    }

    public void SetRotationFlag(RotationFlag rotationFlag)
    {
        StateTransition.Prerequisite
                       .Except(ModuleState.Faulted, default(ModuleState))
                       .Execute(() => Camera.SetRotationFlag(rotationFlag));
    }

    public void StartLiveStreaming(int port)
    {
        StateTransition.Prerequisite
                       .Except(ModuleState.Faulted, default(ModuleState))
                       .Execute(() =>
                                {
                                    // The server is built once and reused: a second start while
                                    // one exists calls Start again on the same instance, built
                                    // with the fixed arguments 30 and 5.
                                    _streamer ??= new JpegStreamServer(Camera, _logger, _systemInformationProvider, 30, 5);

                                    _streamer.Start(port);
                                });
    }

    public void StopLiveStreaming()
    {
        // Because only the default state is excluded, Dispose can stop streaming after a fault.
        // With no server it returns without doing anything.
        StateTransition.Prerequisite
                       .Except(default(ModuleState))
                       .Execute(() =>
                                {
                                    if (_streamer == null)
                                    {
                                        return;
                                    }

                                    _streamer.Stop();
                                    _streamer.Dispose();
                                    // Clearing the field makes the next StartLiveStreaming create
                                    // a fresh server instead of reusing the disposed one.
                                    _streamer = null;
                                });
    }

    public void SetupCameraParameters(float       gain
                                    , float       durationOfExposure
                                    , RotationFlag rotationFlag
                                    , Binning      binning
                                    , double       lightSourcePower
                                    , bool         ignoreMaxCurrentLimitation = false)
    {
        // Configures the camera without taking a frame, under the same five-attempt retry policy
        // as the parameterized captures.
        StateTransition.Prerequisite
                       .Except(ModuleState.Faulted, default(ModuleState))
                       .Execute(() => SetupCameraParametersAction(gain,
                                                                  durationOfExposure,
                                                                  rotationFlag,
                                                                  binning,
                                                                  lightSourcePower,
                                                                  ignoreMaxCurrentLimitation));
    }

    /// <summary>
    /// These three only forward to the statistics service and, unlike the device methods, are not
    /// guarded by the module state.
    /// </summary>
    public void SaveStatistics()
    {
        _statisticsService.SaveStatistics();
    }

    public void IncrementModuleUsageCount()
    {
        _statisticsService.IncrementModuleUsageCount(true);
    }

    public void UpdateCalibrationDate()
    {
        _statisticsService.UpdateCalibrationDate(true);
    }

    private (IFrame Frame, CameraInfo CameraInfo) CaptureAction(float       gain,
                                                                float       durationOfExposure,
                                                                RotationFlag rotationFlag,
                                                                Binning      binning,
                                                                bool         skipCameraInfo,
                                                                double       lightSourcePower,
                                                                bool         ignoreMaxCurrentLimitation = false)
    {
        // Five attempts in all: indexes 0 to 4, and the catch rethrows when i reaches 4. At most
        // four 5000 ms waits, 20 seconds, pass before the last error reaches the caller.
        const int maxRetryCount = 5;
        bool      retry         = default;
        for (var i = 0; i < maxRetryCount; i++)
        {
            try
            {
                // The first attempt trusts the settings already on the camera. After a failure the
                // camera was shut down, so it is reinitialized and gain, exposure, rotation,
                // binning and light power are applied again before the next capture.
                if (retry)
                {
                    //Reset camera
                    Camera.Initialize();
                    // An out-of-range exposure or gain throws here and is caught by the same loop,
                    // so on a retry it uses up the remaining attempts and waits before surfacing.
                    SetupCameraParametersInternal(gain, durationOfExposure, rotationFlag, binning);
                    SetLightSourcePower(lightSourcePower, ignoreMaxCurrentLimitation);
                }

                // Camera information is read before the frame, so a failure in that read also
                // triggers the retry path.
                var cameraInfo = skipCameraInfo ? null : Camera.GetCameraInformation();
                var result     = (frame: Camera.CaptureImage(), cameraInfo);
                return result;
            }
            catch (Exception ex)
            {
                //Try shutting down camera and turn off light
                CameraShutdownSafe();
                // Shutdown errors are swallowed by CameraShutdownSafe, but this call is outside
                // any try. If switching the light off throws, that exception leaves the method in
                // place of the capture error and no further attempt is made.
                SetLightSourcePower(0);

                // Here i >= 4 means the fifth attempt, maxRetryCount - 1; the bare throw keeps the
                // original exception and its stack trace.
                if (i >= 4)
                {
                    _logger.LogError("An error occurred while capturing image, No more retry.", ex);
                    throw;
                }

                _logger.LogError("An error occurred while capturing image, Retry imaging capture image.", ex);

                //wait 5 seconds to recover
                _delayer.ThreadSleep(5000);
                retry = true;
            }
        }

        // Not reached: each pass either returns a result or, on the fifth failure, rethrows. The
        // statement gives the method a terminating path after the loop.
        throw new InvalidOperationException();
    }

    private void SetCameraCaptureExposure(double exposure)
    {
        // Shared by both SetCaptureExposure overloads; it carries the camera state guard but no
        // range check of its own.
        StateTransition.Prerequisite
                       .Except(ModuleState.Faulted, default(ModuleState))

                       .Execute(() => Camera.SetCaptureExposure(exposure));
    }

    private void SetupCameraParametersAction(float       gain
                                           , float       durationOfExposure
                                           , RotationFlag rotationFlag
                                           , Binning      binning
                                           , double       lightSourcePower
                                           , bool         ignoreMaxCurrentLimitation)
    {
        const int maxRetryCount = 5;
        bool      retry         = default;
        // Same five-attempt policy as CaptureAction, but the parameters are applied on every
        // attempt, including the first. A retry also reinitializes the camera and restores the
        // light power before they are reapplied.
        for (var i = 0; i < maxRetryCount; i++)
        {
            try
            {
                if (retry)
                {
                    //Reset camera
                    Camera.Initialize();
                    SetLightSourcePower(lightSourcePower, ignoreMaxCurrentLimitation);
                }

                // Validation failures from here are caught by the loop too. An out-of-range gain
                // or exposure therefore shuts the camera down, turns the light off and is tried
                // five times, with about 20 seconds of waiting, before the exception reaches the
                // caller.
                SetupCameraParametersInternal(gain, durationOfExposure, rotationFlag, binning);

                return;
            }
            catch (Exception ex)
            {
                //Try shutting down camera and turn off light
                CameraShutdownSafe();
                SetLightSourcePower(0);
                if (i >= 4)
                {
                    _logger.LogError("An error occurred while capturing image, No more retry.", ex);
                    throw;
                }

                _logger.LogError("An error occurred while capturing image, Retry imaging capture image.", ex);

                //wait 5 seconds to recover
                _delayer.ThreadSleep(5000);
                retry = true;
            }
        }

        throw new InvalidOperationException();
    }

    private void SetupCameraParametersInternal(float       gain
                                             , float       durationOfExposure
                                             , RotationFlag rotationFlag
                                             , Binning      binning)
    {
        // Limits are asked from the camera on each call, and both ends are inclusive. For example,
        // with a range of 10 to 1000, 1000 passes and 1000.5 throws CameraExposureOutOfRange.
        var minDuration = Camera.GetMinCaptureExposure();
        var maxDuration = Camera.GetMaxCaptureExposure();
        if (durationOfExposure < minDuration || durationOfExposure > maxDuration)
        {
            throw new ServiceResponseException($"Exposure: {durationOfExposure} is out of range " +
                                                   $"min:{minDuration}-max:{maxDuration}.",
                                               ServiceResponseCode.CameraExposureOutOfRange);
        }

        var minGain = Camera.GetMinCaptureGain();
        var maxGain = Camera.GetMaxCaptureGain();
        if (gain < minGain || gain > maxGain)
        {
            throw new ServiceResponseException($"Gain: {gain} is out of range min:{minGain}-max:{maxGain}.",
                                               ServiceResponseCode.CameraGainOutOfRange);
        }

        // Nothing is written until both checks pass, so this method leaves the camera's settings
        // untouched on rejection. The writes then run in the order binning, gain, exposure,
        // rotation.
        Camera.SetCaptureBinning(binning.Level, binning.Mode);
        Camera.SetCaptureGain(gain);
        Camera.SetCaptureExposure(durationOfExposure);
        Camera.SetRotationFlag(rotationFlag);
    }

    private void CameraShutdownSafe()
    {
        // Errors from Shutdown are logged and swallowed so the retry loops can go on to switch the
        // light off and try again.
        try
        {
            Camera.Shutdown();
        }
        catch (Exception ex)
        {
            _logger.LogError("Error", ex);
        }
    }

    private Version GetCameraVersion()
    {
        Camera.GetVersion(out var vs);

        // A version string that does not parse yields new Version(), which is 0.0, instead of an
        // exception.
        return Version.TryParse(vs, out var version) ? version : new Version();
    }

    private void ShutdownDevices()
    {
        // Devices stop in the order light, arm, camera, with no error handling: if one throws, the
        // later ones are not shut down.
        LightSource.Shutdown();
        OpticalFilterArm.Shutdown();
        Camera.Shutdown();
    }
}
