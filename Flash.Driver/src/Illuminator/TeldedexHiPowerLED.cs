/*
 * Drives one high-power LED through the instrument interface, setting its current in amperes and
 * mapping percentages onto the configured minimum–maximum current span. Brightness changes mostly
 * go through SetBrightnessNative, which turns the fan on, waits out any recent fatal-error
 * cooldown, sends the current via SetLedCurrent, and re-arms the fan auto-off, duty and idle
 * timers. The idle timer dims the LED to minimum current until Refresh restores the saved level.
 * The fan timer powers the fan down after the current reaches zero, and the duty timer accumulates
 * lit time for statistics. LED error events set a flag, and for FATAL status a timestamp, that
 * later brightness calls and the power-on tests consult. _lock serializes brightness, wake and
 * sleep changes, while _ledDutyLock guards the duty counter.
 */
using System;
using Flash.Features.Business.HardwareStatistics.Abstractions;
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver.CustomTimer;
using Talbetra.Flash.Driver.Diagnostics;
using Talbetra.Flash.Driver.Illuminator;
using InstrumentInterface;
using MeasurementData = InstrumentInterface.MeasurementData;
using LEDCurrentData = InstrumentInterface.LEDCurrentData;
using System.Threading;
using System.Threading.Tasks;
using Flash.Utils.Time;
using HiPowerLEDSelfTestSetting = Talbetra.Flash.Driver.Illuminator.LightSourceSelfTestSetting;

namespace Flash.Driver.Illuminator
{
    /// <summary>
    /// Teldedex hi-power LED as light source.
    /// </summary>
    public class TeldedexHiPowerLED : TeldedexDevice, IIlluminator
    {
        /// <summary>
        /// Milliseconds per minute; the duty handler reports one minute of up time each time the
        /// accumulated count is an exact multiple of this.
        /// </summary>
        private const ulong MINUTE_TO_MILLISECOND = 60000;

        /// <summary>
        /// Current limits in amperes that define the 0–100 % span: a percentage p maps to
        /// _minCurrent + p/100 × |_maxCurrent − _minCurrent|.
        /// </summary>
        private readonly double  _maxCurrent;
        private readonly double  _maxAllowedCurrentDriftForLed;
        /// <summary>
        /// Percentage limits that SetPowerPercentage clamps its target into unless the caller asks
        /// to ignore them.
        /// </summary>
        private readonly double  _maxRelativePower;
        private readonly double  _minCurrent;
        private readonly double  _minRelativePower;
        /// <summary>
        /// °C the LED must not exceed before it is re-lit after a cooldown wait; above it
        /// SetBrightnessNative throws instead of setting the current.
        /// </summary>
        private readonly double  _safeOperatingTemperature;

        private readonly eDevice                                          _fanDevice;
        private readonly HighResolutionTimer                              _fanTimer;
        private readonly HighResolutionTimer                              _idleTimer;
        private readonly HighResolutionTimer                              _ledDutyTimer;
        private readonly HiPowerLEDSelfTestSetting                        _diagnosticSetting;
        private readonly IImagerStatisticsService                         _statisticsService;
        private readonly ICSWLogger                                       _logger;
        private readonly IDelayer                                         _delayer;
        /// <summary>
        /// Seconds; ResetFanTimer multiplies by 1000 for the timer interval.
        /// </summary>
        private readonly int                                              _fanTimeout;
        /// <summary>
        /// Seconds, or -1 when idle sleep is disabled.
        /// </summary>
        private readonly int                                              _idleTimeOut;
        /// <summary>
        /// Seconds to wait after a FATAL LED event before the LED may be lit again.
        /// </summary>
        private readonly int                                              _tempWarningCooldown;

        /// <summary>
        /// Held by SetPowerPercentage, Refresh and the idle-timer sleep so a dim-to-minimum cannot
        /// interleave with a brightness change.
        /// </summary>
        private readonly object _lock        = new object();
        private readonly object _ledDutyLock = new object();

        /// <summary>
        /// True while the fan is treated as off; starts true so the first non-zero current turns
        /// the fan on.
        /// </summary>
        private bool _fanOff;
        /// <summary>
        /// Set by the idle handler when it dims the LED, cleared by Refresh after restoring
        /// _appliedCurrentBeforeSleep.
        /// </summary>
        private bool _isSleepingOnIdle;
        /// <summary>
        /// Set by the LED error event and cleared only by a successful ClearFaults; while set, the
        /// power-on tests report failure and leave the LED as it is.
        /// </summary>
        private bool _receivedErrorEvent;

        /// <summary>
        /// UTC time of the last FATAL event; at its default value the elapsed time exceeds any
        /// cooldown, so no wait happens.
        /// </summary>
        private DateTime _lastWarningReceived;

        private double _appliedCurrentBeforeSleep;
        /// <summary>
        /// Last current the device accepted; OnDeviceStart re-applies it and the duty timer counts
        /// only while it is positive.
        /// </summary>
        private double _lastSuccessfulSetCurrent;

        private HiPowerLedDiagnosticInfo _diagnosticInfo;

        /// <summary>
        /// Lit time in milliseconds, advanced by the duty timer interval on each tick.
        /// </summary>
        private ulong _dutyMilliseconds;

        /// <summary>
        /// Copies limits and timeouts from the setting, creates the three timers and subscribes to
        /// instrument LED error events; it does not talk to the LED itself.
        /// </summary>
        public TeldedexHiPowerLED(
            InstrumentFunction              instrumentFunction,
            IImagerStatisticsService        statisticsService,
            IlluminatorSetting              setting,
            ICSWLogger                      logger,
            IDelayer                        delayer)
            : base(instrumentFunction, setting, new HiPowerLedDiagnosticInfo(), logger, true)
        {
            _statisticsService  = statisticsService;
            _logger             = logger;
            _delayer            = delayer;
            // Cast to the concrete type so the power-on tests can fill its power, temperature and
            // current fields.
            _diagnosticInfo     = (HiPowerLedDiagnosticInfo) DiagnosticInfo;
            _diagnosticSetting  = setting.LightSource.SelfTest;

            var powerSetting = setting.LightSource.Power;
            _maxCurrent                  = powerSetting.MaxCurrent;
            _minCurrent                  = powerSetting.MinCurrent;
            _maxAllowedCurrentDriftForLed = powerSetting.MaxAllowedCurrentDriftForLed;
            _maxRelativePower            = powerSetting.MaxRelativePower;
            _minRelativePower            = powerSetting.MinRelativePower;
            _safeOperatingTemperature    = setting.LightSource.SafeOperatingTemperature;

            var fanSetting = setting.LightSource.Fan;
            // A configured timeout of 0 becomes -1, which SetBrightnessNative treats as disabled;
            // 300 stays 300 and arms a 300000 ms idle timer.
            _idleTimeOut = setting.LightSource.IdleTimeout == 0 ? -1 : setting.LightSource.IdleTimeout;
            _fanTimeout = fanSetting.AutoOffTimeout;
            _tempWarningCooldown = setting.LightSource.TempWarningCooldown;
            // Enum.Parse throws when DeviceId matches no eDevice name or value, so a bad fan
            // setting fails construction.
            _fanDevice  = (eDevice)Enum.Parse(typeof(eDevice), fanSetting.DeviceId);
            _fanOff = true;

            _idleTimer = new HighResolutionTimer();
            _idleTimer.Elapsed += OnIdleTimerElapsed;

            _fanTimer = new HighResolutionTimer();
            _fanTimer.Elapsed += OnFanTimerElapsed;

            // The handler adds this timer's Interval to the duty count on every tick.
            _ledDutyTimer = new HighResolutionTimer(100); // after 100 ms, "inching" in ms
            _ledDutyTimer.Elapsed += OnLedDutyTimerElapsed;

            // The event is raised by the shared instrument, so the handler drops events whose
            // deviceID is not this LED's.
            InstrumentFunc.OnLEDError += OnInstrumentFunctionLEDError;
        }

        /// <summary>
        /// Queries the device on every read and throws if the reply carries an error code.
        /// </summary>
        public double AppliedCurrent => GetLedPowerOutput();

        public LedColor Color
        {
            // Both accessors throw, so callers must not touch Color on this light source.
            get => throw new NotSupportedException("this device does not support color");
            set => throw new NotSupportedException("this device does not support color");
        }

        public uint TotalDutySeconds
        {
            get
            {
                lock (_ledDutyLock)
                {
                    // Integer division drops the partial second, e.g. 59900 ms reports 59 s.
                    var totalDutySeconds = _dutyMilliseconds / 1000;
                    return (uint) totalDutySeconds;
                }
            }
        }

        protected override void OnDeviceStart()
        {
            // Re-lights the LED at the last accepted current, which is 0 before any successful
            // set.
            SetBrightnessNative(_lastSuccessfulSetCurrent);
        }

        public void ClearFaults()
        {
            // Anything other than LED_ERROR_CLEARED is raised as a device error, and in that case
            // the error flag stays set.
            eResultCode result = ClearLedError();
            if (result != eResultCode.LED_ERROR_CLEARED)
            {
                ThrowCommonDeviceError(result, "Unable to clear hi-power LED error");
            }

            _receivedErrorEvent = false;
        }

        public Talbetra.Flash.Driver.Diagnostics.DiagnosticInfo GetDiagnosticInfo()
        {
            // SelfTest replaces this object, so a reference taken earlier keeps the older results.
            return _diagnosticInfo;
        }

        /// <summary>
        /// Get active LED current level (in Ampere).
        /// </summary>
        public double GetPower()
        {
            return AppliedCurrent;
        }

        /// <summary>
        /// Get active power percentage in relation to max or min limit.
        /// </summary>
        /// <remarks>
        /// Can return value greater than 1/100% for some device
        /// that has better brightness than specified one (e.g. commanded 90% yield 92%).
        /// </remarks>
        public double GetPowerPercentage()
        {
            _logger.LogInfo($"{ToString()}, GetRelativePower REQ");
            double currentPower = AppliedCurrent;

            // Example: min 0.5 A, max 2.5 A and a reading of 1.5 A give (1.0 / 2.0) × 100 = 50 %.
            double range = Math.Abs(_maxCurrent - _minCurrent);
            double powerPercentage = ((currentPower - _minCurrent) / range) * 100;

            _logger.LogInfo($"{GetType().Name}, {ToString()}, GetRelativePower RES value={powerPercentage}% ({currentPower} current), ");
            return powerPercentage;
        }

        public Version GetVersion()
        {
            return GetDeviceVersion();
        }

        public void Initialize()
        {
            _logger.LogInfo($"{ToString()}, Initialize");
            // The power-on tests fill the diagnostic info even when they fail, so
            // GetDiagnosticInfo shows why.
            var result = PowerOnTests();
            if (!result)
            {
                throw new InvalidOperationException("the LED is not in usable state due to error on power-on tests.");
            }
        }

        public void Refresh()
        {
            _logger.LogInfo($"{ToString()}, Refresh");
            lock (_lock)
            {
                // Does nothing unless the idle timer dimmed the LED; SetBrightnessNative also
                // re-arms the idle timer. If that call throws, the sleeping flag stays set.
                if (_isSleepingOnIdle)
                {
                    _logger.LogInfo($"{ToString()}, awaken from sleep.. ");
                    SetBrightnessNative(_appliedCurrentBeforeSleep);
                    _isSleepingOnIdle = false;
                }
            }
            _logger.LogInfo($"{ToString()}, Refresh OK");
        }

        public void SelfTest()
        {
            // Starts from a fresh diagnostic record; unlike Initialize, a failed test result is
            // not raised here.
            _diagnosticInfo = new HiPowerLedDiagnosticInfo();
            PowerOnTests();
        }

        public void SetPowerPercentage(double targetPower, bool ignoreMaxCurrentLimitation = false)
        {
            lock (_lock)
            {
                // Clamps to the relative limits; e.g. 120 with a 100 % maximum becomes 100.
                targetPower = ignoreMaxCurrentLimitation
                    ? targetPower
                    : AdjustLevel(targetPower, _minRelativePower, _maxRelativePower);
              _logger.LogInfo($"{ToString()}, Set relative to {targetPower}%, ignoreMaxCurrentLimitation: {ignoreMaxCurrentLimitation}.");

              double range = Math.Abs(_maxCurrent - _minCurrent);
              // Example: min 0.5 A, max 2.5 A and 40 % give 0.5 + 0.4 × 2.0 = 1.3 A.
              double targetCurrent = _minCurrent + ((targetPower / 100) * range);

              SetBrightnessNative(targetCurrent);
              // Zero or negative targets skip the read-back check.
              if (targetPower <= Double.Epsilon)
                  return;

              LEDInformationData ledInformationData = null;

              // Polls up to five times, 2 ms apart, until the device reports DONE and the actual
              // current is within _maxAllowedCurrentDriftForLed of the target; otherwise the last
              // reading goes into the exception.
              for (int i = 0; i < 5; i++)
              {
                  _delayer.ThreadSleep(2);
                  ledInformationData = GetLedInformationData();
                  if (ledInformationData.ResultCode == eResultCode.DONE
                      && Math.Abs(ledInformationData.ActualLEDCurrentValue - targetCurrent) < _maxAllowedCurrentDriftForLed)
                  {
                      return;
                  }
              }

              throw new InvalidOperationException(
                  $"Unable to set desire power {targetPower}%, last read current value={ledInformationData?.ActualLEDCurrentValue} on LED.");
          }
        }

        public void Shutdown()
        {
            _logger.LogInfo($"{ToString()}, Shutdown");
            // Runs before the timers are stopped because setting zero current re-arms the fan and
            // idle timers; the fan is then switched off at once instead of waiting.
            SetPowerPercentage(0);

            if (_idleTimer.IsRunning) { _idleTimer.Stop(true); }
            if (_fanTimer.IsRunning) { _fanTimer.Stop(true); }
            TurnOffFan();
            if (_ledDutyTimer.IsRunning) { _ledDutyTimer.Stop(true); }

            _logger.LogInfo($"{ToString()}, Shutdown OK");
        }

        /// <summary>
        /// Clamps into [minAllowed, maxAllowed] and logs when the input was outside; if minAllowed
        /// exceeds maxAllowed, minAllowed wins.
        /// </summary>
        private double AdjustLevel(double initialLevel, double minAllowed, double maxAllowed)
        {
            if (initialLevel > maxAllowed)
            {
                _logger.LogInfo($"{ToString()}, commanded above max allowed level, setting to max allowed {maxAllowed} level instead..");
            }

            if (initialLevel < minAllowed)
            {
                _logger.LogInfo($"{ToString()}, commanded below min allowed level, setting to min allowed {minAllowed} level instead..");
            }

            var adjustedLevel = Math.Min(initialLevel, maxAllowed);
            adjustedLevel = Math.Max(adjustedLevel, minAllowed);
            return adjustedLevel;
        }

        /// <summary>
        /// Returns false when the last FATAL event is older than the cooldown. Otherwise it blocks
        /// the calling thread for the rest of the cooldown and returns true. Example: a 60 s
        /// cooldown with a warning 20 s ago sleeps 40000 ms. Callers holding _lock keep it for the
        /// whole wait.
        /// </summary>
        private bool AllowCoolDown()
        {
            var cooldown = TimeSpan.FromSeconds(_tempWarningCooldown);
            var timeElapsedSinceLastTempWarning = DateTime.UtcNow - _lastWarningReceived;
            if (timeElapsedSinceLastTempWarning > cooldown)
            {
                return false;
            }

            var needToCooldownMs = cooldown - timeElapsedSinceLastTempWarning;
            _logger.LogInfo($"{ToString()}, {eMotorStatus.DM_HD_OVERTEMP} was detected in the past {timeElapsedSinceLastTempWarning.TotalSeconds} seconds");
            _logger.LogInfo($"{ToString()}, Waiting the Hi-Power LED to cooldown for {needToCooldownMs.TotalSeconds:F0} seconds before turning on again");
            _delayer.ThreadSleep((int) needToCooldownMs.TotalMilliseconds);
            _logger.LogInfo($"{ToString()}, Waiting period for Hi-Power LED to cooldown has elapsed.");
            return true;
        }

        private eResultCode ClearLedError()
        {
            ClearLEDErrorData ledClearErrorData = new ClearLEDErrorData(DeviceID);
            _logger.LogDebug($"TeldedexInstrument, ClearLEDError REQ dev={ledClearErrorData.deviceID}");
            // The request struct is passed by ref, and its ResultCode is read back after the call.
            InstrumentFunctionCall(() => InstrumentFunc.ClearLEDError(ref ledClearErrorData), "ClearLedError");
            _logger.LogDebug($"TeldedexInstrument, ClearLEDError RES dev={ledClearErrorData.deviceID} " +
                             $"rtnCode={ledClearErrorData.ResultCode}");

            return ledClearErrorData.ResultCode;
        }

        /// <summary>
        /// Reads the LED information, hands its result code to ThrowCommonDeviceError, then returns
        /// the measured current in amperes.
        /// </summary>
        private float GetLedPowerOutput()
        {
            _logger.LogDebug($"TeldedexInstrument, GetLEDInformation REQ dev={DeviceID}");
            LEDInformationData ledPowerData = GetLedInformationData();
            _logger.LogDebug($"TeldedexInstrument, GetLEDInformation RES dev={ledPowerData.deviceID} " +
                             $"rtnCode={ledPowerData.ResultCode} " +
                             $"applied_current={ledPowerData.ActualLEDCurrentValue}");

            ThrowCommonDeviceError(ledPowerData.ResultCode, "Unable to get LED power output");
            return ledPowerData.ActualLEDCurrentValue;
        }

        private LEDInformationData GetLedInformationData()
        {
            var ledPowerData = new LEDInformationData(DeviceID);
            // The result code is not checked here; each caller decides how to treat it.
            InstrumentFunctionCall(() => InstrumentFunc.GetLEDInformation(ref ledPowerData), nameof(GetLedInformationData));
            return ledPowerData;
        }

        private double GetLedTemperature()
        {
            // Reported as °C by the callers' messages and compared with the configured temperature
            // limits.
            float result = GetMeasurement(MeasurementData.ERequestedValue.LED_TEMPERATURE);

            return result;
        }

        private void OnFanTimerElapsed(object sender, HighResolutionTimerElapsedEventArgs e)
        {
            // Stopping first makes the timer fire once per arming; _fanOff is already true when
            // this timer is armed.
            if (_fanTimer.IsRunning) { _fanTimer.Stop(true); }
            _logger.LogInfo($"{ToString()}, fan auto-off timer elapsed, turning off fan's power");
            TurnOffFan();
        }

        private void OnIdleTimerElapsed(object sender, HighResolutionTimerElapsedEventArgs e)
        {
            if (_idleTimer.IsRunning) { _idleTimer.Stop(true); }
            // TryEnter instead of lock so the timer thread never waits on a brightness change.
            if (!Monitor.TryEnter(_lock))
            {
                // brightness is being set concurrently; that call restarts the idle timer
                return;
            }

            try
            {
                _logger.LogInfo($"{ToString()}, sleep timer elapsed, dimming the brightness to min level while asleep..");
                // Saves the live reading so Refresh can restore it, and marks the sleep before
                // dimming.
                _appliedCurrentBeforeSleep = AppliedCurrent;
                _isSleepingOnIdle = true;

                // Calls SetLedCurrent directly, bypassing SetBrightnessNative, so the fan, duty
                // and idle timers are not re-armed while asleep; a failed set is thrown on the
                // timer thread.
                var result = SetLedCurrent(_minCurrent);
                if (result != LEDCurrentData.eLedCurrentResult.DONE)
                {
                    ThrowLedError(result);
                }
            }
            finally
            {
                Monitor.Exit(_lock);
            }
        }

        private void OnInstrumentFunctionLEDError(LEDErrorData data)
        {
            if (data.deviceID != DeviceID)
            {
                return;
            }

            _logger.LogDebug($"TeldedexInstrument, OnLEDError EVT dev={data.deviceID} " +
                             $"status={data.LEDStatus} err={data.ErrorCode}");
            _logger.LogInfo($"{ToString()}, Warning: received {data.ErrorCode}");

            // Only FATAL status starts the cooldown that AllowCoolDown enforces, but every event
            // for this device sets the error flag.
            if (data.LEDStatus == LEDErrorData.eLEDStatus.FATAL)
            {
                _lastWarningReceived = DateTime.UtcNow;
            }

            _receivedErrorEvent = true;
        }

        private void OnLedDutyTimerElapsed(object sender, HighResolutionTimerElapsedEventArgs e)
        {
            // No counting while the LED is off or at zero current.
            if (_lastSuccessfulSetCurrent <= 0.0)
            {
                return;
            }

            lock (_ledDutyLock)
            {
                _dutyMilliseconds += (ulong)_ledDutyTimer.Interval;
            }

            // Example: with a 100 ms interval, the 600th counted tick reaches 60000 ms and records
            // one minute of up time.
            if (_dutyMilliseconds % MINUTE_TO_MILLISECOND == 0)
            {
                _statisticsService.UpdateLedUpTime();
            }
        }

        /// <summary>
        /// Lights the LED at the test current, waits the configured duration, and checks
        /// temperature and current against the expected values. It then turns the LED off unless an
        /// error event arrived. A failed first set returns false at once with the LED not switched
        /// off.
        /// </summary>
        private bool PowerOnTests()
        {
            bool isSensorFail;

            try
            {
                var commandedPower = _diagnosticSetting.Current;
                SetBrightnessNative(commandedPower);
                _diagnosticInfo.PowerOutputInfo = $"OK ({commandedPower} A)";
            }
            catch (TeldedexDeviceException ex)
            {
                _diagnosticInfo.PowerOutputInfo = ex.LEDCurrentResult.ToString();
                return false;
            }

            // wait until the power up process finished
            Task.Delay(TimeSpan.FromSeconds(_diagnosticSetting.DurationInSeconds)).Wait();

            isSensorFail = false;
            try
            {
                double ledTemp = GetLedTemperature();

                // An out-of-range temperature is only recorded; only a failed read makes the test
                // fail.
                if (ledTemp >= _diagnosticSetting.MinExpectedTemperature && ledTemp <= _diagnosticSetting.MaxExpectedTemperature)
                {
                    _diagnosticInfo.TemperatureInfo = $"Normal ({ledTemp:F2}°C)";
                }
                else
                {
                    _diagnosticInfo.TemperatureInfo = $"Out of range ({ledTemp:F2}°C)";
                }
            }
            catch (TeldedexDeviceException ex)
            {
                _diagnosticInfo.TemperatureInfo = ex.ResultCode.ToString();
                isSensorFail = true;
            }

            try
            {
                float voltage = GetMeasurement(MeasurementData.ERequestedValue.LED_CURRENT);
                double tolerance = _diagnosticSetting.CurrentTolerance;
                double expectedCurrent = _diagnosticSetting.ExpectedCurrent;

                // Out-of-range current is recorded but does not change the returned result.
                if (Math.Abs(voltage - expectedCurrent) < tolerance)
                    _diagnosticInfo.CurrentInfo = $"Normal ({voltage:F2} A)";
                else
                    _diagnosticInfo.CurrentInfo = $"Out of range ({voltage:F2} A)";
            }
            catch (TeldedexDeviceException ex)
            {
                _diagnosticInfo.CurrentInfo = ex.ResultCode.ToString();
            }
            finally
            {
                // turn off Hi-power LED
                if(_receivedErrorEvent == false)
                    SetPowerPercentage(0);
            }

            // True only when the temperature could be read and no LED error event is pending.
            return !isSensorFail && _receivedErrorEvent == false;
        }

        private void ResetFanTimer()
        {
            if (_fanTimer.IsRunning)
            {
                _fanTimer.Stop(true);
            }

            // Seconds to milliseconds, e.g. 30 becomes 30000.
            _fanTimer.Interval = _fanTimeout * 1000;
            _fanTimer.Start();
        }

        /// <summary>
        /// Reset the idle timer, extending the time before entering "sleep" mode
        /// where the LED is dimmed.
        /// </summary>
        private void ResetIdleTimer()
        {
            if (_idleTimer.IsRunning)
            {
                _idleTimer.Stop(true);
            }

            // Only reached when the timeout is not -1, so the interval is positive for a positive
            // setting.
            _idleTimer.Interval = _idleTimeOut * 1000;
            _idleTimer.Start();
        }

        private void SetBrightnessNative(double current)
        {
            _logger.LogInfo($"{ToString()}, SetBrightnessNative current={current}");

            // Counts one on/off cycle on each transition from a positive accepted current to zero.
            if (_lastSuccessfulSetCurrent > 0 && current == 0)
            {
                _statisticsService.IncrementOnOffLedCycle();
            }

            // The fan is switched on before lighting, and any pending auto-off is cancelled so it
            // cannot cut the fan while the LED is lit.
            if (_fanOff && current > 0)
            {
                if (_fanTimer.IsRunning) { _fanTimer.Stop(true); }

                TurnOnFan();
            }

            // Turn on once Hi-Power LED has cooled down
            if (AllowCoolDown())
            {
                double safeOperatingTemperature = _safeOperatingTemperature;
                double temperature = GetLedTemperature();
                // If the LED is still hot after the wait, this throws before any current is sent,
                // so the LED stays at its previous level.
                if (temperature > safeOperatingTemperature)
                {
                    throw new InvalidOperationException($"The LED has not cooldown below safe operating temperature of {safeOperatingTemperature}°C");
                }
                // Clears the latched LED fault so the new current can be applied; ClearFaults
                // throws if the device refuses.
                ClearFaults();
            }

            // A failure is thrown and skips the fan, duty and idle updates below.
            var result = SetLedCurrent(current);
            if (result != LEDCurrentData.eLedCurrentResult.DONE)
            {
                ThrowLedError(result);
            }
            else
            {
                StartDutyTimer();
            }

            // Zero current marks the fan for auto-off and stops duty counting that the success
            // branch just started.
            _fanOff = Math.Abs(current) < Double.Epsilon;
            if (_fanOff)
            {
                StopDutyTimer();
                _logger.LogInfo($"{ToString()}, fan will be automatically turned off after {_fanTimeout} s");
                ResetFanTimer();
            }

            _logger.LogInfo($"{ToString()}, SetBrightnessNative OK, current={current}");

            if (_idleTimeOut == -1)
            {
                // idle timer disable
                return;
            }

            // Each successful set restarts the idle countdown, so regular brightness changes keep
            // the LED from dimming.
            _logger.LogInfo($"{ToString()}, will sleep in {_idleTimeOut}s if not 'refreshed'");
            ResetIdleTimer();
        }

        /// <summary>
        /// Set Hi-power LED brightness level as current in Ampere.
        /// </summary>
        /// <returns>the exit value returned by the instrument</returns>
        private LEDCurrentData.eLedCurrentResult SetLedCurrent(double current)
        {
            // The current is narrowed to float for the device request.
            var ledPowerData = new LEDCurrentData(DeviceID) {targetLEDCurrentValue = (float)current};
            _logger.LogDebug($"TeldedexInstrument, SetLedCurrent REQ dev={ledPowerData.deviceID} " +
                             $"value={ledPowerData.targetLEDCurrentValue}");
            InstrumentFunctionCall(() => InstrumentFunc.SetLEDCurrent(ref ledPowerData), nameof(SetLedCurrent));
            _logger.LogDebug($"TeldedexInstrument, SetLedCurrent RES dev={ledPowerData.deviceID} " +
                             $"rtnCode={ledPowerData.ResultCode}");

            var result = ledPowerData.ResultCode;
            if (result == LEDCurrentData.eLedCurrentResult.DONE)
            {
                // Only accepted values are remembered, so a failed set leaves the previous current
                // for OnDeviceStart and the duty check.
                _lastSuccessfulSetCurrent = current;
            }
            return result;
        }

        private void StartDutyTimer()
        {
            // Idempotent; a running timer is left as is so ticks keep their phase.
            if (_ledDutyTimer.IsRunning) return;

            _ledDutyTimer.Start();
        }

        private void StopDutyTimer()
        {
            if (_ledDutyTimer.IsRunning)
            {
                _ledDutyTimer.Stop(true);
            }
        }

        /// <summary>
        /// Fatal codes and ALREADY_EXISTING_ID are forwarded, cast to eResultCode, as a common
        /// device error. A bad value raises a TeldedexDeviceException with its own message. Any
        /// other code, including DONE, raises ArgumentOutOfRangeException, so callers pass only
        /// failed results.
        /// </summary>
        private void ThrowLedError(LEDCurrentData.eLedCurrentResult response)
        {
            string specialMessage = null;
            switch (response)
            {
                case LEDCurrentData.eLedCurrentResult.FATAL_ERROR:
                case LEDCurrentData.eLedCurrentResult.FATAL_ERROR_NOT_INITIALIZED:
                case LEDCurrentData.eLedCurrentResult.FATAL_ERROR_VERSION_MISMATCH:
                case LEDCurrentData.eLedCurrentResult.ALREADY_EXISTING_ID:
                    ThrowCommonDeviceError((eResultCode)response, "Unable to set LED current");
                    break;

                case LEDCurrentData.eLedCurrentResult.ERROR_USER_BAD_VALUE:
                    specialMessage = $"[{response}] The Hi-Power LED was commanded with an invalid current value";
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(response), response, null);
            }

            if (specialMessage != null)
            {
                throw new TeldedexDeviceException(response, specialMessage);
            }
        }

        /// <summary>
        /// Turn off the fan.
        /// </summary>
        private void TurnOffFan()
        {
            _logger.LogInfo($"{ToString()}, TurnOffFan");
            // Leaves _fanOff unchanged; SetBrightnessNative keeps that flag in step with the
            // current.
            SetDigitalPowerOutput(_fanDevice, false);
            _logger.LogInfo($"{ToString()}, TurnOffFan OK");
        }

        /// <summary>
        /// Turn on the fan.
        /// </summary>
        private void TurnOnFan()
        {
            _logger.LogInfo($"{ToString()}, TurnOnFan");
            SetDigitalPowerOutput(_fanDevice, true);
            _logger.LogInfo($"{ToString()}, TurnOnFan OK");
        }
    }
}
