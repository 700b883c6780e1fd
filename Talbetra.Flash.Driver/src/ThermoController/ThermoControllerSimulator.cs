/*
 * Keeps one simulated block temperature and ramps it on a thread-pool task toward each validated
 * target in 100 ms steps, raising RampingStarted and then TemperatureReached. Initialize starts a
 * one-second timer that turns enabled seconds into duty minutes. Enable starts a loop that
 * publishes the current temperature every second until Disable. StartMaintenanceProcess runs one
 * delayed routine at a time; it ends with CyclerMaintenanceCompleted carrying fixed finished
 * results, or zeroed aborted results if AbortMaintenanceProcess cancels it first. Initialize and
 * then Enable must be called before target temperatures are accepted. GetTemperature and the zone
 * readings return random or fixed values, not the ramped temperature.
 */
using Flash.Common.Configuration.Device;
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver.Diagnostics;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;

namespace Talbetra.Flash.Driver.ThermoController
{
    /// <summary>
    /// The thermo controller simulator
    /// </summary>
    public class ThermoControllerSimulator : IThermoController, IBasicDevice, IDevice, ISimulatedDevice
    {
        /// <summary>
        /// Half-degree band around the target. SetTemperature stops inside it, so the reported
        /// final temperature can differ from the target by up to this amount.
        /// </summary>
        private const float TOLERANCE = 0.5f;

        private const string SERIAL_NUMBER = "12345678987654321";

        /// <summary>
        /// Number of zone results put into every maintenance completion event, whether finished or
        /// aborted.
        /// </summary>
        private const int TEMPERATURE_ZONE_LENGTH = 12;

        private readonly ICSWLogger _logger;

        /// <summary>
        /// Guards the CyclerDutyMinutes increment made on the timer's thread.
        /// </summary>
        private readonly object _cyclerDutyLock;

        /// <summary>
        /// Guards _maintenanceRunning and the token source, so start, abort and completion see one
        /// consistent maintenance state.
        /// </summary>
        private readonly object _maintenanceLock;

        /// <summary>
        /// Makes the check-and-set of _temperatureLogRunning in Enable atomic, so repeated Enable
        /// calls start only one logging loop.
        /// </summary>
        private readonly object _temperatureLock;

        /// <summary>
        /// Lets only one ramp step _currentTemp at a time; a later target ends the earlier ramp.
        /// </summary>
        private readonly object _rampLock = new object();

        /// <summary>
        /// Counts the targets set; a ramp whose number is no longer the latest stops without TemperatureReached.
        /// </summary>
        private int _rampCount;

        private readonly ThermoControllerSetting _setting;

        /// <summary>
        /// Fires every 1000 ms on a thread-pool thread once Initialize starts it. Each tick while
        /// enabled counts as one second of duty.
        /// </summary>
        private System.Timers.Timer _cyclerDutyTimer;

        private bool _enabled;

        private bool _initialized;

        /// <summary>
        /// True while UpdateTemperatureLog is looping. The loop clears it itself when it sees the
        /// device disabled.
        /// </summary>
        private bool _temperatureLogRunning;

        /// <summary>
        /// Value handed out by GetCyclerMaintenanceStatus. StartMaintenance resets it to 1.
        /// </summary>
        private byte _cyclerMaintenancePercentage;

        /// <summary>
        /// Per-second counter sent in log samples. It is reset each time the log loop completes a
        /// minute.
        /// </summary>
        private byte _dutyCtr;

        private CancellationTokenSource _maintenanceTokenSource;

        /// <summary>
        /// Null when idle. Otherwise it holds the one maintenance type currently allowed to run.
        /// </summary>
        private CyclerMaintenanceType? _maintenanceRunning;

        /// <summary>
        /// The single simulated temperature. Only SetTemperature changes it, and the log loop reads
        /// it.
        /// </summary>
        private float _currentTemp;

        /// <summary>
        /// Counts enabled timer ticks. Reaching 60 adds one minute to CyclerDutyMinutes.
        /// </summary>
        private uint _cyclerDutyCounter;

        /// <summary>
        /// Minutes counted by the log loop. It starts at zero and is separate from
        /// CyclerDutyMinutes.
        /// </summary>
        private uint _dutyMinutes;

        /// <summary>
        /// Constructor
        /// </summary>
        public ThermoControllerSimulator(ThermoControllerSetting setting, ICSWLogger logger)
        {
            _setting = setting;
            _logger = logger;
            TCDeviceID = setting.DeviceId;
            MinTemperature = setting.MinTemperature;
            MinAmbientTemperature = setting.MinAmbientTemperature;
            MaxTemperature = setting.MaxTemperature;
            MinRampSpeed = setting.MinRampRate;
            MaxRampSpeed = setting.MaxRampRate;
            EnableTimeout = setting.EnableTimeout;
            RampingTimeoutPercentage = setting.RampingTimeoutPercentage;

            _maintenanceLock = new object();
            _temperatureLock = new object();
            _cyclerDutyLock = new object();
            _cyclerDutyCounter = 0;
            _cyclerMaintenancePercentage = 0;
            // The block starts at the ambient minimum, so the first ramp begins from that value.
            _currentTemp = setting.MinAmbientTemperature;
            // The timer is created and wired here but only started in Initialize, so no duty time
            // is counted before then.
            _cyclerDutyTimer = new System.Timers.Timer(1000);
            CyclerDutyMinutes = setting.TotalDutyMinutes;

            _cyclerDutyTimer.Elapsed += OnCyclerDutyTimerElapsed;
        }

        public float MaxRampSpeed { get; }

        public float MaxTemperature { get; }

        public float MinAmbientTemperature { get; }

        public float MinRampSpeed { get; }

        public float MinTemperature { get; }

        public int EnableTimeout { get; }

        public int RampingTimeoutPercentage { get; }

        public string TCDeviceID { get; }

        public uint CyclerDutyMinutes { get; private set; }

        /// <summary>
        /// return a flag stating this thermo controller is a simulated device
        /// </summary>
        public bool IsSimulatedDevice => true;

        public override string ToString()
        {
            // Forms the prefix of every exception message. Falls back to the type name when the
            // settings carry no name.
            return _setting.Name ?? base.ToString();
        }

        public void AbortMaintenanceProcess(CyclerMaintenanceType type)
        {
            // AbortMaintenance throws if nothing is running or a different type is running.
            AbortMaintenance(type);
        }

        /// <summary>
        /// clears faults and warnings thrown by the thermo controller device
        /// </summary>
        public void ClearFaults()
        {
        }

        public void Disable()
        {
            EnablePower(false);
        }

        public void Enable()
        {
            // Power is switched first, because the logging loop below exits as soon as it sees
            // _enabled false.
            EnablePower(true);

            lock (_temperatureLock)
            {
                // If Disable and Enable happen within one log interval, the old loop has not
                // exited yet. The flag is still true, so no second loop starts and the old one
                // keeps going.
                if (!_temperatureLogRunning)
                {
                    _temperatureLogRunning = true;
                    Task.Run(new Action(() => UpdateTemperatureLog()));
                }
            }
        }

        public void EnableCalibrationCartridge()
        {

        }

        public void DisableCalibrationCartridge()
        {

        }

        public string GetCartridgeSerialNumber()
        {
            // Always reports the same constant serial and logs it.
            _logger.LogInfo($"Northwind Instrument SIMULATOR, {nameof(GetCartridgeSerialNumber)} EVT {TCDeviceID} has been calibrated with cartridge which serial number ={SERIAL_NUMBER}");
            return SERIAL_NUMBER;
        }

        public void GetCyclerCartridgeTemperatures()
        {
            // Fixed sensor values are only logged. The method returns nothing and raises no event.
            ThermoCyclerCartridgeTemperaturesData temperatures = new()
            {
                CartridgeSensor1Temperature = 1,
                CartridgeSensor2Temperature = 2,
                CartridgeSensor3Temperature = 3,
                CartridgeSensor4Temperature = 4,
                CartridgeSensor5Temperature = 5,
                CartridgeSensor6Temperature = 6,
                CartridgeSensor7Temperature = 7,
                CartridgeSensor8Temperature = 8,
                CartridgeSensor9Temperature = 9,
                CartridgeSensor10Temperature = 10,
                CartridgeSensor11Temperature = 11,
                CartridgeSensor12Temperature = 12
            };

            string strTemperatures = temperatures.ToString();

            _logger.LogInfo("NorthwindInstrument SIMULATOR, GetCyclerCartridgeTemperatures RES dev=Cycler rtnCode=SUCCESS " +
             $"temperatures: {strTemperatures}");
        }

        public byte GetCyclerMaintenanceStatus()
        {
            // Next's upper bound is exclusive, so each call adds 0 to 3.
            byte randomNumber = (byte)new Random().Next(0, 4);

            _cyclerMaintenancePercentage = (byte)(_cyclerMaintenancePercentage + randomNumber);
            // Example: 97 + 3 = 100 exceeds 98, so the value drops back to 50. It climbs and falls
            // regardless of whether maintenance is running.
            if (_cyclerMaintenancePercentage > 98)
            {
                _cyclerMaintenancePercentage = 50;
            }

            return _cyclerMaintenancePercentage;
        }

        public void GetCyclerTemperatures()
        {
            // As with the cartridge readings, these fixed values are only logged.
            ThermoCyclerTemperaturesData temperatures = new()
            {
                PeltierZone1Temperature = 1,
                PeltierZone2Temperature = 2,
                PeltierZone3Temperature = 3,
                PeltierZone4Temperature = 4,
                PeltierZone5Temperature = 5,
                PeltierZone6Temperature = 6,
                CyclerAmbientTemperature = 1,
                CyclerHeatsinkTemperature = 1
            };

            string strTemperatures = temperatures.ToString();

            _logger.LogInfo("NorthwindInstrument SIMULATOR, GetCyclerTemperatures RES dev=Cycler rtnCode=SUCCESS " +
             $"temperatures: {strTemperatures}");
        }

        public DiagnosticInfo GetDiagnosticInfo()
        {
            var diagnosticInfo = new CyclerDiagnosticInfo
            {
                Status = "OK - Simulated Cycler",
            };
            return diagnosticInfo;
        }

        public int GetHardwareVersion()
        {
            return -99;
        }

        public string GetSerialNumber()
        {
            return "\0\0\0\0\0\0\0\0\0      34456-03F00555";
        }

        public void GetStatus()
        { }

        public float GetTemperature()
        {
            // Random value from 0 up to 100, not the ramped _currentTemp. Log events carry
            // _currentTemp instead.
            double doubleNumber = new Random().NextDouble() * 100;
            float randomTemperature = (float)doubleNumber;
            _logger.LogInfo($"Northwind Instrument SIMULATOR, EVT {TCDeviceID}. Current temperature is ={randomTemperature}");
            return randomTemperature;
        }

        public Version GetVersion()
        {
            return new Version(0, 2, 0, 9999);
        }

        public void Initialize()
        {
            _logger.LogInfo("initializing..");

            _initialized = true;

            _logger.LogInfo("initialized");

            // Duty counting starts only after _initialized is set.
            if (_cyclerDutyTimer == null)
            {
                _cyclerDutyTimer = new System.Timers.Timer(1000);
                _cyclerDutyTimer.Elapsed += OnCyclerDutyTimerElapsed;
            }

            _cyclerDutyTimer.Start();
        }

        public bool IsEnabled()
        {
            return _enabled;
        }

        public bool IsInitialized()
        {
            return _initialized;
        }

        public CyclerMaintenanceType? OnGoingMaintenance()
        {
            // Read without _maintenanceLock, so it reflects whichever start or completion last
            // finished writing.
            return _maintenanceRunning;
        }

        public void Restart()
        {

        }

        public void SetTargetTemperature(float temperaturetarget, float rampRate)
        {
            // State checks come first and throw ThermocyclerDeviceException. Range checks follow
            // and throw TemperatureOutOfRangeException. Both bounds are inclusive.
            if (!_initialized)
            {
                throw new ThermocyclerDeviceException($"[{ToString()}, DevID:{TCDeviceID}] {"[CYCLER_NOT_INITIALIZED] SetTargetTemperature error"}");
            }

            if (!_enabled)
            {
                throw new ThermocyclerDeviceException($"[{ToString()}, DevID:{TCDeviceID}] {"[CYCLER_IS_DISABLED] SetTargetTemperature error"}");
            }

            if (temperaturetarget < MinTemperature || temperaturetarget > MaxTemperature)
            {
                throw new TemperatureOutOfRangeException($"[{ToString()}, DevID:{TCDeviceID}] {"[INVALID_TEMPERATURE] SetTargetTemperature error"}");
            }

            if (rampRate < MinRampSpeed || rampRate > MaxRampSpeed)
            {
                throw new TemperatureOutOfRangeException($"[{ToString()}, DevID:{TCDeviceID}] {"[INVALID_RAMP_RATE] SetTargetTemperature error"}");
            }

            // Returns at once. The ramp and its RampingStarted and TemperatureReached events run
            // on a thread-pool thread.
            var ramp = Interlocked.Increment(ref _rampCount);
            Task.Run(new Action(() => { lock (_rampLock) { SetTemperature(temperaturetarget, rampRate, ramp); } }));
        }

        public void SetTargetGradientTemperature(float[] targetGradient, float rampRate)
        {
            if (!_initialized)
            {
                throw new ThermocyclerDeviceException($"[{ToString()}, DevID:{TCDeviceID}] {"[CYCLER_NOT_INITIALIZED] SetTargetTemperature error"}");
            }

            if (!_enabled)
            {
                throw new ThermocyclerDeviceException($"[{ToString()}, DevID:{TCDeviceID}] {"[CYCLER_IS_DISABLED] SetTargetTemperature error"}");
            }

            // Every element is checked against the same limits. A null array throws from Any. An
            // empty array passes this check.
            if (targetGradient.Any(temperaturetarget => temperaturetarget < MinTemperature || temperaturetarget > MaxTemperature))
            {
                throw new TemperatureOutOfRangeException($"[{ToString()}, DevID:{TCDeviceID}] {"[INVALID_TEMPERATURE] SetTargetTemperature error"}");
            }

            if (rampRate < MinRampSpeed || rampRate > MaxRampSpeed)
            {
                throw new TemperatureOutOfRangeException($"[{ToString()}, DevID:{TCDeviceID}] {"[INVALID_RAMP_RATE] SetTargetTemperature error"}");
            }

            // The simulator has only one temperature, so it ramps to the highest element. For an
            // empty array, Max throws inside the background task, not to the caller.
            var ramp = Interlocked.Increment(ref _rampCount);
            Task.Run(new Action(() => { lock (_rampLock) { SetTemperature(targetGradient.Max(), rampRate, ramp); } }));
        }

        public void Shutdown()
        {
            // Clearing this makes later SetTarget calls fail the initialization check. The timer
            // is stopped and disposed, ending duty counting.
            _initialized = false;
            _logger.LogInfo("Deinitialized");
            _cyclerDutyTimer?.Stop();
            _cyclerDutyTimer?.Dispose();
            _cyclerDutyTimer = null;
        }

        public void StartMaintenanceProcess(CyclerMaintenanceType type)
        {
            StartMaintenance(type);
        }

        public event EventHandler? RampingStarted;

        public event EventHandler<CyclerMaintenanceCompletedEventArgs>? CyclerMaintenanceCompleted;

        public event EventHandler<TCFinalTemperaturesDto>? TemperatureReached;

        public event EventHandler<TemperatureLoggingData>? TemperatureLogUpdate;

        public event EventHandler<TCErrorCode>? DeviceGenericErrorOccurred;

        public event EventHandler? DeviceStarted;
        public event EventHandler<TCErrorCode>? CyclerErrorOccurred;

        private void AbortMaintenance(CyclerMaintenanceType type)
        {
            // Checks run in this order: something must be running, it must be the requested type,
            // and it must not be ReadOutAdjustment. Only then is the routine cancelled.
            lock (_maintenanceLock)
            {
                if (!_maintenanceRunning.HasValue)
                {
                    throw new Exception($"[{ToString()}, DevID:{TCDeviceID}] {"[COMMAND_NOT_ALLOWED_IN_CURRENT_STATE] SetCyclerMaintenance error"}");
                }

                if (_maintenanceRunning != type)
                {
                    throw new Exception($"[{ToString()}, DevID:{TCDeviceID}] {"[INVALID_PROCESS_ID] SetCyclerMaintenance error"}");
                }

                // ReadOutAdjustment cannot be aborted once started, even when the type matches.
                if (_maintenanceRunning == CyclerMaintenanceType.ReadOutAdjustment)
                {
                    throw new NotSupportedException();
                }

                // Cancelling makes the Wait in MaintenanceResultCallback throw
                // OperationCanceledException. The aborted event is then raised on that task's
                // thread, not on the caller's.
                _maintenanceTokenSource.Cancel();
            }
        }

        private void EnablePower(bool v)
        {
            // v selects the direction. Repeated calls with the same value change nothing and only
            // log.
            string command = v ? "enable" : "disable";

            if (v != _enabled)
            {
                _logger.LogInfo("Set Power To " + command);

                _enabled = v;

                _logger.LogInfo("device " + command + "d");
            }
            else
            {
                _logger.LogInfo("device already in " + command + "d state");
            }
        }

        private void MaintenanceResultCallback(CancellationToken cancelToken, int delay)
        {
            try
            {
                // Wait returns when the delay ends, or throws OperationCanceledException as soon
                // as the token is cancelled.
                Task.Delay(TimeSpan.FromSeconds(delay)).Wait(cancelToken);
                lock (_maintenanceLock)
                {
                    // Catches an abort that arrives after the delay but before this lock is taken.
                    // This path is then handled as an abort.
                    if (cancelToken.IsCancellationRequested)
                    {
                        throw new OperationCanceledException(cancelToken);
                    }

                    // The heatsink result uses fixed values 35, 45 and 60.
                    CyclerMaintenanceResult heatsink =
                                new((float)35, (float)45, (float)60);
                    CyclerMaintenanceResult[] zones = new CyclerMaintenanceResult[TEMPERATURE_ZONE_LENGTH];
                    // The middle value of each zone result is 45 for Quick and 0 for every other
                    // type.
                    float zoneMaxTemp = _maintenanceRunning.Value == CyclerMaintenanceType.Quick ? (float)45 : (float)0;
                    for (int ctr = 0; ctr < TEMPERATURE_ZONE_LENGTH; ctr++)
                    {
                        zones[ctr] = new CyclerMaintenanceResult((float)32, zoneMaxTemp, (float)67);
                    }

                    CyclerMaintenanceCompletedEventArgs args =
                        new(
                            _maintenanceRunning.Value,
                            heatsink,
                            zones,
                            InstrumentInterface.CyclerMaintenanceInfoData.
                                eCyclerMaintenanceInfoProcessID.PROCESS_FINISHED);
                    // Handlers run while _maintenanceLock is held. Another thread calling Start or
                    // Abort from inside a handler waits until this block ends.
                    CyclerMaintenanceCompleted?.Invoke(this, args);

                    _maintenanceRunning = null;
                }
            }
            catch (OperationCanceledException)
            {
                // Aborted results are all zeros. zones[0] is also reused as the heatsink result.
                CyclerMaintenanceResult[] zones = new CyclerMaintenanceResult[TEMPERATURE_ZONE_LENGTH];
                for (int ctr = 0; ctr < TEMPERATURE_ZONE_LENGTH; ctr++)
                {
                    zones[ctr] = new CyclerMaintenanceResult((float)0, (float)0, (float)0);
                }

                CyclerMaintenanceCompletedEventArgs args =
                    new(
                        _maintenanceRunning.Value,
                        zones[0], zones,
                        InstrumentInterface.CyclerMaintenanceInfoData.
                                eCyclerMaintenanceInfoProcessID.PROCESS_ABORTED);
                CyclerMaintenanceCompleted?.Invoke(this, args);
                _maintenanceRunning = null;
            }
        }

        private void OnCyclerDutyTimerElapsed(object? sender, ElapsedEventArgs e)
        {
            // Seconds while disabled are not counted. The counter is not reset either, so a
            // partial minute carries over to the next enabled period.
            if (!_enabled)
            {
                return;
            }

            _cyclerDutyCounter++;
            // Example: 150 enabled seconds add 2 minutes and leave the counter at 30.
            if (_cyclerDutyCounter >= 60)
            {
                _cyclerDutyCounter = 0;
                lock (_cyclerDutyLock)
                {
                    CyclerDutyMinutes++;
                    _logger.LogDebug($"Cycler {_setting.Name} duty time updated: {CyclerDutyMinutes}");
                }
            }
        }

        private void SetTemperature(float temperaturetarget, float rampRate, int ramp)
        {
            const int granularity = 10;
            // One tenth of the rate is applied per 100 ms step, so rampRate is in degrees per
            // second. Example: rate 4 from 25 toward 26 gives 25.4, then 25.8, then stops because
            // 0.2 is within TOLERANCE.
            float rampPerUpdate = rampRate / granularity;

            RampingStarted?.Invoke(this, EventArgs.Empty);

            while (Math.Abs(_currentTemp - temperaturetarget) > TOLERANCE)
            {
                if (ramp != Volatile.Read(ref _rampCount))
                    return;

                // 1000 / granularity is integer division and gives 100 ms per step.
                float sleep = 1000 / granularity;
                if (_currentTemp < temperaturetarget)
                {
                    // Clamps an overshooting step to the target and shortens the sleep. Example:
                    // from 25 toward 25.9 with step 1.2, the diff is 0.3, the temperature becomes
                    // 25.9 and the sleep is 0.3*100/1.2 = 25 ms.
                    if ((_currentTemp + rampPerUpdate) > temperaturetarget)
                    {
                        float diff = (_currentTemp + rampPerUpdate) - temperaturetarget;

                        _currentTemp = _currentTemp + rampPerUpdate - diff;

                        sleep = (diff * sleep) / rampPerUpdate;
                    }
                    else
                    {
                        _currentTemp = _currentTemp + rampPerUpdate;
                    }

                    Sleep(sleep);
                }
                else
                {
                    // Mirror of the upward clamp for cooling. A step that would pass below the
                    // target lands on the target instead.
                    if (_currentTemp - rampPerUpdate < temperaturetarget)
                    {
                        float diff = temperaturetarget - (_currentTemp - rampPerUpdate);

                        _currentTemp = _currentTemp - (rampPerUpdate - diff);

                        sleep = (diff * sleep) / rampPerUpdate;
                    }
                    else
                    {
                        _currentTemp = _currentTemp - rampPerUpdate;
                    }

                    Sleep(sleep);
                }
            }

            // Reports the temperature where the loop stopped. This can differ from the requested
            // target by up to TOLERANCE.
            TemperatureReached?.Invoke(this, new TCFinalTemperaturesDto(_currentTemp));
        }

        /// <summary>
        /// internal method to replace thread sleep and adds tolerance by making the value an integer
        /// </summary>
        /// <param name="timeMs"></param>
        internal static void Sleep(float timeMs)
        {
            // The cast truncates the value, so 25.9 ms sleeps for 25 ms.
            Thread.Sleep((int)timeMs);
        }

        private void StartMaintenance(CyclerMaintenanceType type)
        {
            lock (_maintenanceLock)
            {
                // Reset before the busy check, so it also happens when the start is rejected.
                _cyclerMaintenancePercentage = 1;
                if (_maintenanceRunning is not null)
                {
                    throw new Exception($"[{ToString()}, DevID:{TCDeviceID}] {"[COMMAND_NOT_ALLOWED_IN_CURRENT_STATE] SetCyclerMaintenance error"}");
                }

                _maintenanceRunning = type;

                // Only one routine runs at a time, so the previous source is disposed before a
                // fresh one is created for this run.
                _maintenanceTokenSource?.Dispose();
                _maintenanceTokenSource = new CancellationTokenSource();

                // ReadOutAdjustment completes after 2 seconds. All other types complete after 20
                // seconds.
                int delay = type == CyclerMaintenanceType.ReadOutAdjustment ? 2 : 20;

                Task.Run(new Action(() => MaintenanceResultCallback(_maintenanceTokenSource.Token, delay)));
            }
        }

        private void UpdateTemperatureLog()
        {
            int counterMinute = 0;
            // _enabled is checked only once per sample, so the loop ends up to one second after
            // Disable.
            while (_enabled)
            {
                TemperatureLoggingData temperatureLogData = new TemperatureLoggingData();
                temperatureLogData.Device = TCDeviceID;
                // Sleeping before the sample makes the first event arrive one second after Enable.
                Thread.Sleep(1000);
                temperatureLogData.TemperatureL0 = _currentTemp;
                temperatureLogData.TemperatureL1 = _currentTemp;
                temperatureLogData.TemperatureL2 = _currentTemp;
                temperatureLogData.TemperatureR0 = _currentTemp;
                temperatureLogData.TemperatureR1 = _currentTemp;
                temperatureLogData.TemperatureR2 = _currentTemp;

                counterMinute++;
                // Every 60th sample adds a minute and resets the per-second counter. That sample
                // reports DutyCounter 0, and the next reports 1.
                if (counterMinute >= 60)
                {
                    _dutyMinutes++;
                    _dutyCtr = 0;
                    counterMinute = 0;
                }

                temperatureLogData.DutyMinutes = _dutyMinutes;
                temperatureLogData.DutyCounter = _dutyCtr;
                TemperatureLogUpdate?.Invoke(this, temperatureLogData);
                _dutyCtr++;
            }

            // Cleared only here, which allows a later Enable to start a new loop.
            lock (_temperatureLock)
            {
                _temperatureLogRunning = _enabled;
                if (_temperatureLogRunning)
                {
                    Task.Run(new Action(() => UpdateTemperatureLog()));
                }
            }
        }
    }
}
