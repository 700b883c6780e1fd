using System;
using System.Collections.Generic;
using System.Linq;
using Flash.Driver.Motor;
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver;
using Talbetra.Flash.Driver.Arm;
using Talbetra.Flash.Driver.Diagnostics;
using Talbetra.Flash.Driver.Motor;
using Talbetra.Flash.Driver.PressureArm;
using Talbetra.Flash.Driver.PressureMotor;
using Talbetra.Flash.Driver.Utility;

namespace Flash.Driver.PressureArm
{
    /// <summary>
    /// Provides an appropriate class for a pressure arm.
    /// Similar to ArmBase (with stage helper) this does not have any helper extension points like Initialize() so no status pattern.
    /// It is design to be controlled by sequence, which does not know about those patterns.
    /// </summary>
    public abstract class PressureArmBase : IDevice
    {
        /// <summary>
        /// Logger.
        /// </summary>
        private readonly ICSWLogger _logger;
        /// <summary>
        /// Key is arm axis, value is last received error code, or NONE.
        /// </summary>
        private readonly IDictionary<ArmAxes, MotorErrorCode> _motorErrorReceived;
        /// <summary>
        /// Key is arm axis, value is its error handler.
        /// </summary>
        private readonly IDictionary<ArmAxes, OneValueHandler<MotorErrorCode>> _errorHandler;
        /// <summary>
        /// The arm setting.
        /// </summary>
        private readonly PressureArmSetting _setting;
        /// <summary>
        /// Lock object lock each access to the class, including
        /// - call from SM
        /// - call from sequence
        /// - call from callback and event handler
        /// </summary>
        private readonly object _syncRoot = new object();
        /// <summary>
        /// Occurs when after motor error happened. For eq
        /// motor error comes after homed timeout.
        /// </summary>
        protected event OneValueHandler<MotorErrorCode> ErrorReceived;
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="setting">Object containing the <see cref="PressureArmSetting"/>.</param>
        /// <param name="logger">This class logger.</param>
        protected PressureArmBase(PressureArmSetting setting, ICSWLogger logger)
        {
            _setting = setting;
            _logger = logger;
            _errorHandler = new Dictionary<ArmAxes, OneValueHandler<MotorErrorCode>>();
            _motorErrorReceived = new Dictionary<ArmAxes, MotorErrorCode>();
            PressureMotors = new Dictionary<ArmAxes, FlashPressureMotor>();
        }

        /// <summary>
        /// Gets the name of this arm.
        /// </summary>
        public string Name => _setting.Name;

        /// <summary>
        /// The <see cref="PressureMotor">pressure motor </see> of this arm.
        /// </summary>
        public IDictionary<ArmAxes, FlashPressureMotor> PressureMotors { get; }

        /// <summary>
        /// Home pressure motor.
        /// </summary>
        /// <param name="wait">True to wait until complete.</param>
        public abstract void Home(bool wait);

        /// <summary>
        /// Move motor unconditionally.
        /// </summary>
        /// <param name="axis"></param>
        /// <param name="distance"></param>
        /// <param name="velocity"></param>
        /// <param name="acceleration"></param>
        /// <param name="wait"></param>
        public virtual void MoveUnconditionally(ArmAxes axis, double distance, double velocity,
            double acceleration,
            bool wait)
        {
            PressureMotors[axis].MoveUnconditionally(distance, velocity, acceleration, wait);
        }

        /// <summary>
        /// Check if the arm is moving.
        /// </summary>
        /// <returns>True if moving, otherwise false</returns>
        public abstract bool IsMoving();

        /// <summary>
        /// Execute a pressure instructions.
        /// </summary>
        /// <param name="forceInNewton"></param>
        public abstract void Press(int forceInNewton);

        /// <summary>
        /// Stop pressing operation
        /// </summary>
        public abstract void StopPress();

        /// <summary>
        /// Wait until the movement is complete.
        /// </summary>
        /// <param name="timeout">Timeout value, in milliseconds.</param>
        /// <returns>True if move complete</returns>
        public abstract bool Wait(int timeout);

        public override string ToString() => Name ?? "";

        /// <summary>
        /// Initialize this device.
        /// </summary>
        public void Initialize()
        {
            foreach (var kvp in PressureMotors)
            {
                var axis = kvp.Key;
                if (!_errorHandler.ContainsKey(axis))
                {
                    _errorHandler[axis] = (errCode) => HandleMotorError(errCode, axis);
                }

                kvp.Value.MotorErrorOccurred += _errorHandler[axis];
                kvp.Value.Initialize();
            }
        }

        /// <summary>
        /// Shutdown this device.
        /// </summary>
        public void Shutdown()
        {
            foreach (var kvp in PressureMotors)
            {
                kvp.Value.Shutdown();

                // No need to handle best cases, as calling -= would have no effect if subscriber does not exist.
                if (_errorHandler.ContainsKey(kvp.Key))
                {
                    kvp.Value.MotorErrorOccurred -= _errorHandler[kvp.Key];
                }
            }
        }

        /// <summary>
        /// Clear arm state. This is used by error recovery process.
        /// </summary>
        public void ClearFaults()
        {
            lock (_syncRoot)
            {
                _motorErrorReceived.Clear();
                foreach (var axis in PressureMotors)
                {
                    axis.Value.BasePressureMotor.ClearFaults();
                }
            }
        }

        /// <summary>
        /// Gets arm axis given a motor name.
        /// </summary>
        /// <param name="motorName">The name of the arm motor.</param>
        /// <returns>The <see cref="ArmAxes"/> corresponding to the motor.</returns>
        public ArmAxes GetAxisByMotorName(string motorName)
        {
            foreach (var kvp in PressureMotors)
            {
                if (kvp.Value.Name != motorName) continue;
                return kvp.Key;
            }

            throw new TalbetraException(
                $"motor {motorName} not found, please check the config & sequences");
        }

        /// <summary>
        /// Gets the diagnostic information.
        /// </summary>
        /// <returns>The arm's <see cref="ArmDiagnosticInfo"/></returns>
        public ArmDiagnosticInfo GetDiagnosticInfo()
        {
            List<MotorDiagnosticInfo> motorDiagnostics =
                PressureMotors.Values.Select(motor => motor.GetDiagnosticInfo()).ToList();

            return new ArmDiagnosticInfo
            {
                Identifier = Name,
                MotorDiagnostics = motorDiagnostics
            };
        }

        /// <summary>
        /// Waits for a move to complete until a timeout occurs, throws if motor fault or timeout occurs.
        /// </summary>
        /// <param name="axis">The <see cref="ArmAxes">axis</see> to identify the motor to wait.</param>
        public void Wait(ArmAxes axis)
        {
            int timeout = PressureMotors[axis].MoveTimeout * 1000;
            bool done = PressureMotors[axis].Wait(timeout);

            lock (_syncRoot)
            {
                bool motorErrorReceived = _motorErrorReceived.ContainsKey(axis);
                if (motorErrorReceived)
                {
                    var motorError = _motorErrorReceived[axis];
                    _motorErrorReceived.Remove(axis);
                    throw new ArmException(ToString(), axis, motorError,
                        $"An error has occurred while waiting for the motor to complete a movement");
                }
            }

            if (!done)
            {
                throw new TimeoutException(
                    $"{ToString()} timed out after {timeout} ms while waiting for motor axis {axis} to stop.");
            }
        }

        /// <summary>
        /// Handles when a motor has an error by recording and broadcasting information as needed.
        /// </summary>
        /// <param name="errCode">Motor error code.</param>
        /// <param name="axis">The axis of the motor with the error.</param>
        private void HandleMotorError(MotorErrorCode errCode, ArmAxes axis)
        {
            lock (_syncRoot)
            {
                _motorErrorReceived[axis] = errCode;
                ErrorReceived?.Invoke(errCode);
            }
        }
    }
}
