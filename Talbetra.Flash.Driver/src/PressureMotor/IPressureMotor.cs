using Talbetra.Flash.Driver.Diagnostics;
using Talbetra.Flash.Driver.Motor;
using Talbetra.Flash.Driver.Utility;

namespace Talbetra.Flash.Driver.PressureMotor;

/// <summary>
/// A motor that presses with a force (primer roller press), over an <see cref="IMotor"/>.
/// </summary>
public interface IPressureMotor : IDevice, IBasicDevice
{
    event MotionEventHandler HomeDone;

    event MotionEventHandler HomeStarted;

    event MotionEventHandler MotionStarted;

    event MotionEventHandler MotionStopped;

    event OneValueHandler<MotorErrorCode> MotorErrorOccurred;

    event VoidEventHandler MotorStarted;

    bool Homed { get; }

    double Position { get; }

    IMotor Motor { get; }

    int ID { get; }

    void ClearFaults();

    DiagnosticInfo GetDiagnosticInfo();

    void Home();

    bool IsMoving();

    void MoveAbsolute(double position, double velocity, double acceleration, bool wait);

    void MoveForce(int forceInNewton, bool wait);

    void MoveUnconditional(double distance, double velocity, double acceleration, bool wait);

    void Restart();

    void Stop();

    bool Wait(int timeout);
}
