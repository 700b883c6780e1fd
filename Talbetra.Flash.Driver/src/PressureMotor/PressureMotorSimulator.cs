/*
 * Presents a MotorSimulator as an IPressureMotor, so a pressure motor can run without hardware.
 * Most commands, status queries and version reads pass straight to the wrapped simulator. Its six
 * events are re-raised from this object through private handlers subscribed in the constructor.
 * The PressureMotorSetting supplies the display name, the diagnostic identifier, and the velocity
 * and acceleration used for force moves.
 */
using Flash.Common.Configuration.Device;
using Talbetra.Flash.Driver.Diagnostics;
using Talbetra.Flash.Driver.Motor;
using Talbetra.Flash.Driver.Motor.Simulation;
using Talbetra.Flash.Driver.Utility;

namespace Talbetra.Flash.Driver.PressureMotor
{
    public class PressureMotorSimulator : IPressureMotor
    {
        private readonly MotorSimulator _motor;
        private readonly PressureMotorSetting _setting;

        public event MotionEventHandler? HomeDone;
        public event MotionEventHandler? HomeStarted;
        public event MotionEventHandler? MotionStarted;
        public event MotionEventHandler? MotionStopped;
        public event OneValueHandler<MotorErrorCode>? MotorErrorOccurred;
        public event VoidEventHandler? MotorStarted;

        public PressureMotorSimulator(
            PressureMotorSetting setting,
            MotorSimulator motor
        )
        {
            _setting = setting;
            _motor = motor;
            // Each handler below re-raises one simulator event; without these subscriptions,
            // listeners on this wrapper would never hear from the simulator.
            _motor.MotionStarted += OnMotorMotionStarted;
            _motor.MotionStopped += OnMotorMotionStopped;
            _motor.HomeStarted += OnMotorHomeStarted;
            _motor.HomeDone += OnMotorHomeDone;
            _motor.MotorStarted += OnMotorStarted;
            _motor.MotorErrorOccurred += OnMotorErrorOccurred;
        }

        public bool Homed => _motor.Homed;
        public double Position => _motor.Position;
        public IMotor Motor => _motor;
        public int ID => _motor.ID;

        /// <summary>
        /// Read from the setting on every access, so changes made to the shared PressSetting object
        /// after construction take effect at the next force move.
        /// </summary>
        private float ControlAcceleration => _setting.PressSetting.AccelerationSteps;
        private float ControlVelocity => _setting.PressSetting.VelocitySteps;

        public override string ToString()
        {
            // Falls back to the default object text, the type name, when the setting has no Name.
            return _setting.Name ?? base.ToString();
        }

        public void ClearFaults()
        {
            _motor.ClearFaults();
        }

        public DiagnosticInfo GetDiagnosticInfo()
        {
            // Built from fixed values rather than queried from the simulator; only Identifier
            // varies, and it comes from the setting's Name.
            return new MotorDiagnosticInfo
            {
                Identifier = _setting.Name,
                BoardTemperatureInfo = "Normal (30°C)",
                EncoderPositionAfterHome = 0,
                ExternalPowerInfo = "NOT SET",
                HomeFlagPosition = 0,
                HomePosition = 0,
                HomeStatus = "NOT SET",
                PositionAfterHome = 0
            };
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

        public void MoveAbsolute(
            double position,
            double velocity,
            double acceleration,
            bool wait
        )
        {
            _motor.MoveAbsolute(position, velocity, acceleration, wait);
        }

        public void MoveForce(int forceInNewton, bool wait)
        {
            // Unlike the other moves, the caller gives only the force and the wait flag; velocity
            // and acceleration come from PressSetting's VelocitySteps and AccelerationSteps.
            _motor.MoveForce(forceInNewton, ControlVelocity, ControlAcceleration, wait);
        }

        public void MoveUnconditional(
            double distance,
            double velocity,
            double acceleration,
            bool wait
        )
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

        private void OnMotorErrorOccurred(MotorErrorCode value)
        {
            // The null-conditional call makes an event with no subscribers a no-op rather than a
            // NullReferenceException.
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

        private void OnMotorStarted(object sender)
        {
            // The simulator's sender is passed on unchanged, so listeners receive the
            // MotorSimulator, not this wrapper.
            MotorStarted?.Invoke(sender);
        }
    }
}
