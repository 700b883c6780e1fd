using System;
using Flash.Common.Configuration.Device;
using Flash.Driver.PressureMotor;
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver;
using Talbetra.Flash.Driver.Diagnostics;
using Talbetra.Flash.Driver.Motor;
using Talbetra.Flash.Driver.Motor.PositionMapper;
using Talbetra.Flash.Driver.PressureMotor;
using Talbetra.Flash.Driver.Utility;

namespace Flash.Driver.Motor
{
    public class FlashPressureMotor : IDevice
    {
        private readonly ICSWLogger _logger;
        private readonly IMotorUnitMapper _unitMapper;
        private readonly PressureMotorSetting _setting;
        private readonly string _logContext;

        public event OneValueHandler<MotorErrorCode> MotorErrorOccurred;
        public event VoidEventHandler MotorStarted;
        public event VoidHandler MoveStarted;
        public event VoidHandler MoveStopped;

        public FlashPressureMotor(IPressureMotor motor, PressureMotorSetting setting,
            IMotorUnitMapper mapper, ICSWLogger logger)
        {
            _logContext = $"id={motor.ID} [{motor}]";
            BasePressureMotor = motor;
            _setting = setting;
            BasePressureMotor.MotionStarted += OnMotorMotionStarted;
            BasePressureMotor.MotionStopped += OnMotorMotionStopped;
            BasePressureMotor.MotorErrorOccurred += OnMotorErrorOccurred;
            BasePressureMotor.MotorStarted += OnMotorStarted;
            _unitMapper = mapper;
            _logger = logger;
        }

        public IPressureMotor BasePressureMotor { get; }
        public MotorErrorCode LatestMotorErrorCode { get; private set; }

        /// <summary>
        /// Returns true if the motor has been homed.
        /// </summary>
        public bool IsHomed => BasePressureMotor.Homed;

        /// <summary>
        /// Returns true if the motor is currently moving.
        /// </summary>
        public bool IsMoving => BasePressureMotor.IsMoving();

        /// <summary>
        /// Gets the motor's current position in mm.
        /// </summary>
        public double Position => _unitMapper.NativeToPosition(BasePressureMotor.Position);

        /// <summary>
        /// Gets Timeout of movement.
        /// </summary>
        public int MoveTimeout => _setting.Movement.Timeout;

        /// <summary>
        /// Gets name of motor.
        /// </summary>
        public string Name => _setting.Name;

        /// <summary>
        /// Initializes the motor.
        /// </summary>
        public void Initialize()
        {
            _logger.LogDebug(_logContext + ", Start");
            BasePressureMotor.Initialize();
        }

        /// <summary>
        /// Stop this motor, then shutdown.
        /// </summary>
        public void Shutdown()
        {
            _logger.LogDebug(_logContext + ", Stop_deviceStop");
            BasePressureMotor.Stop();

            _logger.LogDebug(_logContext + ", Stop_deviceShutdown");
            BasePressureMotor.Shutdown();
        }

        /// <summary>
        /// Gets the diagnostic information from the device.
        /// </summary>
        /// <returns>A MotorDiagnosticInfo instance.</returns>
        public MotorDiagnosticInfo GetDiagnosticInfo()
        {
            return (MotorDiagnosticInfo)BasePressureMotor.GetDiagnosticInfo();
        }

        /// <summary>
        /// Gets the hardware version if supported, otherwise -1.
        /// </summary>
        /// <returns>Hardware version.</returns>
        public int GetHardwareVersion()
        {
            return BasePressureMotor.GetHardwareVersion();
        }

        public string GetSerialNumber()
        {
            return BasePressureMotor.GetSerialNumber();
        }

        /// <summary>
        /// Gets the device's identifying version information.
        /// </summary>
        /// <returns>Device version.</returns>
        public Version GetVersion()
        {
            return BasePressureMotor.GetVersion();
        }

        /// <summary>
        /// Moves the motor to its home position.
        /// </summary>
        public void Home()
        {
            _logger.LogDebug(_logContext + ", Home");
            BasePressureMotor.Home();
        }

        /// <summary>
        /// Moves the motor to an absolute position.
        /// </summary>
        /// <param name="position">Absolute target position.</param>
        /// <param name="velocity">Velocity value to move with (position units/second)</param>
        /// <param name="acceleration">Acceleration value to move with (position units/second squared)</param>
        /// <param name="wait">If true, call blocks until motor comes to a stop.</param>
        public void MoveAbsolute(double position, double velocity, double acceleration, bool wait)
        {
            _logger.LogDebug(
                $"{_logContext}, MoveAbsolute pos={position} vel={velocity} accl={acceleration} wait={wait}");
            _unitMapper.MapMoveArg(position, velocity, acceleration, out var nativeAccessDistance,
                out var nativeVelocity, out var nativeAcceleration);
            switch (BasePressureMotor)
            {
                case TeldedexPressureMotor teldedexPressureMotor:
                    teldedexPressureMotor.MoveAbsolute(nativeAccessDistance, nativeVelocity, nativeAcceleration, wait);
                    break;
                case PressureMotorSimulator pressureMotorSimulator:
                    pressureMotorSimulator.MoveAbsolute(nativeAccessDistance, nativeVelocity, nativeAcceleration, wait);
                    break;
                default:
                    throw new NotSupportedException("This type of motor doesn't support move absolute");
            }
        }

        /// <summary>
        /// Move the motor with constant force.
        /// </summary>
        /// <param name="forceInNewton">Force to press with, in newton.</param>
        /// <param name="wait">If true, call blocks until motor comes to a stop.</param>
        public void MoveForce(int forceInNewton, bool wait)
        {
            _logger.LogDebug($"{_logContext}, MoveForce force={forceInNewton} wait={wait}");
            BasePressureMotor.MoveForce(forceInNewton, wait);
        }

        /// <summary>
        /// Move without limit switch detection.
        /// </summary>
        /// <param name="distance"></param>
        /// <param name="velocity"></param>
        /// <param name="acceleration"></param>
        /// <param name="wait"></param>
        public void MoveUnconditionally(double distance, double velocity, double acceleration, bool wait)
        {
            _logger.LogDebug($"{_logContext}, MoveUnconditionally dist={distance} vel={velocity} accl={acceleration}");
            _unitMapper.MapMoveArg(distance, velocity, acceleration, out _, out var nativeVelocity,
                out var nativeAcceleration);
            var nativeDistance = _unitMapper.DistanceToNative(distance);
            BasePressureMotor.MoveUnconditional(nativeDistance, nativeVelocity, nativeAcceleration, wait);
        }

        /// <summary>
        /// Stop motor move.
        /// </summary>
        public void StopMotor()
        {
            _logger.LogDebug(_logContext + ", StopMotor");
            BasePressureMotor.Stop();
        }

        /// <summary>
        /// Waits until the motor stops or the timeout elapses.
        /// </summary>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public bool Wait(int timeout)
        {
            _logger.LogDebug($"{_logContext}, Wait_started timeout={timeout}");
            bool rtn = BasePressureMotor.Wait(timeout);
            _logger.LogDebug($"{_logContext}, Wait_done rtn={rtn}");
            return rtn;
        }

        /// <summary>
        /// Handles when motor reports an error.
        /// </summary>
        /// <param name="value">MotorErrorCode.</param>
        private void OnMotorErrorOccurred(MotorErrorCode value)
        {
            _logger.LogDebug($"{_logContext}, OnMotorErrorOccurred err={value}");
            LatestMotorErrorCode = value;
            MotorErrorOccurred?.Invoke(value);
        }

        /// <summary>
        /// Handles when motor reports it has started a movement.
        /// </summary>
        private void OnMotorMotionStarted()
        {
            _logger.LogDebug(_logContext + ", OnMotionStarted");
            MoveStarted?.Invoke();
        }

        /// <summary>
        /// Handles when motor reports it has stopped a movement.
        /// </summary>
        private void OnMotorMotionStopped()
        {
            _logger.LogDebug(_logContext + ", OnMotionStopped");
            MoveStopped?.Invoke();
        }

        /// <summary>
        /// Handles when the motor is free to be used.
        /// </summary>
        private void OnMotorStarted(object sender)
        {
            _logger.LogDebug(_logContext + ", OnMotorStarted");
            MotorStarted?.Invoke(this);
        }
    }
}
