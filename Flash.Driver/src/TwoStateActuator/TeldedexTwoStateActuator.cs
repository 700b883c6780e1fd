/*
 * Drives a two-position actuator through a single motor by turning a bool request into a
 * limit-switch move. The move's direction and velocity sign come from two string flags in the
 * setting. Every move records the requested state and clears both fully-activated flags. The
 * motor's motion-stopped event then sets those flags from the recorded request, so they reflect
 * what was asked rather than a sensed position. When the setting has a validated-move section,
 * moves go through the motor's validated variant with a target position and an iteration limit.
 * For the two load-lock drawer devices it also listens to instrument button events and turns them
 * into toggle or change-state requests.
 */
using System;
using InstrumentInterface;
using Talbetra.Flash.Common.Logger;
using Flash.Driver.Motor;
using Flash.Storages.Cache.Abstractions;
using Talbetra.Flash.Driver;
using Talbetra.Flash.Driver.Arm;
using Talbetra.Flash.Driver.Diagnostics;
using Talbetra.Flash.Driver.Motor;
using Talbetra.Flash.Driver.TwoStateActuator;
using Talbetra.Flash.Driver.Utility;
using Flash.Storages.Cache.Abstractions.Extensions;

namespace Flash.Driver.TwoStateActuator
{
    public class TeldedexTwoStateActuator : ITwoStateActuator<bool>
    {
        #region Fields

        private readonly ICSWLogger _logger;
        private readonly int _eventPressFlag;
        private readonly int _eventPushFlag;
        private readonly string _activationPosition;
        private readonly string _velocityFlag;
        private readonly TsActuatorSetting _setting;
        private readonly TeldedexMotor _motor;
        /// <summary>
        /// Holds the last requested state. OnMotorMotionStopped reads it to set the fully-activated
        /// flags, so it is written before each move is issued.
        /// </summary>
        private bool _lastSetValueCommandArg;
        private readonly ICacheService _cacheService;
        /// <summary>
        /// Serializes commands and queries sent to the motor. Wait and GetDiagnosticInfo do not
        /// take it, so a thread blocked in Wait does not stop another thread from calling Stop.
        /// </summary>
        private readonly object _syncRoot = new object();

        #endregion

        #region Constructors

        public TeldedexTwoStateActuator(TsActuatorSetting setting, InstrumentFunction instrumentFunction,
            TeldedexMotor motor, ICacheService cacheService, ICSWLogger logger)
        {
            _motor = motor;
            _logger = logger;
            _cacheService = cacheService;
            _setting = setting;
            _activationPosition = setting.ActivationPosition;
            _eventPushFlag = setting.HmiPushEventFlag;
            _eventPressFlag = setting.HmiPressEventFlag;
            _velocityFlag = setting.ActivationVelocityFlag;
            // Only drawer motors subscribe to button events; other devices never raise
            // ToggleStateRequested or ChangeStateRequested.
            if (_motor.DeviceID == eDevice.dId_LoadLockDrawer1 || _motor.DeviceID == eDevice.dId_LoadLockDrawer2)
            {
                instrumentFunction.OnButtonPressed += OnInstrumentFunctionButtonPressed;
            }

            _motor.MotionStarted += OnMotorMotionStarted;
            _motor.MotorStarted += OnMotorStarted;
            _motor.MotorErrorOccurred += OnMotorErrorOccurred;
            _motor.MotionStopped += OnMotorMotionStopped;
        }

        #endregion

        #region Properties

        public bool IsFullyActivated { get; private set; }
        public bool IsFullyDeactivated { get; private set; }

        public IMotor Motor => _motor;

        /// <summary>
        /// Read on each access from the cached hand module's gripper setting for the Normal axis,
        /// not from this actuator's own setting. It is used as the activation target when SetValue
        /// gets no explicit position and a validated-move setting exists.
        /// </summary>
        public double ActivatedPosition => _cacheService.GetHandModuleSettings().GripperSetting.AxisSetting[ArmAxes.Normal].ValidatedMoveSetting.ActivatedPosition;

        public bool IsHomed
        {
            get
            {
                lock (_syncRoot) return _motor.Homed;
            }
        }

        public bool IsMoving
        {
            get
            {
                lock (_syncRoot) return _motor.IsMoving();
            }
        }

        public int ID
        {
            get
            {
                lock (_syncRoot) return _motor.ID;
            }
        }

        #endregion

        #region Events

        public event MotionEventHandler MotionStarted;
        public event MotionEventHandler MotionStopped;
        public event OneValueEventHandler<bool> ChangeStateRequested;
        public event OneValueHandler<MotorErrorCode> MotorErrorOccurred;
        public event VoidEventHandler MotorStarted;
        public event VoidEventHandler ToggleStateRequested;

        #endregion

        #region Methods

        /// <summary>
        /// Log lines in this class identify the actuator by the motor's text.
        /// </summary>
        public sealed override string ToString()
        {
            return _motor.ToString();
        }

        public void ClearFaults()
        {
            lock (_syncRoot) _motor.ClearFaults();
        }

        public DiagnosticInfo GetDiagnosticInfo()
        {
            return _motor.GetDiagnosticInfo();
        }

        public int GetHardwareVersion()
        {
            lock (_syncRoot) return _motor.GetHardwareVersion();
        }

        public string GetSerialNumber()
        {
            lock (_syncRoot) return _motor.GetSerialNumber();
        }

        public Version GetVersion()
        {
            lock (_syncRoot) return _motor.GetVersion();
        }

        public void Home()
        {
            lock (_syncRoot) _motor.Home();
        }

        public void Initialize()
        {
            lock (_syncRoot) _motor.Initialize();
        }

        public void MoveAbsolute(double position, double velocity, double acceleration, bool wait)
        {
            lock (_syncRoot) _motor.MoveAbsolute(position, velocity, acceleration, wait);
        }

        public void MoveToLimitSwitch(bool direction, double velocity, double acceleration, bool wait)
        {
            lock (_syncRoot) _motor.MoveToLimitSwitch(direction, velocity, acceleration, wait);
        }

        public void Restart()
        {
            lock (_syncRoot) _motor.Restart();
        }

        public void SetValue(bool activate, double activatedPosition)
        {
            MoveMotorToLimitSwitch(activate, activatedPosition);
        }

        public void SetValue(bool activate)
        {
            MoveMotorToLimitSwitch(activate);
        }

        public void SetValue(bool activate, double velocity, double acceleration)
        {
            // Both values must be strictly positive. In the non-validated branch the sign of the
            // velocity is applied later from the velocity flag, so callers pass magnitudes.
            if (velocity <= 0) throw new ArgumentException("velocity cannot be zero or negative", nameof(velocity));
            if (acceleration <= 0)
                throw new ArgumentException("acceleration cannot be zero or negative", nameof(acceleration));
            lock (_syncRoot)
            {
                _logger.LogInfo(
                    $"{GetType().Name}, {ToString()}, SetValue REQ arg={(activate ? "activated position" : "de-activated position)")} vel={velocity} acc={acceleration}");


                // The flags are cleared before the move so observers see neither end state while
                // it runs. Unlike the other SetValue overloads, this one passes false as the last
                // motor argument.
                _lastSetValueCommandArg = activate;
                IsFullyActivated = false;
                IsFullyDeactivated = false;

                GetFlag(activate, out var direction, out var invertVelocity);
                if (_setting.ValidatedMoveSetting != null)
                {
                    // The validated target here is always the setting's own activated or
                    // deactivated position; ActivatedPosition and the gripper cache are not
                    // consulted.
                    _motor.MoveToLimitSwitchValidated(
                        activate
                            ? _setting.ValidatedMoveSetting.ActivatedPosition
                            : _setting.ValidatedMoveSetting.DeactivatedPosition, direction, velocity, acceleration,
                        _setting.ValidatedMoveSetting.IterationToError, false);
                }
                else
                {
                    // Example: velocity 5 with invertVelocity true sends -5, while direction alone
                    // selects the limit switch.
                    _motor.MoveToLimitSwitch(direction, invertVelocity ? -velocity : velocity, acceleration, false);
                }
            }
        }

        public void Shutdown()
        {
            lock (_syncRoot) _motor.Shutdown();
        }

        public void Stop()
        {
            lock (_syncRoot) _motor.Stop();
        }

        public void Wait()
        {
            Wait(-1);
        }

        public bool Wait(int timeout)
        {
            return _motor.Wait(timeout);
        }

        #endregion
        
        #region Private methods

        /// <summary>
        /// Shared by the two short SetValue overloads, which have no velocity or acceleration, so
        /// the motor variants without those arguments are used. A supplied activatedPosition
        /// overrides ActivatedPosition only when activating; deactivation uses the setting's
        /// DeactivatedPosition.
        /// </summary>
        private void MoveMotorToLimitSwitch(bool activate, double? activatedPosition = null)
        {
            
            lock (_syncRoot)
            {
                _lastSetValueCommandArg = activate;
                IsFullyActivated = false;
                IsFullyDeactivated = false;

                GetFlag(activate, out var direction, out var invertVelocity);
                if (_setting.ValidatedMoveSetting != null)
                {
                    _logger.LogInfo($"{GetType().Name}, {ToString()}, SetValue REQ arg={(activate ? (!activatedPosition.HasValue ? $"activated position [activatedPosition: {ActivatedPosition}]" : $"activated position [activatedPosition: {activatedPosition.GetValueOrDefault()}]") : $"de-activated position [deactivatedPosition: {_setting.ValidatedMoveSetting.DeactivatedPosition}])")}");
                    _motor.MoveToLimitSwitchValidated(activate ? (!activatedPosition.HasValue ? ActivatedPosition : activatedPosition.GetValueOrDefault()) : _setting.ValidatedMoveSetting.DeactivatedPosition,
                        direction, _setting.ValidatedMoveSetting.IterationToError, true);
                }
                else
                {
                    _logger.LogInfo($"{GetType().Name}, {ToString()}, SetValue REQ arg={(activate ? "activated position" : "de-activated position)")}");
                    // Without a validated-move setting the motor receives only the direction and
                    // the invert flag.
                    _motor.MoveToLimitSwitch(direction, invertVelocity, true);
                }
            }
        }

        /// <summary>
        /// Maps a request onto motor flags. With both strings "standard", activate=true gives
        /// direction true and invertVelocity false, and activate=false gives direction false and
        /// invertVelocity true. "inverted" flips the corresponding result. Any other string throws,
        /// so a bad string surfaces on the first move, not at construction.
        /// </summary>
        private void GetFlag(bool activate, out bool direction, out bool invertVelocity)
        {
            switch (_activationPosition)
            {
                case "standard":
                    direction = activate;
                    break;
                case "inverted":
                    direction = !activate;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("unknown activation position: " + _activationPosition);
            }

            switch (_velocityFlag)
            {
                case "standard":
                    invertVelocity = !activate;
                    break;
                case "inverted":
                    invertVelocity = activate;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("unknown velocity flag: " + _velocityFlag);
            }
        }

        private void OnInstrumentFunctionButtonPressed(ButtonPressedData data)
        {
            if (data.deviceID == _motor.DeviceID)
            {
                _logger.LogInfoForLogAnalyzer(
                    $"TeldedexInstrument, OnButtonPressed EVT dev={data.deviceID} button={data.buttonID}");
            }

            // buttonID is treated as a bit mask and each configured flag as a bit index. For
            // example, a press flag of 2 tests the bit with value 4.
            var button = (int) data.buttonID;
            var eventPressFlagEvent = _eventPressFlag;
            var eventPushFlagEvent = _eventPushFlag;
            // The press check runs before the device filter below, so a press reported for any
            // device raises ToggleStateRequested on this actuator.
            if ((button & (1 << eventPressFlagEvent)) != 0)
            {
                _logger.LogInfo(
                    $"{GetType().Name}, {ToString()}, Received button press event, drawer={_motor.DeviceID}");
                ToggleStateRequested?.Invoke(this);
            }

            // Manual pushes are acted on only for this drawer's own device and always request the
            // false state.
            if (data.deviceID != _motor.DeviceID) return;
            if ((button & (1 << eventPushFlagEvent)) != 0)
            {
                _logger.LogInfo(
                    $"{GetType().Name}, {ToString()}, Received drawer manual push, drawer={_motor.DeviceID}");
                ChangeStateRequested?.Invoke(this, false);
            }
        }

        private void OnMotorErrorOccurred(MotorErrorCode value)
        {
            MotorErrorOccurred?.Invoke(value);
        }

        private void OnMotorMotionStarted()
        {
            MotionStarted?.Invoke();
        }

        /// <summary>
        /// Sets the end-state flags from the last request, whatever caused the motion to stop;
        /// exactly one of the two becomes true.
        /// </summary>
        private void OnMotorMotionStopped()
        {
            IsFullyActivated = _lastSetValueCommandArg;
            IsFullyDeactivated = !IsFullyActivated;
            _logger.LogInfo(
                $"{GetType().Name}, {ToString()}, actuator has stopped moving, position: {(_lastSetValueCommandArg ? "activated" : "de-activated")}");
            MotionStopped?.Invoke();
        }

        /// <summary>
        /// The sender passed on is the one the motor supplied, not this actuator.
        /// </summary>
        private void OnMotorStarted(object sender)
        {
            MotorStarted?.Invoke(sender);
        }

        #endregion
    }
}
