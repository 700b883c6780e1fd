/*
 * Groups FlashTwoStateActuator instances by ArmAxes into one arm device and leaves the actual
 * activate and deactivate moves to subclasses. Initialize subscribes to each actuator's events and
 * then initializes it. Shutdown shuts each actuator down and then unsubscribes. Motor errors
 * raised by actuators are stored per axis under a lock. The next Wait that covers that axis throws
 * them as an ArmException, and ClearFaults discards them. State-change and toggle requests from
 * any actuator are re-raised on the arm's own events. TwoStateActuators must be filled before
 * Initialize, because only the entries present at that point get subscribed.
 */
using System.Diagnostics;
using Flash.Driver.TwoStateActuator;
using Flash.Driver.TwoStateArm;
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver;
using Talbetra.Flash.Driver.Arm;
using Talbetra.Flash.Driver.Diagnostics;
using Talbetra.Flash.Driver.Motor;
using Talbetra.Flash.Driver.TwoStateArm;
using Talbetra.Flash.Driver.Utility;

namespace Flash.Driver.TwoStateArm;

public abstract class TwoStateArmBase : IDevice
{
    private readonly object _syncRoot = new();
    protected readonly ICSWLogger _logger;
    /// <summary>
    /// Holds the latest unreported error for each axis, so a second error on the same axis
    /// overwrites the first. It is written from actuator event callbacks and read in Wait, so every
    /// access takes _syncRoot.
    /// </summary>
    private readonly IDictionary<ArmAxes, MotorErrorCode> _motorErrorReceived;

    /// <summary>
    /// An error handler along with the associated axis.
    /// We store it so that we can unsubscribe it from the events.
    /// </summary>
    private readonly IDictionary<ArmAxes, OneValueHandler<MotorErrorCode>> _errorHandler;


    protected TwoStateArmBase(TwoStateArmSetting setting, ICSWLogger logger)
    {
        Setting = setting;
        _logger = logger;
        TwoStateActuators = new Dictionary<ArmAxes, FlashTwoStateActuator>();
        _errorHandler = new Dictionary<ArmAxes, OneValueHandler<MotorErrorCode>>();
        _motorErrorReceived = new Dictionary<ArmAxes, MotorErrorCode>();
    }

    public IDictionary<ArmAxes, FlashTwoStateActuator> TwoStateActuators { get; }
    protected TwoStateArmSetting Setting { get; }
    public string Name => Setting.Name;

    /// <summary>
    /// Returns true for an empty actuator dictionary.
    /// </summary>
    public virtual bool IsHomed()
    {
        foreach (var (_, value) in TwoStateActuators)
            if (!value.IsHomed())
                return false;

        return true;
    }

    public override string ToString()
    {
        return Name ?? "";
    }

    public virtual bool Wait(int timeout, params ArmAxes[] armAxes)
    {
        _logger.LogInfo($"{ToString()}, Wait commanded for motor axis {string.Join(",", armAxes)}, timeout: {timeout} ms");

        var timer = Stopwatch.StartNew();

        // Axes are waited on in the given order and share one time budget. For example, with a
        // 5000 ms timeout and a first axis that takes 3200 ms, the second axis gets only about
        // 1800 ms.
        foreach (var axis in armAxes)
        {
            var actuator = TwoStateActuators[axis];

            if (timer.ElapsedMilliseconds > timeout)
                return false;
            var timeoutForMotor = timeout - timer.ElapsedMilliseconds;
            // The remaining time is a long and is narrowed to int for the actuator call.
            var waitResult = actuator.Wait((int)timeoutForMotor);

            // The error check runs even when the wait succeeded or timed out, so a recorded error
            // wins over a false result. Removing the error means it is thrown only once.
            lock (_syncRoot)
            {
                if (_motorErrorReceived.ContainsKey(axis))
                {
                    var errorCode = _motorErrorReceived[axis];
                    _motorErrorReceived.Remove(axis);
                    throw new ArmException(ToString(), axis, errorCode,
                        "An error has occurred while waiting for the motor to complete a movement");
                }
            }

            if (!waitResult)
                return false;
        }

        return true;
    }

    public virtual void WaitAll()
    {
        // MoveTimeout is scaled by 1000 into milliseconds. Settings of 5 and 8 give 8000 ms shared
        // across all axes. LINQ Max throws InvalidOperationException when there are no actuators.
        var maxTimeOut = TwoStateActuators.Values.Max(m => m.MoveTimeout);
        maxTimeOut *= 1000;

        var result = WaitAll(maxTimeOut);
        if (!result)
            throw new TimeoutException(
                $"{ToString()} timed out after {maxTimeOut} ms while waiting for all motor axis to stop.");
    }

    public virtual bool WaitAll(int timeout)
    {
        _logger.LogInfo($"{ToString()}, Wait commanded for all motor axis, timeout: {timeout}");
        return Wait(timeout, TwoStateActuators.Keys.ToArray());
    }


    public void Initialize()
    {
        foreach (var tsActuator in TwoStateActuators)
        {
            ArmAxes axis = tsActuator.Key;
            // Create error handler once
            if (!_errorHandler.ContainsKey(axis))
            {
                // One handler is kept per axis so that Shutdown can unsubscribe the very same
                // delegate. A later Initialize reuses the stored one.
                _errorHandler[axis] = (errCode) => HandleMotorError(errCode, axis);
            }
            tsActuator.Value.ToggleStateRequested += TwoStateActuatorToggleStateRequested;
            tsActuator.Value.ChangeStateRequested += TwoStateActuatorChangeStateRequested;
            tsActuator.Value.MotorErrorOccurred += _errorHandler[axis];
            tsActuator.Value.Initialize();
        }
    }

    public void Shutdown()
    {
        foreach (var (key, val) in TwoStateActuators)
        {
            // The actuator is shut down before its handlers are removed, so errors raised during
            // shutdown are still recorded.
            val.Shutdown();
            if (_errorHandler.ContainsKey(key))
                val.MotorErrorOccurred -= _errorHandler[key];
            val.ToggleStateRequested -= TwoStateActuatorToggleStateRequested;
            val.ChangeStateRequested -= TwoStateActuatorChangeStateRequested;
        }
    }

    /// <summary>
    /// Clears the faults in the stack.
    /// </summary>
    public void ClearFaults()
    {
        // Clearing under the lock keeps a concurrent HandleMotorError from being lost or mixed
        // into the cleared state.
        lock (_syncRoot)
        {
            _motorErrorReceived.Clear();

            foreach (var (_, motor) in TwoStateActuators)
                motor.BaseActuator.ClearFaults();
        }
    }

    public ArmAxes GetAxisByMotorName(string motorName)
    {
        // Returns the first axis whose actuator Name matches, compared with ordinal equality.
        foreach (var (key, value) in TwoStateActuators)
        {
            if (value.Name == motorName)
                return key;
        }

        throw new TalbetraException($"motor {motorName} not found, please check the config & sequences");
    }

    public ArmDiagnosticInfo GetDiagnosticInfo()
    {
        var motorDiagnosticInfos = TwoStateActuators.Values.Select(motor => motor.GetDiagnosticInfo()).ToList();

        return new ArmDiagnosticInfo
        {
            Identifier = Name,
            MotorDiagnostics = motorDiagnosticInfos
        };
    }

    public void Home(ArmAxes axis, bool wait)
    {
        // When wait is true, Wait(axis) uses that axis's own MoveTimeout and throws
        // TimeoutException if it expires.
        TwoStateActuators[axis].Home();

        if (wait)
            Wait(axis);
    }

    public void Home()
    {
        // Homes the axes one at a time and waits for each to finish before starting the next.
        foreach (var (axis, _) in TwoStateActuators)
            Home(axis, true);
    }

    public void Wait(ArmAxes axis)
    {
        // The axis's MoveTimeout is multiplied by 1000 to give a millisecond timeout.
        var timeout = TwoStateActuators[axis].MoveTimeout * 1000;
        var result = Wait(timeout, axis);
        if (!result)
            throw new TimeoutException(
                $"{ToString()} timed out after {timeout} ms while waiting for motor axis {axis} to stop.");
    }

    private void HandleMotorError(MotorErrorCode errCode, ArmAxes axis)
    {
        // Runs on the actuator's event callback; Wait picks up the stored error afterwards.
        lock (_syncRoot)
        {
            _motorErrorReceived[axis] = errCode;
        }
    }

    #region State

    public event OneValueHandler<bool> ChangeStateRequested;

    public event VoidEventHandler ToggleStateRequested;

    private void TwoStateActuatorChangeStateRequested(bool value)
    {
        ChangeStateRequested?.Invoke(value);
    }

    private void TwoStateActuatorToggleStateRequested(object sender)
    {
        ToggleStateRequested?.Invoke(sender);
    }

    #region Methods

    public abstract void Activate();

    public abstract void Activate(double velocity, double acceleration);

    public abstract void Activate(double activatedPosition);

    public abstract void Deactivate();

    public abstract void Deactivate(double velocity, double acceleration);

    public abstract bool IsActivatedFlag();

    public abstract bool IsFullyActivated();

    public abstract bool IsFullyDeactivated();

    public abstract bool IsMoving();

    #endregion

    #endregion
}
