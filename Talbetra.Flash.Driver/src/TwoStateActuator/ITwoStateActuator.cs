using Talbetra.Flash.Driver.Diagnostics;
using Talbetra.Flash.Driver.Motor;
using Talbetra.Flash.Driver.Utility;

namespace Talbetra.Flash.Driver.TwoStateActuator;

/// <summary>
/// An actuator with two states (drawer, gripper, roller) driven by a motor.
/// </summary>
public interface ITwoStateActuator<T> : IDevice, IBasicDevice
{
    event MotionEventHandler MotionStarted;

    event MotionEventHandler MotionStopped;

    event OneValueEventHandler<T> ChangeStateRequested;

    event OneValueHandler<MotorErrorCode> MotorErrorOccurred;

    event VoidEventHandler MotorStarted;

    event VoidEventHandler ToggleStateRequested;

    bool IsFullyActivated { get; }

    bool IsFullyDeactivated { get; }

    bool IsHomed { get; }

    bool IsMoving { get; }

    int ID { get; }

    void ClearFaults();

    DiagnosticInfo GetDiagnosticInfo();

    void Home();

    void MoveAbsolute(double position, double velocity, double acceleration, bool wait);

    void MoveToLimitSwitch(bool direction, double velocity, double acceleration, bool wait);

    void Restart();

    void SetValue(T activate);

    void SetValue(T activate, double activatedPosition);

    void SetValue(T activate, double velocity, double acceleration);

    void Stop();

    void Wait();

    bool Wait(int timeout);
}
