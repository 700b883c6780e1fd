using System.Collections.Generic;
using Talbetra.Flash.Driver.Diagnostics;
using Talbetra.Flash.Driver.Utility;

namespace Talbetra.Flash.Driver.Motor;

/// <summary>
/// A motor driver in native units (steps): the Teldedex firmware motor or its simulator.
/// </summary>
public interface IMotor : IDevice, IBasicDevice, IReconfigurableDevice<MotorSetting>
{
    event MotionEventHandler HomeDone;

    event MotionEventHandler HomeStarted;

    event MotionEventHandler MotionStarted;

    event MotionEventHandler MotionStopped;

    event OneValueHandler<MotorErrorCode> MotorErrorOccurred;

    event PositionChangedEventHandler PositionChanged;

    event VoidEventHandler MotorStarted;

    int ID { get; }

    bool Homed { get; }

    double Position { get; }

    double MinTravel { get; }

    double MaxTravel { get; }

    void Restart();

    void ClearFaults();

    DiagnosticInfo GetDiagnosticInfo();

    void Home();

    void Stop();

    bool Wait(int timeout);

    bool IsMoving();

    bool IsFaulted();

    bool IsSafeToHome();

    void MoveAbsolute(double position, double velocity, double acceleration, bool wait);

    void MoveAbsolute(IEnumerable<MotorTarget> targets, bool wait);

    void MoveRelative(double distance, double velocity, double acceleration, bool wait);

    void MoveRotational(double position, double velocity, double acceleration, bool wait);

    void MoveUnconditional(double distance, double velocity, double acceleration, bool wait);

    void MoveToLimitSwitch(bool direction, double velocity, double acceleration, bool wait);
}
