/*
 * Drives one camera through a client library, keeping the camera's settings cached in fields so
 * that captures and getters can check against them without asking the camera each time. Initialize
 * connects with up to three attempts, restarting the camera service after each failed one, then
 * reads every parameter into the caches and starts acquisition. After that, setters write to the
 * camera and read the value back into the cache, and CaptureImage triggers, grabs and checks
 * frames against the cached exposure, gain and size. All camera calls go through InvokeInterop,
 * which retries each failed call once, and they run under _syncRoot so the live-stream thread and
 * callers never interleave camera commands.
 */
using Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction;
using Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction.Models;
using Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction.Settings;
using Flash.Infrastructure.DeviceAdapters.CameraAdapter.SpinCameraClient;
using Flash.Infrastructure.DeviceAdapters.CameraAdapter.SpinCameraClient.Dto;
using Talbetra.Flash.Common.Logger;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Flash.Infrastructure.DeviceAdapters.CameraAdapter.Core.SpinCamera
{
    public sealed class SpinCamera : ICamera
    {
        /// <summary>
        /// Used both by the Gain setter, to skip camera calls for tiny changes, and by
        /// IsPhotoParamsValid, to accept a frame whose gain is this close to the cached one.
        /// </summary>
        private const double GAIN_TOLERANCE = 0.001;
        /// <summary>
        /// Shutter tolerance in milliseconds; it plays the same two roles as GAIN_TOLERANCE, for
        /// exposure.
        /// </summary>
        private const double SHUTTER_TOLERANCE = 0.01;
        private readonly CameraSettings _settings;
        private readonly ICSWLogger _logger;
        /// <summary>
        /// Guards every camera call and the cached parameter fields, so a capture on the
        /// live-stream thread cannot overlap a parameter change.
        /// </summary>
        private readonly object _syncRoot = new();
        /// <summary>
        /// A lock separate from _syncRoot, so StopLiveStreaming can wait for the loop while the
        /// loop itself still takes _syncRoot inside CaptureImage.
        /// </summary>
        private readonly object _liveStreamingLoopTaskSync = new();
        private SpinCameraLib? _cameraLib;
        private CameraParametersInitializer? _parametersInitializer;
        private BinningMode _binningMode;
        private uint _binningLevel;
        private volatile bool _disposed;
        private CancellationTokenSource? _liveStreamingLoopCancellation;
        private int[]? _supportedBinnings;
        private RotationFlag _rotationFlag;
        private Size _resolution;
        private string? _firmwareVersion;
        private string? _vendorName;
        private string? _modelName;
        private string? _serialNumber;
        private string? _sensorDescription;
        private Task? _liveStreamingLoopTask;
        private double _gain;
        /// <summary>
        /// NaN means the limit is not yet cached. The Min/Max getters then read it from the camera,
        /// and Dispose resets these fields to NaN.
        /// </summary>
        private double _minGain = double.NaN;
        private double _maxGain = double.NaN;
        /// <summary>
        /// Exposure in milliseconds. Camera ExposureTime values are divided by 1000 before they are
        /// stored here.
        /// </summary>
        private double _shutter;
        private double _minShutter = double.NaN;
        private double _maxShutter = double.NaN;
        private double _balanceRatioBlue;
        private double _balanceRatioRed;
        private double _gamma;
        private Sharpening? _sharpening;
        private double _blackLevel = double.NaN;

        /// <summary>
        /// Only Mono8 can be built through this constructor. The chained constructor runs first, so
        /// _settings is already assigned when BitPerPixel is checked, and any value other than 8 is
        /// rejected.
        /// </summary>
        public SpinCamera(CameraSettings settings, ICSWLogger logger)
            : this(SpinCameraPixelFormat.Mono8, settings, logger)
        {
            if (_settings.BitPerPixel != 8)
            {
                throw new NotSupportedException($"Unsupported bit per pixel value (BitPerPixel: {_settings.BitPerPixel})");
            }
        }

        private SpinCamera(SpinCameraPixelFormat pixelFormat, CameraSettings settings, ICSWLogger logger)
        {
            _settings = settings;
            _logger = logger;
            PixelFormat = pixelFormat;
        }

        /// <summary>
        /// Lets an undisposed instance still close the camera library; Dispose suppresses this once
        /// it has run.
        /// </summary>
        ~SpinCamera()
        {
            Dispose();
        }

        private SpinCameraPixelFormat PixelFormat { get; }

        /// <summary>
        /// Reads return the cached value without a camera call; writes go to the camera unless the
        /// change is within GAIN_TOLERANCE.
        /// </summary>
        private double Gain
        {
            get
            {
                lock (_syncRoot)
                {
                    return _gain;
                }
            }

            set
            {
                lock (_syncRoot)
                {
                    // Example: cached 5.0 and requested 5.0005 differ by 0.0005, below 0.001, so
                    // only the cache changes and no camera call is made.
                    if (Math.Abs(_gain - value) < GAIN_TOLERANCE)
                    {
                        _gain = value;
                    }
                    else
                    {
                        SpinCameraParamFloat64 paramGain = new SpinCameraParamFloat64();

                        // Writes the gain and then reads it back in one batch, so the cache holds
                        // what the camera reports and not the requested number; the read also
                        // refreshes both limits.
                        InvokeInterop(new Func<int>[] { () => _cameraLib!.SetParamFloat64("Gain", value),
                            () => _cameraLib!.GetParamFloat64("Gain", ref paramGain) });

                        _gain = paramGain.Value;
                        _minGain = paramGain.Min;
                        _maxGain = paramGain.Max;
                    }

                    _logger.LogInfo($"Set Gain min/max: {_minGain}/{_maxGain}, value:{_gain}.");
                }
            }
        }

        /// <summary>
        /// Lazily cached: the camera is read only while _maxGain is NaN, and that read also fills
        /// the current gain and the minimum.
        /// </summary>
        private double MaxGain
        {
            get
            {
                lock (_syncRoot)
                {
                    if (!double.IsNaN(_maxGain))
                    {
                        return _maxGain;
                    }

                    SpinCameraParamFloat64 paramGain = new SpinCameraParamFloat64();

                    InvokeInterop(() => _cameraLib!.GetParamFloat64("Gain", ref paramGain));

                    _gain = paramGain.Value;
                    _minGain = paramGain.Min;
                    _maxGain = paramGain.Max;

                    _logger.LogInfo($"Set MaxGain min/max: {_minGain}/{_maxGain}, value:{_gain}.");

                    return paramGain.Max;
                }
            }
        }

        /// <summary>
        /// Lazily cached like MaxGain; the camera reads only while _maxShutter is NaN.
        /// </summary>
        private double MaxShutter
        {
            get
            {
                lock (_syncRoot)
                {
                    if (!double.IsNaN(_maxShutter))
                    {
                        return _maxShutter;
                    }

                    SpinCameraParamFloat64 paramShutter = new();

                    InvokeInterop(() => _cameraLib!.GetParamFloat64("ExposureTime", ref paramShutter));

                    // The camera's ExposureTime is 1000 times the millisecond figure, so 20000
                    // becomes 20.0 ms; value, min and max are all scaled the same way.
                    paramShutter.Value /= 1000.0;
                    paramShutter.Min /= 1000.0;
                    paramShutter.Max /= 1000.0;

                    _shutter = paramShutter.Value;
                    _maxShutter = paramShutter.Max;
                    _minShutter = paramShutter.Min;

                    _logger.LogInfo($"Set MaxShutter min/max: {_minShutter}/{_maxShutter}, value: {_shutter}");

                    return paramShutter.Max;
                }
            }
        }

        /// <summary>
        /// Not cached: each read selects the blue channel and queries BalanceRatio again. Mono
        /// formats have no balance ratio, so 0.0 is returned without a camera call.
        /// </summary>
        private double MaxWhiteBalanceBlueRatio
        {
            get
            {
                lock (_syncRoot)
                {
                    if (IsMono())
                    {
                        return 0.0;
                    }

                    SpinCameraParamFloat64 paramBalanceRatioBlue = new();

                    // The selector must be set before reading, because BalanceRatio reports
                    // whichever channel is selected.
                    InvokeInterop(new Func<int>[] {
                        () => _cameraLib!.SetParamEnumeration("BalanceRatioSelector", "Blue"),
                        () => _cameraLib!.GetParamFloat64("BalanceRatio", ref paramBalanceRatioBlue) });

                    return paramBalanceRatioBlue.Max;
                }
            }
        }

        /// <summary>
        /// Same as the blue variant but with the red channel selected. Mono formats return 0.0.
        /// </summary>
        private double MaxWhiteBalanceRedRatio
        {
            get
            {
                lock (_syncRoot)
                {
                    if (IsMono())
                    {
                        return 0.0;
                    }

                    SpinCameraParamFloat64 paramBalanceRatioRed = new();

                    InvokeInterop(new Func<int>[] {
                        () => _cameraLib!.SetParamEnumeration("BalanceRatioSelector", "Red"),
                        () => _cameraLib!.GetParamFloat64("BalanceRatio", ref paramBalanceRatioRed) });

                    return paramBalanceRatioRed.Max;
                }
            }
        }

        /// <summary>
        /// Lazily cached like MaxGain; a camera read also refreshes the current gain and the
        /// maximum.
        /// </summary>
        private double MinGain
        {
            get
            {
                lock (_syncRoot)
                {
                    if (!double.IsNaN(_minGain))
                    {
                        return _minGain;
                    }

                    SpinCameraParamFloat64 paramGain = new();

                    InvokeInterop(() => _cameraLib!.GetParamFloat64("Gain", ref paramGain));

                    _gain = paramGain.Value;
                    _minGain = paramGain.Min;
                    _maxGain = paramGain.Max;

                    _logger.LogInfo($"Set MinGain min/max: {_minGain}/{_maxGain}, value:{_gain}.");

                    return paramGain.Min;
                }
            }
        }

        /// <summary>
        /// Lazily cached like MaxShutter, with the same division by 1000.
        /// </summary>
        private double MinShutter
        {
            get
            {
                lock (_syncRoot)
                {
                    if (!double.IsNaN(_minShutter))
                    {
                        return _minShutter;
                    }

                    SpinCameraParamFloat64 paramShutter = new();

                    InvokeInterop(() => _cameraLib!.GetParamFloat64("ExposureTime", ref paramShutter));

                    paramShutter.Value /= 1000.0;
                    paramShutter.Min /= 1000.0;
                    paramShutter.Max /= 1000.0;

                    _shutter = paramShutter.Value;
                    _minShutter = paramShutter.Min;
                    _maxShutter = paramShutter.Max;

                    _logger.LogInfo($"Set MinShutter min/max: {_minShutter}/{_maxShutter}, value: {_shutter}");

                    return paramShutter.Min;
                }
            }
        }

        /// <summary>
        /// Reads the blue channel's minimum each time. Mono formats return 0.0.
        /// </summary>
        private double MinWhiteBalanceBlueRatio
        {
            get
            {
                lock (_syncRoot)
                {
                    if (IsMono())
                    {
                        return 0.0;
                    }

                    SpinCameraParamFloat64 paramBalanceRatioBlue = new();

                    InvokeInterop(new Func<int>[] {
                        () => _cameraLib!.SetParamEnumeration("BalanceRatioSelector", "Blue"),
                        () => _cameraLib!.GetParamFloat64("BalanceRatio", ref paramBalanceRatioBlue) });

                    return paramBalanceRatioBlue.Min;
                }
            }
        }

        /// <summary>
        /// Reads the red channel's minimum each time. Mono formats return 0.0.
        /// </summary>
        private double MinWhiteBalanceRedRatio
        {
            get
            {
                lock (_syncRoot)
                {
                    if (IsMono())
                    {
                        return 0.0;
                    }

                    SpinCameraParamFloat64 paramBalanceRatioRed = new();

                    InvokeInterop(new Func<int>[] {
                        () => _cameraLib!.SetParamEnumeration("BalanceRatioSelector", "Red"),
                        () => _cameraLib!.GetParamFloat64("BalanceRatio", ref paramBalanceRatioRed) });

                    return paramBalanceRatioRed.Min;
                }
            }
        }

        /// <summary>
        /// Value in milliseconds. Reads come from the cache; writes skip the camera when the change
        /// is within SHUTTER_TOLERANCE.
        /// </summary>
        private double Shutter
        {
            get
            {
                lock (_syncRoot)
                {
                    return _shutter;
                }
            }

            set
            {
                lock (_syncRoot)
                {
                    if (Math.Abs(_shutter - value) < SHUTTER_TOLERANCE)
                    {
                        _shutter = value;
                    }
                    else
                    {
                        SpinCameraParamFloat64 paramShutter = new SpinCameraParamFloat64();

                        // The millisecond value is multiplied by 1000 for the camera (20.0 becomes
                        // 20000), then read back, so the cache holds the camera's accepted
                        // exposure and its current limits.
                        InvokeInterop(new Func<int>[] { () => _cameraLib!.SetParamFloat64("ExposureTime", value * 1000d),
                            () => _cameraLib!.GetParamFloat64("ExposureTime", ref paramShutter) });

                        paramShutter.Value /= 1000.0;
                        paramShutter.Min /= 1000.0;
                        paramShutter.Max /= 1000.0;

                        _shutter = paramShutter.Value;
                        _minShutter = paramShutter.Min;
                        _maxShutter = paramShutter.Max;
                    }

                    _logger.LogInfo($"Set Shutter min/max: {_minShutter}/{_maxShutter}, value: {_shutter}");
                }
            }
        }

        /// <summary>
        /// Filled by GetCameraParameters during initialization, and not refreshed afterwards.
        /// </summary>
        private int[] SupportedBinnings
        {
            get
            {
                lock (_syncRoot)
                {
                    return _supportedBinnings!;
                }
            }
        }

        /// <summary>
        /// Holds _syncRoot for all attempts, so no parameter change can land between the trigger
        /// and the check against the cached values. Up to three frames are triggered. A frame whose
        /// exposure, gain or size differs from the caches is dropped and a new trigger is sent. If
        /// all three are dropped, the method throws.
        /// </summary>
        public IFrame CaptureImage()
        {
            SpinCameraParamImage spinImage = new();

            lock (_syncRoot)
            {
                for (int attempt = 0; attempt < 3; attempt++)
                {
                    _logger.LogDebug($"Start retrieving image, attempt {attempt + 1}");

                    // The grab waits for the configured timeout plus the exposure time;
                    // Convert.ToInt32 rounds, so 1000 plus 20.4 ms gives 1020.
                    int grabTotalTimeout = _settings.GrabImageTimeout + Convert.ToInt32(_shutter);

                    DateTime captureStart = DateTime.UtcNow;

                    int operationResult = 0;

                    InvokeInterop(() => operationResult = _cameraLib!.Execute("TriggerSoftware"));

                    // A trigger or grab failure ends the whole capture with an exception instead
                    // of moving to the next attempt; only mismatched frames are retried.
                    if (operationResult != 0)
                    {
                        throw new InvalidOperationException($"TriggerSoftware failed with result {operationResult}.");
                    }

                    InvokeInterop(() => operationResult = _cameraLib!.Grab(ref spinImage, grabTotalTimeout));

                    if (operationResult != 0)
                    {
                        throw new InvalidOperationException($"Grab image failed with result {operationResult}.");
                    }

                    // Converts the frame's millisecond exposure to 1000ths of a millisecond for
                    // the frame, for example 12.5 becomes 12500.
                    double shutter = spinImage.ShutterInMilliseconds * 1000;

                    if (!IsPhotoParamsValid(spinImage))
                    {
                        // The pixel data is retrieved only for frames that passed validation.
                        continue;
                    }

                    byte[]? data = null;
                    _logger.LogDebug($"Start retrieving, attempt {attempt + 1}");
                    InvokeInterop(() => _cameraLib!.Retrieve(ref data));
                    _logger.LogDebug($"Retrieve OK, data.Length: {data?.Length}");

                    DateTime captureEnd = DateTime.UtcNow;

                    BlackLevels blackLevels = new BlackLevels
                    {
                        AnalogBlackLevel = spinImage.AnalogBlackLevel,
                        BlackLevel = spinImage.BlackLevel,
                        AnalogBlackLevelRaw = spinImage.AnalogBlackLevelRaw,
                        DigitalBlackLevel = spinImage.DigitalBlackLevel,
                        DigitalBlackLevelRaw = spinImage.DigitalBlackLevelRaw
                    };

                    Sharpening imageSharpening = new()
                    {
                        IsSharpeningAuto = spinImage.SharpeningAuto,
                        IsSharpeningEnable = spinImage.SharpeningEnable,
                        SharpeningValue = spinImage.Sharpening,
                        SharpeningThreshold = spinImage.SharpeningThreshold
                    };

                    // A sharpening difference is logged but does not drop the frame.
                    if (imageSharpening != _sharpening)
                    {
                        _logger.LogWarn($"Sharpening mismatch, expected: {_sharpening}, image sharpening: {imageSharpening}");
                    }

                    // The frame size comes from the cached _resolution rather than from the
                    // grabbed image; IsPhotoParamsValid has already checked that the byte count
                    // matches it.
                    DefaultFrame frame = new DefaultFrame(data, _resolution.Width, _resolution.Height, _settings.BitPerPixel, _rotationFlag, captureStart, captureEnd, shutter, spinImage.Gain, blackLevels, imageSharpening);

                    _logger.LogDebug($"Image was successfully retrieved, attempt {attempt + 1}");

                    return frame;
                }
            }

            // Reached only when all three attempts were dropped by IsPhotoParamsValid.
            throw new Exception("Unable to retrieve photo.");
        }

        /// <summary>
        /// Repeated calls return early, after logging, once _disposed is set. Cached limits and
        /// sharpening are reset so they would be re-read, and the library is closed under _syncRoot
        /// so it cannot close during a capture.
        /// </summary>
        public void Dispose()
        {
            _logger.LogInfo("Disposing SpinCamera.");

            if (_disposed)
            {
                return;
            }

            _minGain = double.NaN;
            _maxGain = double.NaN;
            _minShutter = double.NaN;
            _maxShutter = double.NaN;
            _sharpening = null;
            _blackLevel = double.NaN;

            lock (_syncRoot)
            {
                _cameraLib?.Close();
                _cameraLib = null;
            }

            GC.SuppressFinalize(this);

            _disposed = true;
        }

        /// <summary>
        /// Returns the cached level without locking or a camera call.
        /// </summary>
        public uint GetCaptureBinningLevel()
        {
            return _binningLevel;
        }

        /// <summary>
        /// Built from the cached level and mode, which initialization and SetCaptureBinning keep in
        /// line with the camera.
        /// </summary>
        public ImageBinning GetCaptureBinning()
        {
            return new ImageBinning
            {
                BinningLevel = _binningLevel,
                BinningMode = _binningMode
            };
        }

        /// <summary>
        /// Cached exposure in milliseconds.
        /// </summary>
        public double GetCaptureExposure()
        {
            return Shutter;
        }

        public double GetCaptureGain()
        {
            return Gain;
        }

        /// <summary>
        /// These limit getters query the camera only when their cache is still NaN.
        /// </summary>
        public double GetMaxCaptureExposure()
        {
            return MaxShutter;
        }

        public double GetMaxCaptureGain()
        {
            return MaxGain;
        }

        public double GetMinCaptureExposure()
        {
            return MinShutter;
        }

        public double GetMinCaptureGain()
        {
            return MinGain;
        }

        /// <summary>
        /// Null until Initialize has read the device strings.
        /// </summary>
        public void GetSerialNumber(out string serialNumber)
        {
            serialNumber = _serialNumber!;
        }

        /// <summary>
        /// Always software; CaptureImage sends TriggerSoftware before every grab.
        /// </summary>
        public TriggerMode GetTriggerMode()
        {
            return TriggerMode.Software;
        }

        public void GetVersion(out string version)
        {
            version = _firmwareVersion!;
        }

        /// <summary>
        /// No driver version is read, so a fixed placeholder is returned.
        /// </summary>
        public void GetVersions(out string driverVersion, out string firmwareVersion)
        {
            driverVersion = "N/A";
            firmwareVersion = _firmwareVersion!;
        }

        /// <summary>
        /// Must run before any other camera call, because it creates the library connection and
        /// fills the caches. It connects through PreInitialize, then reads the identity strings and
        /// logs them together with the cached binnings, sharpening and black level.
        /// </summary>
        public void Initialize()
        {
            PreInitialize();

            InvokeInterop(new Func<int>[] {
                () => _cameraLib!.GetParamString("DeviceModelName", out _modelName!),
                () => _cameraLib!.GetParamString("DeviceFirmwareVersion", out _firmwareVersion),
                () => _cameraLib!.GetParamString("DeviceSerialNumber", out _serialNumber),
                () => _cameraLib!.GetParamString("SensorDescription", out _sensorDescription),
                () => _cameraLib!.GetParamString("DeviceVendorName", out _vendorName) });

            _logger.LogInfo($"Model name: {_modelName}, Firmware version: {_firmwareVersion}, Serial number: {_serialNumber} Pixel format: {PixelFormat}");
            // SupportedBinnings is only non-null here because PreInitialize has already run
            // GetCameraParameters.
            _logger.LogInfo("Binning: " + string.Join(" ", SupportedBinnings));
            _logger.LogInfo($"Sharpening: {_sharpening}, Black level: {_blackLevel}");

            if (PixelFormat != SpinCameraPixelFormat.Mono8)
            {
                _logger.LogInfo($"Min. white balance red ratio: {MinWhiteBalanceRedRatio}, Max. white balance red ratio: {MaxWhiteBalanceRedRatio}, Min. white balance blue ratio: {MinWhiteBalanceBlueRatio}, Max. white balance blue ratio: {MaxWhiteBalanceBlueRatio}");
            }
        }

        /// <summary>
        /// Skips all camera calls when the requested level and mode match the cache. Otherwise it
        /// stops acquisition, applies the new binning in both directions, reads everything back,
        /// and checks that the camera holds exactly what was requested.
        /// </summary>
        public void SetCaptureBinning(uint level, BinningMode mode)
        {
            _logger.LogInfo($"Setting binning to {level}-{mode}");

            lock (_syncRoot)
            {
                if (level == _binningLevel && mode == _binningMode)
                {
                    _logger.LogInfo($"Binning is up-today, no call to camera service is required {level}-{mode} ");
                    return;
                }

                SpinCameraParamInteger paramBinningLevelH = new();
                SpinCameraParamInteger paramBinningLevelV = new();

                SpinCameraParamInteger paramWidth = new();
                SpinCameraParamInteger paramHeight = new();

                SpinCameraParamFloat64 paramShutter = new();

                string spinModeH = string.Empty;
                string spinModeV = string.Empty;
                string spinMode = GetBinningMode(mode);

                // Binning is changed only while acquisition is ended; BeginAcquisition is the last
                // step of the same batch. Width and Height are set to uint.MaxValue to ask for the
                // largest size, and the actual values are read back and become _resolution.
                InvokeInterop
                (
                    new Func<int>[]
                    {
                    () => _cameraLib!.EndAcquisition(),
                    () => _cameraLib!.SetParamInteger("BinningHorizontal", level),
                    () => _cameraLib!.SetParamInteger("BinningVertical", level),
                    () => _cameraLib!.SetParamEnumeration("BinningHorizontalMode", spinMode),
                    () => _cameraLib!.SetParamEnumeration("BinningVerticalMode", spinMode),
                    () => _cameraLib!.SetParamInteger("Width", uint.MaxValue),
                    () => _cameraLib!.SetParamInteger("Height", uint.MaxValue),
                    () => _cameraLib!.GetParamInteger("BinningHorizontal", ref paramBinningLevelH),
                    () => _cameraLib!.GetParamInteger("BinningVertical", ref paramBinningLevelV),
                    () => _cameraLib!.GetParamEnumeration("BinningHorizontalMode", ref spinModeH),
                    () => _cameraLib!.GetParamEnumeration("BinningVerticalMode", ref spinModeV),
                    () => _cameraLib!.GetParamInteger("Width", ref paramWidth),
                    () => _cameraLib!.GetParamInteger("Height", ref paramHeight),
                    () => _cameraLib!.GetParamFloat64("ExposureTime", ref paramShutter),
                    () => _cameraLib!.BeginAcquisition()
                    }
                );

                // Exposure is read back in the same batch, and the cached value and limits are
                // replaced with it.
                paramShutter.Value /= 1000.0;
                paramShutter.Min /= 1000.0;
                paramShutter.Max /= 1000.0;

                _shutter = paramShutter.Value;
                _maxShutter = paramShutter.Max;
                _minShutter = paramShutter.Min;

                // First checks that horizontal and vertical agree, then that they equal the
                // request. Example: asking for 2-Sum while the camera reports 2-Average passes the
                // first check and fails the second.
                if (!string.Equals(spinModeH, spinModeV, StringComparison.Ordinal) || !(paramBinningLevelV.Value == paramBinningLevelH.Value))
                {
                    throw new InvalidOperationException($"Problem with setting binning. Horizontal {spinModeH}-{paramBinningLevelH.Value}, vertical {spinModeV}-{paramBinningLevelV.Value} mismatch.");
                }

                // GetBinningMode(string) throws for any mode other than Average or Sum.
                _binningMode = GetBinningMode(spinModeH);
                _binningLevel = paramBinningLevelH.Value;

                // The size the camera now reports is cached before the request check;
                // IsPhotoParamsValid uses it to check frame sizes.
                _resolution = new Size((int)paramWidth.Value, (int)paramHeight.Value);

                if (mode != _binningMode || !(_binningLevel == level))
                {
                    throw new InvalidOperationException($"Problem with setting binning. Expected {mode}-{level}, actual camera mode: {_binningMode}-{_binningLevel}.");
                }
            }

            _logger.LogInfo($"Set binning to {_binningLevel}-{_binningMode} DONE");
        }

        /// <summary>
        /// The exposure is in milliseconds and goes through the Shutter setter, including its
        /// tolerance check.
        /// </summary>
        public void SetCaptureExposure(double exposure)
        {
            _logger.LogDebug($"Setting exposure to {exposure} ms");

            Shutter = exposure;
        }

        public void SetCaptureGain(double gain)
        {
            _logger.LogDebug($"Setting gain to {gain}");

            Gain = gain;
        }

        /// <summary>
        /// Only affects frames built after this call, because CaptureImage passes the flag to each
        /// new frame.
        /// </summary>
        public void SetRotationFlag(RotationFlag rotationFlag)
        {
            _rotationFlag = rotationFlag;
        }

        /// <summary>
        /// Streaming is stopped first, so the loop is not capturing while Dispose closes the
        /// library.
        /// </summary>
        public void Shutdown()
        {
            _logger.LogDebug("Shutting down");

            StopLiveStreaming();
            Dispose();

            _logger.LogInfo("Shutdown OK");
        }

        /// <summary>
        /// A non-null cancellation source marks streaming as running, so a second start is ignored.
        /// The loop runs on a long-running task, and frames go to the callback on that thread.
        /// </summary>
        public void StartLiveStreaming(CaptureComplete freeRunCaptureComplete)
        {
            _logger.LogInfo("Starting live streaming");

            lock (_liveStreamingLoopTaskSync)
            {
                if (_liveStreamingLoopCancellation is not null)
                {
                    _logger.LogInfo("Already started live streaming");
                    return;
                }

                _liveStreamingLoopCancellation = new CancellationTokenSource();

                _liveStreamingLoopTask = Task.Factory.StartNew(() => LiveStreamingLoop(freeRunCaptureComplete, _liveStreamingLoopCancellation.Token), TaskCreationOptions.LongRunning);

                _logger.LogInfo("Started live streaming");
            }
        }

        /// <summary>
        /// Cancels the loop and waits for it to end; the current capture, if any, finishes first.
        /// It then releases the task and the source, so streaming can be started again.
        /// </summary>
        public void StopLiveStreaming()
        {
            _logger.LogInfo("Stopping live streaming");

            lock (_liveStreamingLoopTaskSync)
            {
                if (_liveStreamingLoopCancellation is null)
                {
                    _logger.LogInfo("Already stopped live streaming");
                    return;
                }

                _liveStreamingLoopCancellation!.Cancel();
                _liveStreamingLoopTask!.Wait();
                _liveStreamingLoopTask.Dispose();
                _liveStreamingLoopTask = null;
                _liveStreamingLoopCancellation.Dispose();
                _liveStreamingLoopCancellation = null;

                _logger.LogInfo("Stopped live streaming");
            }
        }

        /// <summary>
        /// Only temperature, uptime and voltage are read live, under _syncRoot. Everything else
        /// comes from the caches filled during initialization and binning changes.
        /// </summary>
        public CameraInfo GetCameraInformation()
        {
            CameraInfo info = new();

            SpinCameraParamFloat64 deviceTemperatureResult = new();
            SpinCameraParamInteger deviceUptimeResult = new();
            SpinCameraParamFloat64 powerSupplyVoltageResult = new();

            lock (_syncRoot)
            {
                List<Func<int>> operations = new()
                {
                    () => _cameraLib!.GetParamFloat64("DeviceTemperature", ref deviceTemperatureResult),
                    () => _cameraLib!.GetParamInteger("DeviceUptime", ref deviceUptimeResult),
                    () => _cameraLib!.GetParamFloat64("PowerSupplyVoltage", ref powerSupplyVoltageResult),
                };

                _logger.LogInfo("Getting information from the camera");
                InvokeInterop(operations.ToArray());
            }

            _logger.LogInfo("Successfully retrieved information from the camera");

            info.Gamma = _gamma;
            info.BlackLevels = new BlackLevels
            {
                BlackLevel = _blackLevel
            };

            info.DeviceTemperature = deviceTemperatureResult.Value;
            info.DeviceUptime = deviceUptimeResult.Value;
            info.PowerSupplyVoltage = powerSupplyVoltageResult.Value;
            info.Binning = new ImageBinning
            {
                BinningLevel = _binningLevel,
                BinningMode = _binningMode
            };

            info.DeviceSerialNumber = _serialNumber;
            info.DeviceVendorName = _vendorName;
            info.DeviceFirmwareVersion = _firmwareVersion;
            info.SensorDescription = _sensorDescription;
            info.DeviceModelName = _modelName;

            return info;
        }

        /// <summary>
        /// Runs the functions in order and stops at the first one that fails twice. A failing
        /// function is called once more; if that call also fails, a SpinInteropException is thrown
        /// with the function's zero-based position and its result. Functions already run are not
        /// repeated, and later ones are not run. Example: if the third of five fails twice, the
        /// index is 2 and the last two never run.
        /// </summary>
        public void InvokeInterop(IEnumerable<Func<int>> functions)
        {
            int idx = 0;

            foreach (Func<int> function in functions)
            {
                int result = function();
                if (result != SpinCameraOperationResult.OperationSuccess)
                {
                    _logger.LogError($"Result execution of {function.Method.Name} indicating an error. Returned status: {result}. Retry last one more time.");

                    result = function();

                    if (result != SpinCameraOperationResult.OperationSuccess)
                    {
                        throw new SpinInteropException($"Camera error (index: {idx} result: {result})", idx, result);
                    }
                }

                idx++;
            }
        }

        /// <summary>
        /// Compares the grabbed frame with the caches, so a frame taken before a setting took
        /// effect is rejected. Exposure and gain use the same tolerances as their setters, and the
        /// byte size must equal exactly what the cached resolution and bit depth need.
        /// </summary>
        private bool IsPhotoParamsValid(SpinCameraParamImage spinImage)
        {
            if (Math.Abs(_shutter - spinImage.ShutterInMilliseconds) > SHUTTER_TOLERANCE)
            {
                _logger.LogWarn($"Shutter mismatch, dropping frame (actual: {spinImage.ShutterInMilliseconds}, expected: {_shutter}).");
                return false;
            }

            if (Math.Abs(_gain - spinImage.Gain) > GAIN_TOLERANCE)
            {
                _logger.LogWarn($"Gain mismatch, dropping frame (actual: {spinImage.Gain}, expected: {_gain}).");
                return false;
            }

            int memoryRequirement = DefaultFrame.GetMemoryRequirement(_resolution.Width, _resolution.Height, _settings.BitPerPixel, 0);
            if (spinImage.Size != memoryRequirement)
            {
                _logger.LogWarn($"Size mismatch, dropping frame (actual: {spinImage.Size}, expected: {memoryRequirement}).");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Maps the mode enum to the camera's enumeration strings; GetBinningMode(string) below is
        /// its inverse.
        /// </summary>
        private string GetBinningMode(BinningMode mode) => mode switch
        {
            BinningMode.Average => "Average",
            BinningMode.Sum => "Sum",
            _ => throw new ArgumentException("Unsupported binning mode (mode: " + mode + ")")
        };

        private BinningMode GetBinningMode(string mode) => mode switch
        {
            "Average" => BinningMode.Average,
            "Sum" => BinningMode.Sum,
            _ => throw new ArgumentException("Unsupported binning mode (mode: " + mode + ")")
        };

        /// <summary>
        /// Reads all parameters in one batch and fills every cache from it: binning, resolution,
        /// exposure and its limits, gain and its limits, gamma, sharpening and black level. It is
        /// called once, from InitCameraLib.
        /// </summary>
        private void GetCameraParameters()
        {
            _logger.LogInfo("Getting parameters");

            SpinCameraParamInteger paramBinningH = new();
            SpinCameraParamInteger paramBinningV = new();
            string binningModeHorizontal = string.Empty;
            string binningModeVertical = string.Empty;

            SpinCameraParamInteger paramWidth = new();
            SpinCameraParamInteger paramHeight = new();

            SpinCameraParamFloat64 paramShutter = new();
            SpinCameraParamFloat64 paramGamma = new();
            SpinCameraParamFloat64 paramGain = new();
            SpinCameraParamFloat64 paramBalanceRatioRed = new();
            SpinCameraParamFloat64 paramBalanceRatioBlue = new();
            SpinCameraParamBoolean paramSharpeningEnable = new();
            SpinCameraParamBoolean paramSharpeningAuto = new();
            SpinCameraParamFloat64 paramSharpening = new();
            SpinCameraParamFloat64 paramSharpeningThreshold = new();
            SpinCameraParamFloat64 blackLevelResult = new();

            List<Func<int>> operations = new()
            {
                () => _cameraLib!.GetParamInteger("BinningHorizontal", ref paramBinningH),
                () => _cameraLib!.GetParamInteger("BinningVertical", ref paramBinningV),
                () => _cameraLib!.GetParamEnumeration("BinningHorizontalMode", ref binningModeHorizontal),
                () => _cameraLib!.GetParamEnumeration("BinningVerticalMode", ref binningModeVertical),
                () => _cameraLib!.GetParamInteger("Width", ref paramWidth),
                () => _cameraLib!.GetParamInteger("Height", ref paramHeight),
                () => _cameraLib!.GetParamFloat64("ExposureTime", ref paramShutter),
                () => _cameraLib!.GetParamFloat64("Gain", ref paramGain),
                () => _cameraLib!.GetParamFloat64("Gamma", ref paramGamma, true),
                () => _cameraLib!.GetParamBoolean("SharpeningEnable", ref paramSharpeningEnable, true),
                () => _cameraLib!.GetParamBoolean("SharpeningAuto", ref paramSharpeningAuto, true),
                () => _cameraLib!.GetParamFloat64("Sharpening", ref paramSharpening, true),
                () => _cameraLib!.GetParamFloat64("SharpeningThreshold", ref paramSharpeningThreshold, true),
                () => _cameraLib!.GetParamFloat64("BlackLevel", ref blackLevelResult)
            };

            // For colour formats, the cached ratios are written to the camera, with each channel
            // selected before its BalanceRatio is set.
            if (!IsMono())
            {
                operations.AddRange(new List<Func<int>>()
                {
                    () => _cameraLib!.SetParamEnumeration("BalanceRatioSelector", "Red"),
                    () => _cameraLib!.SetParamFloat64("BalanceRatio", _balanceRatioRed),
                    () => _cameraLib!.SetParamEnumeration("BalanceRatioSelector", "Blue"),
                    () => _cameraLib!.SetParamFloat64("BalanceRatio", _balanceRatioBlue),
                });
            }

            InvokeInterop(operations.ToArray());

            // The second argument of Enumerable.Range is a count, so Min 1 and Max 4 give 1 to 4.
            // The filter then keeps 1 and the even values: 1, 2 and 4.
            _supportedBinnings = Enumerable.Range((int)paramBinningH.Min, (int)paramBinningH.Max).Where(x => x == 1 || x % 2 == 0).ToArray();
            _binningLevel = paramBinningH.Value;

            _logger.LogInfo($"Current camera binning mode Horizontal: {binningModeHorizontal}-{paramBinningH.Value}, Vertical: {binningModeVertical}-{paramBinningV.Value}.");
            // The cached mode comes from the horizontal setting alone; unlike SetCaptureBinning,
            // nothing checks that vertical agrees.
            _binningMode = GetBinningMode(binningModeHorizontal);
            _resolution = new Size((int)paramWidth.Value, (int)paramHeight.Value);

            paramShutter.Value /= 1000.0;
            paramShutter.Min /= 1000.0;
            paramShutter.Max /= 1000.0;

            _shutter = paramShutter.Value;
            _minShutter = paramShutter.Min;
            _maxShutter = paramShutter.Max;
            _gamma = paramGamma.Value;
            _sharpening = new()
            {
                IsSharpeningEnable = paramSharpeningEnable.Value,
                IsSharpeningAuto = paramSharpeningAuto.Value,
                SharpeningValue = paramSharpening.Value,
                SharpeningThreshold = paramSharpeningThreshold.Value
            };
            _blackLevel = blackLevelResult.Value;
            _gain = paramGain.Value;
            _minGain = paramGain.Min;
            _maxGain = paramGain.Max;
            _balanceRatioRed = paramBalanceRatioRed.Value;
            _balanceRatioBlue = paramBalanceRatioBlue.Value;
        }

        /// <summary>
        /// Makes up to retry attempts, each with a fresh library and parameter initializer. A
        /// successful attempt breaks before attempt is incremented, so attempt only passes retry
        /// when every attempt failed. A failed attempt closes the library and kills the camera
        /// service before trying again.
        /// </summary>
        private void PreInitialize(int retry = 3)
        {
            int attempt = 1;
            while (attempt <= retry)
            {
                try
                {
                    _logger.LogInfo($"Initializing camera connection in progress... [ATTEMPT: {attempt}/{retry}]");
                    _cameraLib = SpinCameraLib.Create(_settings, _logger);
                    _parametersInitializer = new CameraParametersInitializer(this, _settings, _cameraLib, _logger);
                    if (InitCameraLib())
                    {
                        _logger.LogInfo($"Initialized camera connection successfully. [ATTEMPT: {attempt}/{retry}]");
                        break;
                    }
                }
                catch (Exception e)
                {
                    _cameraLib?.Close();

                    _logger.LogError($"Camera cannot be initialized, [ATTEMPT: {attempt}/{retry}], restart camera process.", e);
                    SpinCameraLib.KillCameraService();
                    _logger.LogInfo($"Restart camera tcp service - done. attempt: {attempt}/{retry}");
                }

                attempt++;
            }

            if (attempt > retry)
            {
                throw new InvalidOperationException("Unable to establish connection to camera service.");
            }
        }

        /// <summary>
        /// Order matters: connect, initialize parameters, read them into the caches, then start
        /// acquisition. Failures surface only as exceptions, since the method always returns true,
        /// and PreInitialize treats an exception as a failed attempt.
        /// </summary>
        private bool InitCameraLib()
        {
            _cameraLib!.InitializeConnection();

            _parametersInitializer!.InitParameters();

            GetCameraParameters();

            _logger.LogDebug("Starting Acquisition");

            InvokeInterop(() => _cameraLib!.BeginAcquisition());

            return true;
        }

        /// <summary>
        /// Single-call form; it goes through the same one-retry path as the batch overload.
        /// </summary>
        private void InvokeInterop(Func<int> function)
        {
            InvokeInterop(new Func<int>[] { function });
        }

        /// <summary>
        /// Colour-only parameters such as balance ratios are skipped when this is true.
        /// </summary>
        private bool IsMono()
        {
            return PixelFormat == SpinCameraPixelFormat.Mono8;
        }

        /// <summary>
        /// Captures and hands off frames until cancelled. Each CaptureImage call takes _syncRoot,
        /// so other callers can get in between frames. Exceptions are logged and, unless the camera
        /// was disposed, the loop waits briefly and continues, so one failed capture does not stop
        /// streaming.
        /// </summary>
        private void LiveStreamingLoop(CaptureComplete freeRunCaptureComplete, CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                try
                {
                    IFrame frame = CaptureImage();
                    freeRunCaptureComplete(frame);
                    Thread.Yield();
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex.Message, ex);

                    if (_disposed)
                    {
                        return;
                    }

                    token.WaitHandle.WaitOne(_settings.GrabImageTimeout);
                }
            }
        }
    }
}
