using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver.Diagnostics;
using Talbetra.Flash.Driver.Motor.Simulation.MotionProfile;
using Talbetra.Flash.Driver.Utility;

namespace Talbetra.Flash.Driver.Motor.Simulation;

/// <summary>
/// Simulated stepper motor in native units (steps) on a <see cref="MotorMotionSimulator"/>. Moves take the time
/// the motion profile gives, divided by <see cref="MotorSimulationSetting.TimeModifier"/>. Targets outside the
/// firmware travel limits (plus <see cref="MotorSimulationSetting.LimitTolerance"/>) are refused like the firmware does.
/// </summary>
public class MotorSimulator : IMotor, ISimulatedDevice
{
    private readonly ICSWLogger _logger;
    private readonly object _sync = new();
    private readonly ManualResetEvent _sequenceDone = new(true);
    private MotorSetting _setting;
    private MotorMotionSimulator _motion;
    private bool _homing;
    private bool _initialized;
    private MotorErrorCode _lastError;

    public MotorSimulator(MotorSetting setting, ICSWLogger logger)
    {
        _logger = logger;
        Configure(setting);
    }

    public event MotionEventHandler HomeDone;

    public event MotionEventHandler HomeStarted;

    public event MotionEventHandler MotionStarted;

    public event MotionEventHandler MotionStopped;

    public event OneValueHandler<MotorErrorCode> MotorErrorOccurred;

    public event PositionChangedEventHandler PositionChanged;

    public event VoidEventHandler MotorStarted;

    public bool IsSimulatedDevice => true;

    public int ID => Simulation.FwId;

    public bool Homed { get; private set; }

    public double Position => _motion.Position;

    public double MinTravel => _setting.Firmware.LowerLimitStep;

    public double MaxTravel => _setting.Firmware.UpperLimitStep;

    private MotorSimulationSetting Simulation => _setting.Simulation
        ?? throw new TalbetraException($"[{_setting.Name}] a simulated motor needs a Simulation setting");

    private double UnitPerStep => _setting.PositionMapper.UnitPerStep;

    public override string ToString()
    {
        return _setting.Name ?? base.ToString();
    }

    public void Initialize()
    {
        _logger.LogDebug($"{this}, Initialize");
        _motion.ClearFaults();
        _lastError = MotorErrorCode.None;
        _initialized = true;
    }

    public void Shutdown()
    {
        _logger.LogDebug($"{this}, Shutdown");
        _motion.Abort();
        _initialized = false;
    }

    /// <summary>
    /// Like a power cycle of the firmware node: the motor has to be homed again.
    /// </summary>
    public void Restart()
    {
        _motion.Abort();
        Homed = false;
        RaiseError(MotorErrorCode.NotHomed);
        MotorStarted?.Invoke(this);
    }

    public void ClearFaults()
    {
        _motion.ClearFaults();
        _lastError = MotorErrorCode.None;
    }

    public DiagnosticInfo GetDiagnosticInfo()
    {
        return new MotorDiagnosticInfo
        {
            Identifier = _setting.Name,
            BoardTemperatureInfo = "Normal (30°C)",
            ExternalPowerInfo = _setting.EnableExternalPower ? "ON" : "NOT SET",
            HomeStatus = Homed ? "OK" : "NOT SET",
            MotorStatus = IsMoving() ? "MOVING" : "IDLE",
            MotorError = _lastError.ToString(),
            PositionAfterHome = 0,
            EncoderPositionAfterHome = double.NaN
        };
    }

    public int GetHardwareVersion() => -99;

    public string GetSerialNumber() => $"SIM-{ID:D2}";

    public Version GetVersion() => new(0, 0, 0, 0);

    public MotorSetting GetSetting() => _setting.DeepCopy();

    /// <summary>
    /// Takes the new limits, movement and mapping; the simulated position stays.
    /// </summary>
    public void Reconfigure(MotorSetting setting)
    {
        _setting = setting;
    }

    /// <summary>
    /// Moves to the home position (step 0) with the homing velocity and acceleration of the setting.
    /// </summary>
    public void Home()
    {
        EnsureInitialized();
        _logger.LogDebug($"{this}, Home");
        Homed = false;
        _homing = true;
        HomeStarted?.Invoke();
        StartMove(0, _setting.Movement.HomeVelocity / UnitPerStep, _setting.Movement.HomeAcceleration / UnitPerStep, false);
    }

    public void Stop()
    {
        _motion.Stop(Math.Abs(_setting.Movement.MaxAcceleration / UnitPerStep));
    }

    public bool Wait(int timeout)
    {
        var stopwatch = System.Diagnostics.Stopwatch.StartNew();
        if (!_sequenceDone.WaitOne(timeout))
            return false;

        var remaining = timeout < 0 ? Timeout.Infinite : (int)Math.Max(0, timeout - stopwatch.ElapsedMilliseconds);
        return _motion.Wait(remaining);
    }

    public void Wait()
    {
        Wait(Timeout.Infinite);
    }

    public bool IsMoving() => _motion.IsMoving || !_sequenceDone.WaitOne(0);

    public bool IsFaulted() => _motion.IsFaulted || (_lastError != MotorErrorCode.None && _lastError != MotorErrorCode.NotHomed);

    public bool IsSafeToHome() => true;

    public void MoveAbsolute(double position, double velocity, double acceleration, bool wait)
    {
        CheckTarget(position);
        StartMove(position, velocity, acceleration, wait);
    }

    /// <summary>
    /// Moves with the default velocity and acceleration of the setting.
    /// </summary>
    public void MoveAbsolute(double position, bool wait)
    {
        MoveAbsolute(position, double.NaN, double.NaN, wait);
    }

    /// <summary>
    /// Moves through the targets one after the other; with <paramref name="wait"/> false in the background.
    /// </summary>
    public void MoveAbsolute(IEnumerable<MotorTarget> targets, bool wait)
    {
        var wayPoints = targets.ToList();
        foreach (var target in wayPoints)
            CheckTarget(target.Position);

        _sequenceDone.Reset();
        var sequence = Task.Run(() =>
        {
            try
            {
                foreach (var target in wayPoints)
                    StartMove(target.Position, target.Velocity, target.Acceleration, true);
            }
            finally
            {
                _sequenceDone.Set();
            }
        });

        if (wait)
            sequence.GetAwaiter().GetResult();
    }

    public void MoveRelative(double distance, double velocity, double acceleration, bool wait)
    {
        MoveAbsolute(Position + distance, velocity, acceleration, wait);
    }

    public void MoveRotational(double position, double velocity, double acceleration, bool wait)
    {
        StartMove(position, velocity, acceleration, wait);
    }

    public void MoveUnconditional(double distance, double velocity, double acceleration, bool wait)
    {
        StartMove(Position + distance, velocity, acceleration, wait);
    }

    public void MoveToLimitSwitch(bool direction, double velocity, double acceleration, bool wait)
    {
        StartMove(direction ? MaxTravel : MinTravel, velocity, acceleration, wait);
    }

    /// <summary>
    /// Presses towards the upper travel limit; the simulation has no force sensor, so the press ends there.
    /// </summary>
    public void MoveForce(int forceInNewton, float velocity, float acceleration, bool wait)
    {
        _logger.LogDebug($"{this}, MoveForce force={forceInNewton}N");
        StartMove(MaxTravel, velocity, acceleration, wait);
    }

    private void Configure(MotorSetting setting)
    {
        _setting = setting;
        var simulation = Simulation;
        var profile = CreateMotionProfile(simulation.MotionProfile);

        _motion = new MotorMotionSimulator(profile, simulation.UpdateInterval, Math.Max(1, simulation.TimeModifier));
        _motion.MotionStarted += OnMotionStarted;
        _motion.MotionCompleted += OnMotionCompleted;
        _motion.MotionUpdated += OnMotionUpdated;
        _motion.MotionFaulted += OnMotionFaulted;
    }

    private static IMotionProfileSimulator CreateMotionProfile(string motionProfile)
    {
        return motionProfile switch
        {
            "Trapezoid" or "Trapezoidal" => new TrapezoidMotionProfileSimulator(),
            _ => throw new TalbetraException($"Unknown simulated motion profile '{motionProfile}'")
        };
    }

    private void CheckTarget(double position)
    {
        var tolerance = Simulation.LimitTolerance;
        if (position < MinTravel - tolerance || position > MaxTravel + tolerance)
        {
            RaiseError(MotorErrorCode.TargetPositionOutOfHardwareLimit);
            throw new MotorException(ID,
                $"[{this}] target position {position} is outside the travel limits [{MinTravel}, {MaxTravel}]");
        }
    }

    private void StartMove(double position, double velocity, double acceleration, bool wait)
    {
        EnsureInitialized();
        var vel = double.IsNaN(velocity) ? _setting.Movement.Velocity / UnitPerStep : Math.Abs(velocity);
        var acc = double.IsNaN(acceleration) ? _setting.Movement.Acceleration / UnitPerStep : Math.Abs(acceleration);

        _logger.LogDebug($"{this}, move to {position} vel={vel} acc={acc} wait={wait}");
        _motion.MoveAbsolute(position, vel, acc, wait);
    }

    private void EnsureInitialized()
    {
        if (!_initialized)
        {
            RaiseError(MotorErrorCode.NotInitialized);
            throw new MotorException(ID, $"[{this}] the motor is not initialized");
        }
    }

    private void RaiseError(MotorErrorCode error)
    {
        _lastError = error;
        MotorErrorOccurred?.Invoke(error);
    }

    private void OnMotionStarted()
    {
        MotionStarted?.Invoke();
    }

    private void OnMotionUpdated(double elapsedMillis, double position, double velocity, double acceleration)
    {
        PositionChanged?.Invoke(position);
    }

    private void OnMotionCompleted(double elapsedMillis, double position, double velocity, double acceleration)
    {
        _logger.LogDebug($"{this}, motion completed at {position} after {elapsedMillis} ms simulated");
        lock (_sync)
        {
            if (_homing)
            {
                _homing = false;
                Homed = true;
                HomeDone?.Invoke();
            }
        }

        MotionStopped?.Invoke();
    }

    private void OnMotionFaulted(Exception exception)
    {
        _logger.LogError($"{this}, simulated motion faulted", exception);
        _homing = false;
        RaiseError(MotorErrorCode.General);
        MotionStopped?.Invoke();
    }
}
