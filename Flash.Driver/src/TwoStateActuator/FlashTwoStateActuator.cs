using Flash.Common.Configuration.Device;
using Flash.Driver.TwoStateActuator;
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver;
using Talbetra.Flash.Driver.Diagnostics;
using Talbetra.Flash.Driver.Motor;
using Talbetra.Flash.Driver.Motor.PositionMapper;
using Talbetra.Flash.Driver.TwoStateActuator;
using Talbetra.Flash.Driver.Utility;

namespace Flash.Driver.TwoStateActuator;

public class FlashTwoStateActuator : IDevice
    {
        private readonly ICSWLogger _logger;
        private readonly IMotorUnitMapper _unitMapper;
        private readonly string _logContext;
        private readonly TsActuatorSetting _setting;

        /// <summary>
        /// A move was requested by the motor's sensors.
        /// </summary>
        public event OneValueHandler<bool> ChangeStateRequested;

        /// <summary>
        /// An error has occurred in the motor.
        /// </summary>
        public event OneValueHandler<MotorErrorCode> MotorErrorOccurred;

        /// <summary>
        /// A toggle was requested by the motor's sensors.
        /// </summary>
        public event VoidEventHandler ToggleStateRequested;
        
        
        public FlashTwoStateActuator(ITwoStateActuator<bool> twoStateActuator, TsActuatorSetting setting, IMotorUnitMapper unitMapper, ICSWLogger logger)
        {
            _setting = setting;
            _logContext = $"id={twoStateActuator.ID} [{twoStateActuator}]";
            _unitMapper = unitMapper;
            _logger = logger;
            BaseActuator = twoStateActuator;
            BaseActuator.ToggleStateRequested += OnActuatorToggleStateRequested;
            BaseActuator.ChangeStateRequested += OnActuatorChangeStateRequested;
            BaseActuator.MotorErrorOccurred += MotorErrorOccurredHandler;
            
        }



        public ITwoStateActuator<bool> BaseActuator { get; }


        public bool IsFullyActivated => BaseActuator.IsFullyActivated;
        public bool IsMoving => BaseActuator.IsMoving;

        public int MoveTimeout => _setting.Movement.Timeout;
        public string Name => _setting.Name;

        /// <summary>
        /// Calls the base motor's Initialize function,
        /// </summary>
        public void Initialize()
        {
            _logger.LogDebug($"{_logContext}, Start");
            BaseActuator.Initialize();
        }

        /// <summary>
        /// Stops the motor and then calls the Shutdown function.
        /// </summary>
        public void Shutdown()
        {
            _logger.LogDebug($"{_logContext}, Stop_deviceStop");
            BaseActuator.Stop();

            _logger.LogDebug($"{_logContext}, Stop_deviceShutdown");
            BaseActuator.Shutdown();
        }

        /// <summary>
        /// Gets the motor diagnostic information.
        /// </summary>
        /// <returns></returns>
        public MotorDiagnosticInfo GetDiagnosticInfo()
        {
            return (MotorDiagnosticInfo)BaseActuator.GetDiagnosticInfo();
        }

        /// <summary>
        /// Gets the hardware version of this device.
        /// </summary>
        /// <returns></returns>
        public int GetHardwareVersion()
        {
            return BaseActuator.GetHardwareVersion();
        }

        /// <summary>
        /// Gets this device's serial number.
        /// </summary>
        /// <returns></returns>
        public string GetSerialNumber()
        {
            return BaseActuator.GetSerialNumber();
        }

        /// <summary>
        /// Gets the version this Driver.
        /// </summary>
        /// <returns></returns>
        public Version GetVersion()
        {
            return BaseActuator.GetVersion();
        }

        /// <summary>
        /// Homes the motor.
        /// </summary>
        public void Home()
        {
            _logger.LogDebug($"{_logContext}, Home");
            BaseActuator.Home();
        }

        /// <summary>
        /// Gets whether the motor has been homed.
        /// </summary>
        /// <returns></returns>
        public bool IsHomed()
        {
            return BaseActuator.IsHomed;
        }

        /// <summary>
        /// Moves the motor to an absolute position at a velocity and acceleration.
        /// </summary>
        /// <param name="position">The absolute position [unit]</param>
        /// <param name="velocity">The velocity [unit/sec]</param>
        /// <param name="acceleration">The acceleration [unit/sec^2]</param>
        /// <param name="wait">True to wait, false to not wait</param>
        public void MoveAbsolute(double position, double velocity, double acceleration, bool wait)
        {
            _logger.LogDebug($"{_logContext}, MoveAbsolute pos={position} vel={velocity} accl={acceleration} wait={wait}");
            _unitMapper.MapMoveArg(position, velocity, acceleration, out var targetDu, out var velDu, out var accelDu);
            switch (BaseActuator)
            {
                case TeldedexTwoStateActuator teldedexActuator:
                    teldedexActuator.MoveAbsolute(targetDu, velDu, accelDu, wait);
                    break;
                case TwoStateActuatorSimulator teldedexSimulator:
                    teldedexSimulator.MoveAbsolute(targetDu, velDu, accelDu, wait);
                    break;
                default:
                    throw new NotSupportedException("Move Absolute is not supported by this motor");
            }
            
        }
        public void MoveToLimitSwitch(bool direction, double velocity, double acceleration, bool wait)
        {
            _logger.LogDebug($"{_logContext}, MoveToLimitSwitch direction={direction} vel={velocity} accl={acceleration} wait={wait}");
            
            switch (BaseActuator)
            {
                case TeldedexTwoStateActuator teldedexActuator:
                    teldedexActuator.MoveToLimitSwitch(direction, velocity, acceleration, wait);
                    break;
                case TwoStateActuatorSimulator teldedexSimulator:
                    teldedexSimulator.MoveToLimitSwitch(direction, velocity, acceleration, wait);
                    break;
                default:
                    throw new NotSupportedException("MoveToLimitSwitch is not supported by this motor");
            }
            
        }

        /// <summary>
        /// Moves the motor relative to the current position at a velocity and acceleration.
        /// </summary>
        /// <param name="position">The relative position [unit]</param>
        /// <param name="velocity">The velocity [unit/sec]</param>
        /// <param name="acceleration">The acceleration [unit/sec^2]</param>
        /// <param name="wait">True to wait, false to not wait</param>
        public void MoveRelative(double position, double velocity, double acceleration, bool wait)
        {
            _logger.LogDebug($"{_logContext}, Move Relative After Activate Clamp pos={position} vel={velocity} acc={acceleration} wait={wait}");
            _unitMapper.MapMoveArg(position, velocity, acceleration, out var targetDu, out var velDu, out var accelDu);
            switch (BaseActuator)
            {
                case TeldedexTwoStateActuator teldedexActuator:
                    var target = teldedexActuator.Motor.Position + targetDu;
                    teldedexActuator.MoveAbsolute(target, velDu, accelDu, wait);
                    break;
                case TwoStateActuatorSimulator teldedexSimulator:
                    target = teldedexSimulator.Motor.Position + targetDu;
                    teldedexSimulator.MoveAbsolute(target, velDu, accelDu, wait);
                    break;
                default:
                    throw new NotSupportedException("Move Relative is not supported by this motor");
            }
        }

        /// <summary>
        /// Sets a value for the motor which may be converted to a position.
        /// </summary>
        /// <param name="bitValue">The value</param>
        /// <param name="activatedPosition"> activatedPosition </param>
        public void SetValue(bool bitValue, double activatedPosition)
        {
            BaseActuator.SetValue(bitValue, activatedPosition);
        }

        /// <summary>
        /// Sets a value for the motor which may be converted to a position.
        /// </summary>
        /// <param name="bitValue">The value</param>
        public void SetValue(bool bitValue)
        {
            _logger.LogDebug($"{_logContext}, SetValue val={ bitValue}");
            BaseActuator.SetValue(bitValue);
        }

        /// <summary>
        /// Sets a value for the motor which may be converted to a position.
        /// </summary>
        /// <param name="bitValue">The value</param>
        /// <param name="velocity">The velocity [unit/sec]</param>
        /// <param name="acceleration">The acceleration [unit/sec^2]</param>
        public void SetValue(bool bitValue, double velocity, double acceleration)
        {
            _logger.LogDebug($"{_logContext}, SetValue val={ bitValue} vel={velocity} acc ={ acceleration}");
            _unitMapper.MapMoveArg(0, velocity, acceleration, out _, out var velDu, out var accelDu);
            BaseActuator.SetValue(bitValue, velDu, accelDu);
        }
        
        /// <summary>
        /// Stops the motor.
        /// </summary>
        public void Stop()
        {
            _logger.LogDebug($"{_logContext}, Stop");
            BaseActuator.Stop();
        }

        /// <summary>
        /// Wait for the motor to stop moving.
        /// </summary>
        /// <param name="timeout">Timeout in milliseconds</param>
        /// <returns>True if wait was successful, False if timed out</returns>
        public bool Wait(int timeout)
        {
            _logger.LogDebug($"{_logContext}, Wait_started timeout={ timeout}");
            var rtn = BaseActuator.Wait(timeout);
            _logger.LogDebug($"{_logContext}, Wait_done rtn={ rtn}");
            return rtn;
        }


        private void MotorErrorOccurredHandler(MotorErrorCode motorErrorCode)
        {
            _logger.LogDebug($"{_logContext}, OnMotorErrorOccurred err={motorErrorCode}");
            MotorErrorOccurred?.Invoke(motorErrorCode);
        }
        private void OnActuatorChangeStateRequested(object sender, bool value)
        {
            _logger.LogDebug($"{_logContext}, OnChangeStateRequested val={value}");
            ChangeStateRequested?.Invoke(value);
        }

        private void OnActuatorToggleStateRequested(object sender)
        {
            _logger.LogDebug($"{_logContext}, OnToggleStateRequested");
            ToggleStateRequested?.Invoke(sender);
        }
    }
