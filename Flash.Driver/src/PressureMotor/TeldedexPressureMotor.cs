/*
 * Adapts a TeldedexMotor to the IPressureMotor interface. Motion, homing, status and diagnostic
 * calls pass straight to the wrapped motor. The motor's events are re-raised as this object's own
 * events through handlers hooked up in the constructor. Force moves are the only place that adds
 * data: the force control parameters come from the pressure section of the setting rather than
 * from the caller.
 */
using System;
using Flash.Driver.Motor;
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver.Diagnostics;
using Talbetra.Flash.Driver.Motor;
using Talbetra.Flash.Driver.PressureMotor;

namespace Flash.Driver.PressureMotor;

public class TeldedexPressureMotor : IPressureMotor
{
    private readonly ICSWLogger _logger;
    private readonly PressureMotorSetting _setting;
    private readonly TeldedexMotor _motor;

    public TeldedexPressureMotor(PressureMotorSetting setting, TeldedexMotor motor, ICSWLogger logger)
    {
        _setting = setting;
        _motor = motor;
        _logger = logger;
        // These handlers are attached for the life of this adapter and nothing in the class
        // detaches them, so the motor keeps a reference to the adapter.
        _motor.MotionStarted += OnMotorMotionStarted;
        _motor.MotionStopped += OnMotorMotionStopped;
        _motor.HomeStarted += OnMotorHomeStarted;
        _motor.HomeDone += OnMotorHomeDone;
        _motor.MotorStarted += OnMotorStarted;
        _motor.MotorErrorOccurred += OnMotorErrorOccurred;
    }

    public event MotionEventHandler HomeDone;
    public event MotionEventHandler HomeStarted;
    public event MotionEventHandler MotionStarted;
    public event MotionEventHandler MotionStopped;
    public event Talbetra.Flash.Driver.Utility.OneValueHandler<MotorErrorCode> MotorErrorOccurred;
    public event Talbetra.Flash.Driver.Utility.VoidEventHandler MotorStarted;

    public bool Homed => _motor.Homed;
    public double Position => _motor.Position;
    public IMotor Motor => _motor;
    public int ID => _motor.ID;

    /// <summary>
    /// These properties read the setting on every access, so MoveForce passes whatever values the
    /// setting holds at call time, not values captured at construction.
    /// </summary>
    private byte Hysteresis => _setting.PressSetting.Hysteresis;
    private byte Iteration => _setting.PressSetting.IterationToError;
    private byte[] AdcValues => _setting.PressSetting.AdcValues;
    private float ApproachVelocity => _setting.PressSetting.ApproachVelocitySteps;
    private float ControlAcceleration => _setting.PressSetting.AccelerationSteps;
    private float ControlStepWidth => _setting.PressSetting.StepWidth;
    private float ControlVelocity => _setting.PressSetting.VelocitySteps;
    private float ForceAdjustment => _setting.PressSetting.ForceAdjustment;

    public override string ToString()
    {
        // Falls back to the default type name when the setting has no name.
        return _setting.Name ?? base.ToString();
    }

    public void ClearFaults()
    {
        _motor.ClearFaults();
    }

    public DiagnosticInfo GetDiagnosticInfo()
    {
        return _motor.GetDiagnosticInfo();
    }

    public int GetHardwareVersion()
    {
        return _motor.GetHardwareVersion();
    }

    public string GetSerialNumber()
    {
        return _motor.GetSerialNumber();
    }

    public Version GetVersion()
    {
        return _motor.GetVersion();
    }

    public void Home()
    {
        _motor.Home();
    }

    public void Initialize()
    {
        _motor.Initialize();
    }

    public bool IsMoving()
    {
        return _motor.IsMoving();
    }

    public void MoveAbsolute(double position, double velocity, double acceleration, bool wait)
    {
        _motor.MoveAbsolute(position, velocity, acceleration, wait);
    }

    /// <summary>
    /// Only the target force and the wait flag come from the caller. Approach and control velocity,
    /// acceleration, step width, hysteresis, iteration count, force adjustment and ADC values come
    /// from the setting and are passed to the motor's force routine in that order.
    /// </summary>
    public void MoveForce(int forceInNewton, bool wait)
    {
        _motor.MoveForce(
            forceInNewton,
            ApproachVelocity,
            ControlVelocity,
            ControlAcceleration,
            ControlStepWidth,
            Hysteresis,
            Iteration,
            ForceAdjustment,
            AdcValues,
            wait);
    }

    public void MoveUnconditional(double distance, double velocity, double acceleration, bool wait)
    {
        _motor.MoveUnconditional(distance, velocity, acceleration, wait);
    }

    public void Restart()
    {
        _motor.Restart();
    }

    public void Shutdown()
    {
        _motor.Shutdown();
    }

    public void Stop()
    {
        _motor.Stop();
    }

    public bool Wait(int timeout)
    {
        return _motor.Wait(timeout);
    }

    /// <summary>
    /// Each relay uses a null-conditional invoke, so a motor event that has no subscriber on this
    /// adapter is dropped without error.
    /// </summary>
    private void OnMotorErrorOccurred(MotorErrorCode value)
    {
        MotorErrorOccurred?.Invoke(value);
    }

    private void OnMotorHomeDone()
    {
        HomeDone?.Invoke();
    }

    private void OnMotorHomeStarted()
    {
        HomeStarted?.Invoke();
    }

    private void OnMotorMotionStarted()
    {
        MotionStarted?.Invoke();
    }

    private void OnMotorMotionStopped()
    {
        MotionStopped?.Invoke();
    }

    /// <summary>
    /// The sender given by the motor is forwarded as is and is not replaced with this adapter.
    /// </summary>
    private void OnMotorStarted(object sender)
    {
        MotorStarted?.Invoke(sender);
    }
}
