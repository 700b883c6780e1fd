using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver.Diagnostics;
using Talbetra.Flash.Driver.Motor;
using Talbetra.Flash.Driver.Utility;

namespace Talbetra.Flash.Driver.Arm;

/// <summary>
/// An arm of <see cref="FlashMotor"/>s, one per axis. Motor errors reported while an axis moves are kept and
/// thrown as <see cref="ArmException"/> by the next wait on that axis.
/// </summary>
public abstract class ArmBase : IDevice
{
    private readonly object _syncRoot = new();
    private readonly IDictionary<ArmAxes, MotorErrorCode> _motorErrorReceived = new Dictionary<ArmAxes, MotorErrorCode>();
    private readonly IDictionary<ArmAxes, OneValueHandler<MotorErrorCode>> _errorHandler = new Dictionary<ArmAxes, OneValueHandler<MotorErrorCode>>();
    protected readonly ICSWLogger _logger;

    protected ArmBase(ArmSetting setting, ICSWLogger logger)
    {
        Setting = setting;
        _logger = logger;
        Motors = new Dictionary<ArmAxes, FlashMotor>();
    }

    public event VoidHandler MoveStarted;

    public event VoidHandler MoveStopped;

    public IDictionary<ArmAxes, FlashMotor> Motors { get; }

    public string Name => Setting.Name;

    protected ArmSetting Setting { get; }

    public override string ToString()
    {
        return Name ?? "";
    }

    public virtual void Initialize()
    {
        foreach (var (axis, motor) in Motors)
        {
            if (!_errorHandler.ContainsKey(axis))
            {
                _errorHandler[axis] = errCode => HandleMotorError(errCode, axis);
                motor.MotorErrorOccurred += _errorHandler[axis];
            }

            motor.Initialize();
        }
    }

    public virtual void Shutdown()
    {
        foreach (var (axis, motor) in Motors)
        {
            motor.Shutdown();
            if (_errorHandler.Remove(axis, out var handler))
                motor.MotorErrorOccurred -= handler;
        }
    }

    public void ClearFaults()
    {
        lock (_syncRoot)
        {
            _motorErrorReceived.Clear();

            foreach (var motor in Motors.Values)
                motor.ClearFaults();
        }
    }

    public ArmDiagnosticInfo GetDiagnosticInfo()
    {
        return new ArmDiagnosticInfo
        {
            Identifier = Name,
            MotorDiagnostics = Motors.Values.Select(motor => motor.GetDiagnosticInfo()).ToList()
        };
    }

    public ArmAxes GetAxisByMotorName(string motorName)
    {
        foreach (var (axis, motor) in Motors)
        {
            if (motor.Name == motorName)
                return axis;
        }

        throw new TalbetraException($"motor {motorName} not found, please check the config & sequences");
    }

    public void Home(ArmAxes axis, bool wait)
    {
        ForgetMotorError(axis);
        Motors[axis].Home();

        if (wait)
            Wait(axis);
    }

    public virtual void Home()
    {
        foreach (var axis in Motors.Keys.ToList())
            Home(axis, true);
    }

    public void MoveAbsolute(ArmAxes axis, double position, double velocity = double.NaN, double acceleration = double.NaN, bool wait = false)
    {
        ForgetMotorError(axis);
        Motors[axis].MoveAbsolute(position, velocity, acceleration, false);

        if (wait)
            Wait(axis);
    }

    public void Stop(ArmAxes axis)
    {
        Motors[axis].StopMotor();
    }

    public void StopMove(params ArmAxes[] axes)
    {
        foreach (var axis in axes)
            Motors[axis].StopMotor();
    }

    public void Wait(ArmAxes axis)
    {
        Wait(new[] { axis });
    }

    /// <summary>
    /// Waits for each axis within its move timeout (seconds); throws <see cref="TimeoutException"/> otherwise.
    /// </summary>
    public void Wait(params ArmAxes[] axes)
    {
        foreach (var axis in axes)
        {
            var timeout = Motors[axis].MoveTimeout * 1000;
            if (!Wait(timeout, axis))
                throw new TimeoutException($"{ToString()} timed out after {timeout} ms while waiting for motor axis {axis} to stop.");
        }
    }

    public virtual bool Wait(int timeout, params ArmAxes[] armAxes)
    {
        _logger.LogInfo($"{ToString()}, Wait commanded for motor axis {string.Join(",", armAxes)}, timeout: {timeout} ms");

        var timer = Stopwatch.StartNew();

        foreach (var axis in armAxes)
        {
            if (timer.ElapsedMilliseconds > timeout)
                return false;

            var waitResult = Motors[axis].Wait((int)(timeout - timer.ElapsedMilliseconds));

            lock (_syncRoot)
            {
                if (_motorErrorReceived.Remove(axis, out var errorCode))
                {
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
        var maxTimeOut = Motors.Values.Max(m => m.MoveTimeout) * 1000;

        if (!WaitAll(maxTimeOut))
            throw new TimeoutException($"{ToString()} timed out after {maxTimeOut} ms while waiting for all motor axis to stop.");
    }

    public virtual bool WaitAll(int timeout)
    {
        return Wait(timeout, Motors.Keys.ToArray());
    }

    protected void InvokeMoveStarted()
    {
        MoveStarted?.Invoke();
    }

    protected void InvokeMoveStopped()
    {
        MoveStopped?.Invoke();
    }

    private void ForgetMotorError(ArmAxes axis)
    {
        lock (_syncRoot)
        {
            _motorErrorReceived.Remove(axis);
        }
    }

    private void HandleMotorError(MotorErrorCode errCode, ArmAxes axis)
    {
        lock (_syncRoot)
        {
            _motorErrorReceived[axis] = errCode;
        }
    }
}
