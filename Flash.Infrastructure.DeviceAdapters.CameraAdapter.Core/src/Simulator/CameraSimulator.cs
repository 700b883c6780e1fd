/*
 * The camera chosen by CameraTypes.Simulation: it keeps exposure, gain, binning and rotation as a
 * camera would, refuses exposure and gain outside its limits, and captures DefaultFrames of the
 * configured size (divided by the binning level) whose pixels grow with exposure and gain. Live
 * streaming hands a new frame to the callback on each tick of a timer until stopped.
 */
using System;
using System.Threading;
using Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction;
using Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction.Models;
using Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction.Settings;

namespace Flash.Infrastructure.DeviceAdapters.CameraAdapter.Core.Simulator
{
    public sealed class CameraSimulator : ICamera
    {
        /// <summary>
        /// Exposure in milliseconds, as SpinCamera keeps it.
        /// </summary>
        private const double MIN_EXPOSURE = 0.02;
        private const double MAX_EXPOSURE = 30000.0;
        private const double DEFAULT_EXPOSURE = 10.0;
        /// <summary>
        /// Gain in dB.
        /// </summary>
        private const double MIN_GAIN = 0.0;
        private const double MAX_GAIN = 47.99;
        private const uint MAX_BINNING_LEVEL = 4;
        private const int STREAMING_INTERVAL_MS = 100;

        private readonly CameraSettings _settings;
        private readonly object _syncRoot = new();
        private readonly object _streamingSync = new();
        private Timer _streamingTimer;
        private CaptureComplete _streamingCallback;
        private bool _initialized;
        private double _exposure = DEFAULT_EXPOSURE;
        private double _gain = MIN_GAIN;
        private uint _binningLevel = 1;
        private BinningMode _binningMode = BinningMode.Average;
        private RotationFlag _rotationFlag = RotationFlag.No;

        public CameraSimulator(CameraSettings settings)
        {
            _settings = settings;
        }

        public bool IsStreaming
        {
            get
            {
                lock (_streamingSync)
                {
                    return _streamingTimer != null;
                }
            }
        }

        public void Initialize()
        {
            lock (_syncRoot)
            {
                _initialized = true;
            }
        }

        public void GetSerialNumber(out string serialNumber)
        {
            serialNumber = "SIM-" + (_settings.Name ?? "Camera");
        }

        public void GetVersion(out string version)
        {
            version = "Simulation";
        }

        public void GetVersions(out string driverVersion, out string firmwareVersion)
        {
            driverVersion = "N/A";
            GetVersion(out firmwareVersion);
        }

        public ImageBinning GetCaptureBinning()
        {
            lock (_syncRoot)
            {
                return new ImageBinning { BinningLevel = _binningLevel, BinningMode = _binningMode };
            }
        }

        /// <summary>
        /// Accepts 1 and the even levels up to 4, as SpinCamera lists the supported binnings.
        /// </summary>
        public void SetCaptureBinning(uint level, BinningMode mode)
        {
            if (level == 0 || level > MAX_BINNING_LEVEL || (level != 1 && level % 2 != 0))
            {
                throw new ArgumentOutOfRangeException(nameof(level), level, "Unsupported binning level.");
            }

            lock (_syncRoot)
            {
                _binningLevel = level;
                _binningMode = mode;
            }
        }

        public void SetRotationFlag(RotationFlag rotationFlag)
        {
            _rotationFlag = rotationFlag;
        }

        public CameraInfo GetCameraInformation()
        {
            GetSerialNumber(out var serialNumber);
            GetVersion(out var version);

            return new CameraInfo
            {
                Gamma = 1.0,
                Binning = GetCaptureBinning(),
                BlackLevels = new BlackLevels(),
                Sharpening = new Sharpening(),
                DeviceSerialNumber = serialNumber,
                DeviceVendorName = "Simulation",
                DeviceFirmwareVersion = version,
                SensorDescription = $"{_settings.MaxWidth}x{_settings.MaxHeight} {_settings.BitPerPixel} bit",
                DeviceModelName = nameof(CameraSimulator),
                DeviceTemperature = 40.0,
                DeviceUptime = (uint)(Environment.TickCount64 / 1000),
                PowerSupplyVoltage = 12.0
            };
        }

        public uint GetCaptureBinningLevel()
        {
            lock (_syncRoot)
            {
                return _binningLevel;
            }
        }

        public void SetCaptureExposure(double exposure)
        {
            if (exposure < MIN_EXPOSURE || exposure > MAX_EXPOSURE)
            {
                throw new ArgumentOutOfRangeException(nameof(exposure), exposure,
                    $"Exposure must lie within {MIN_EXPOSURE}..{MAX_EXPOSURE} ms.");
            }

            lock (_syncRoot)
            {
                _exposure = exposure;
            }
        }

        public double GetCaptureExposure()
        {
            lock (_syncRoot)
            {
                return _exposure;
            }
        }

        public double GetMinCaptureExposure() => MIN_EXPOSURE;

        public double GetMaxCaptureExposure() => MAX_EXPOSURE;

        public void SetCaptureGain(double gain)
        {
            if (gain < MIN_GAIN || gain > MAX_GAIN)
            {
                throw new ArgumentOutOfRangeException(nameof(gain), gain,
                    $"Gain must lie within {MIN_GAIN}..{MAX_GAIN} dB.");
            }

            lock (_syncRoot)
            {
                _gain = gain;
            }
        }

        public double GetCaptureGain()
        {
            lock (_syncRoot)
            {
                return _gain;
            }
        }

        public double GetMinCaptureGain() => MIN_GAIN;

        public double GetMaxCaptureGain() => MAX_GAIN;

        /// <summary>
        /// A diagonal gradient scaled by exposure (relative to 10 ms) and by the gain's amplitude
        /// factor, saturating at the bit depth's maximum.
        /// </summary>
        public IFrame CaptureImage()
        {
            lock (_syncRoot)
            {
                if (!_initialized)
                {
                    throw new InvalidOperationException("Camera is not initialized.");
                }

                var start = DateTime.UtcNow;
                var width = _settings.MaxWidth / (int)_binningLevel;
                var height = _settings.MaxHeight / (int)_binningLevel;
                var bytesPerPixel = (_settings.BitPerPixel + 7) / 8;
                var maxValue = (1 << (bytesPerPixel * 8)) - 1;
                var scale = _exposure / DEFAULT_EXPOSURE * Math.Pow(10, _gain / 20) * _binningLevel * _binningLevel;
                var data = new byte[DefaultFrame.GetMemoryRequirement(width, height, _settings.BitPerPixel)];

                for (var y = 0; y < height; y++)
                {
                    for (var x = 0; x < width; x++)
                    {
                        var signal = 0.1 * maxValue * (x + y) / Math.Max(1, width + height - 2);
                        var value = (int)Math.Min(maxValue, Math.Round(signal * scale));
                        var index = (y * width + x) * bytesPerPixel;
                        data[index] = (byte)value;
                        if (bytesPerPixel == 2)
                        {
                            data[index + 1] = (byte)(value >> 8);
                        }
                    }
                }

                return new DefaultFrame(data, width, height, _settings.BitPerPixel, _rotationFlag, start, DateTime.UtcNow,
                    _exposure * 1000, _gain, new BlackLevels(), new Sharpening());
            }
        }

        public void StartLiveStreaming(CaptureComplete freeRunCaptureComplete)
        {
            lock (_streamingSync)
            {
                if (_streamingTimer != null)
                {
                    return;
                }

                _streamingCallback = freeRunCaptureComplete;
                _streamingTimer = new Timer(OnStreamingTick, null, 0, STREAMING_INTERVAL_MS);
            }
        }

        /// <summary>
        /// Returns once the timer is gone and no tick is running, so no frame arrives afterwards.
        /// </summary>
        public void StopLiveStreaming()
        {
            lock (_streamingSync)
            {
                if (_streamingTimer == null)
                {
                    return;
                }

                using var stopped = new ManualResetEvent(false);
                _streamingTimer.Dispose(stopped);
                stopped.WaitOne();
                _streamingTimer = null;
                _streamingCallback = null;
            }
        }

        public void Shutdown()
        {
            StopLiveStreaming();

            lock (_syncRoot)
            {
                _initialized = false;
            }
        }

        private void OnStreamingTick(object state)
        {
            if (!Monitor.TryEnter(_streamingSync))
            {
                return;
            }

            try
            {
                _streamingCallback?.Invoke(CaptureImage());
            }
            catch (Exception)
            {
                // As in SpinCamera's streaming loop, one failed frame does not stop streaming.
            }
            finally
            {
                Monitor.Exit(_streamingSync);
            }
        }
    }
}
