/*
 * Simulates a sensor in memory. The generic base stores the current value under a lock, and tests
 * can set it immediately or after a delay. It raises ReadingChanged when the value changes and can
 * make reads fail by simulating a missing or lost connection. The boolean subclass takes its
 * starting value and name from a SensorSetting and maps its reading to a distance-like number for
 * callers that want a numeric value.
 */
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver.Diagnostics;

namespace Talbetra.Flash.Driver.Sensor
{
    public sealed class TrueFalseSensorSimulator : SensorSimulator<bool>, ISensorValueType<bool>
    {
        private readonly ICSWLogger _logger;
        private readonly SensorSetting _setting;

        /// <summary>
        /// Chains to the main constructor with SimulationSetting.DefaultValue as the starting
        /// reading, so SimulationSetting must not be null.
        /// </summary>
        public TrueFalseSensorSimulator(SensorSetting setting, ICSWLogger logger)
            : this(setting, setting.SimulationSetting.DefaultValue, logger)
        {
        }

        public TrueFalseSensorSimulator(
            SensorSetting setting,
            bool initialValue,
            ICSWLogger logger
        ) : base(initialValue, logger)
        {
            // _setting is assigned before the log call because ToString reads its Name.
            _setting = setting;
            _logger = logger;
            _logger.LogInfo($"{ToString()}, Constructor called, initial simulation value: {initialValue}");
        }

        /// <summary>
        /// As a plate ToF sensor reads it: a shorter distance (0) with a plate detected, 1 without.
        /// </summary>
        public double GetCurrentReadingValue() => GetCurrentReading() ? 0 : 1;

        public override SensorDiagnosticInfo GetDiagnosticInfo()
        {
            // Calls GetCurrentReading, so this throws InvalidOperationException when the simulated
            // connection is off or lost.
            return new SensorDiagnosticInfo { Identifier = _setting.Name, PlateDetected = GetCurrentReading() };
        }

        public override string ToString()
        {
            return _setting.Name ?? base.ToString();
        }
    }

    public abstract class SensorSimulator<TReturnType> : ISimulatedDevice, ISensorValueType<TReturnType> where TReturnType : struct
    {
        private readonly (double, double) _sensorReadingsValue = (5d, 10d);
        private readonly object _syncLock = new object();
        private readonly ICSWLogger _logger;
        private bool _isConnected;
        private bool _isConnectionLost;
        private bool _readNextValue;
        private TReturnType _currentValue;

        /// <summary>
        /// Starts connected with no simulated loss, so reads succeed until a test changes either
        /// flag.
        /// </summary>
        protected SensorSimulator(TReturnType initialValue, ICSWLogger logger)
        {
            _currentValue = initialValue;
            _isConnectionLost = false;
            _isConnected = true;
            _logger = logger;
        }

        public event EventHandler<TReturnType>? ReadingChanged;

        public bool IsSimulatedDevice => true;
        public bool IsConnected
        {
            get => _isConnected;
            set
            {
                _isConnected = value;
                _logger.LogInfo($"{ToString()}, connection to this sim is set to {(_isConnected ? "connected" : "disconnected")}");
            }
        }

        public bool IsConnectionLost
        {
            get => _isConnectionLost;
            set
            {
                _isConnectionLost = value;
                _logger.LogInfo($"{ToString()}, lost connection simulation has been {(_isConnectionLost ? "enabled" : "disabled")}");
            }
        }

        /// <summary>
        /// Locked because SetValueDelayed can write the value from another thread while a read is
        /// in progress.
        /// </summary>
        private TReturnType CurrentValue
        {
            get
            {
                lock (_syncLock)
                {
                    return _currentValue;
                }
            }
            set
            {
                lock (_syncLock)
                {
                    _currentValue = value;
                }
            }
        }

        public TReturnType GetCurrentReading(out RgbLevel rgbLevel)
        {
            // No colour is simulated, so the out value is always a zero level.
            rgbLevel = RgbLevel.Zero();

            // The disconnected check comes first, so with both flags set the message reports that
            // the controller is not connected.
            if (!IsConnected)
            {
                throw new InvalidOperationException("Controller not connected simulation");
            }
            else if (IsConnectionLost)
            {
                throw new InvalidOperationException("Controller lost connection simulation");
            }

            TReturnType ret = CurrentValue;
            _logger.LogInfo($"{ToString()}, GetCurrentReading commanded, result: {ret}");
            return ret;
        }

        public TReturnType GetCurrentReading()
        {
            return GetCurrentReading(out _);
        }

        /// <summary>
        /// Set the next Reading Value
        /// </summary>
        /// <param name="value">value</param>
        public void SetValue(TReturnType value)
        {
            TReturnType oldValue;

            // Old and new values are swapped in one locked step, so two concurrent SetValue calls
            // each compare against the value they actually replaced.
            lock (_syncLock)
            {
                oldValue = _currentValue;
                _currentValue = value;
            }

            _logger.LogInfo($"{ToString()}, SetValue commanded, arg: {value}");

            // The event is raised outside the lock and only on a real change: setting true twice
            // in a row raises it once.
            if (!value.Equals(oldValue))
            {
                ReadingChanged?.Invoke(this, value);
            }
        }

        /// <summary>
        /// Wait for timespan until set the Reading
        /// </summary>
        ///
        /// <param name="value">value</param>
        ///
        /// <param name="timeDelay">value</param>
        public void SetValueDelayed(TReturnType value, TimeSpan timeDelay)
        {
            // Returns at once; after the delay, SetValue runs in a thread-pool continuation, so
            // the change and its event arrive on another thread. A pending delayed value still
            // applies after any SetValue made in the meantime.
            Task delayTask = Task.Delay(timeDelay);
            delayTask.ContinueWith(
                (task) =>
                {
                    SetValue(value);
                },
                TaskContinuationOptions.OnlyOnRanToCompletion);

            _logger.LogInfo($"{ToString()}, SetValueDelayed commanded, " +
                $"arg: {value}, {timeDelay.TotalMilliseconds} ms");
        }

        private double GetPlateNotPresentReadingSet()
        {
            return _readNextValue ?
                            _sensorReadingsValue.Item1 :
                            _sensorReadingsValue.Item2;
        }
        private double GetPlatePresentReadingSet()
        {
            return _readNextValue ?
                            _sensorReadingsValue.Item2 :
                            _sensorReadingsValue.Item1;
        }

        public abstract SensorDiagnosticInfo GetDiagnosticInfo();
    }
}
