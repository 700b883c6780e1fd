using System;
using Flash.Driver.Motor;
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver.Arm;
using Talbetra.Flash.Driver.Motor;
using Talbetra.Flash.Driver.PressureArm;
using Talbetra.Flash.Driver.Utility;

namespace Flash.Driver.PressureArm
{
    /// <summary>
    /// Specialized <see cref="PressureArmBase">pressure arm</see> with single DOF motor axis.
    /// </summary>
    public class Axis1DPressureArm : PressureArmBase, ISupportSequenceArm
    {
        /// <summary>
        /// The logger.
        /// </summary>
        private readonly ICSWLogger _logger;

        /// <summary>
        /// The axis this arm is controlled by when using <see cref="ISupportSequenceArm"/>.
        /// </summary>
        private readonly ArmAxes _axis;

        /// <summary>
        /// The motor.
        /// </summary>
        public FlashPressureMotor PressureMotor => PressureMotors[_axis];

        /// <summary>
        /// Check if the motor already be home.
        /// </summary>
        public bool IsHomed => PressureMotor.IsHomed;

        /// <summary>
        /// This event is also triggered by ErrorReceived, to allow some subclass to do
        /// thing when motor error occurred during Press only.
        /// </summary>
        public event OneValueHandler<MotorErrorCode> PressInterrupted;
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="setting"></param>
        /// <param name="logger"></param>
        /// <param name="axis"></param>
        public Axis1DPressureArm(PressureArmSetting setting, ICSWLogger logger,
            ArmAxes axis = ArmAxes.Arm1) : base(setting, logger)
        {
            _logger = logger;
            _axis = axis;
        }

        /// <summary>
        /// Home the motor, and wait until movement done.
        /// </summary>
        /// <param name="wait">should wait or not</param>
        public override void Home(bool wait)
        {
            Home(_axis, wait);
        }

        /// <summary>
        /// Check if the arm is moving.
        /// </summary>
        /// <returns>True if moving, otherwise false</returns>
        public override bool IsMoving()
        {
            return PressureMotor.IsMoving;
        }

        /// <summary>
        /// Execute a pressure instructions.
        /// </summary>
        /// <param name="forceInNewton"></param>
        public override void Press(int forceInNewton)
        {
            try
            {
                PressureMotor.MoveForce(forceInNewton, wait: false);
                Wait(_axis);
                BeginMonitorError();
            }
            catch (Exception e)
            {
                _logger.LogException(e.Message, e);
                throw;
            }
        }

        /// <summary>
        /// Stop pressing operation
        /// </summary>
        public override void StopPress()
        {
            EndMonitorError();
            PressureMotor.StopMotor();
        }

        /// <summary>
        /// Wait until the movement is complete.
        /// </summary>
        /// <param name="timeout">Timeout value, in milliseconds.</param>
        /// <returns>True if move complete</returns>
        public override bool Wait(int timeout)
        {
            return PressureMotor.Wait(timeout);
        }

        /// <summary>
        /// Home the motor.
        /// </summary>
        /// <param name="axis">Remove in the future</param>
        /// <param name="wait">True to wait until the move complete.</param>
        public void Home(ArmAxes axis, bool wait)
        {
            this.PressureMotors[axis].Home();
            if (wait) this.Wait(axis);
        }

        /// <summary>
        /// Move absolute.
        /// </summary>
        /// <param name="axis">Remove in the future</param>
        /// <param name="position">Target position</param>
        /// <param name="velocity">If value is NaN then uses default velocity</param>
        /// <param name="acceleration">If value is NaN then uses default acceleration</param>
        /// <param name="wait">True to wait until the move complete.</param>
        public void MoveAbsolute(ArmAxes axis, double position, double velocity = double.NaN,
            double acceleration = double.NaN, bool wait = true)
        {
            try
            {
                PressureMotor.MoveAbsolute(position, velocity, acceleration, false);
                if (wait) Wait(axis);
            }
            catch (Exception e)
            {
                _logger.LogException(e.Message, e);
                throw;
            }
        }

        /// <summary>
        /// Stop motion.
        /// </summary>
        /// <param name="axis">Remove in the future</param>
        public void Stop(ArmAxes axis)
        {
            this.PressureMotors[axis].StopMotor();
        }

        /// <summary>
        /// Starts monitoring motor error
        /// during a Press operation.
        /// </summary>
        private void BeginMonitorError()
        {
            ErrorReceived -= HandleErrorDuringPress;
            ErrorReceived += HandleErrorDuringPress;
        }

        /// <summary>
        /// Stops monitoring motor error
        /// during a Press operation.
        /// </summary>
        private void EndMonitorError()
        {
            ErrorReceived -= HandleErrorDuringPress;
        }

        /// <summary>
        /// Actually handles the error by only passing along the error information.
        /// </summary>
        /// <param name="error">Error to handle</param>
        private void HandleErrorDuringPress(MotorErrorCode error)
        {
            EndMonitorError();
            PressInterrupted?.Invoke(error);
        }
    }
}
