/*
 * Simulates a two-state actuator on top of a MotorSimulator. The activated and deactivated
 * positions are parsed once from the settings, and each state change becomes either an absolute
 * move to that position or a homing run when the position is HOME. Most members take one shared
 * lock before delegating to the motor, so calls from different threads reach it one at a time.
 * State is not stored but worked out from the motor position within a 0.1 tolerance. Motor events
 * are re-raised through the actuator's own events, while change and toggle requests are only
 * raised as events.
 */
using System;
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver.Diagnostics;
using Talbetra.Flash.Driver.Motor;
using Talbetra.Flash.Driver.Motor.Simulation;
using Talbetra.Flash.Driver.Utility;

namespace Talbetra.Flash.Driver.TwoStateActuator
{
    public class TwoStateActuatorSimulator: ITwoStateActuator<bool>, ISimulatedDevice
    {
        /// <summary>
        /// NaN here stands for HOME: moving to the activated state then homes the motor instead of
        /// moving it.
        /// </summary>
        private readonly double _activatedPosition;

        private readonly double _deactivatedPosition;
        private readonly Flash.Common.Logger.ICSWLogger _logger;
        /// <summary>
        /// Held as the concrete simulator type; the constructor casts the injected IMotor, so any
        /// other motor type fails there with InvalidCastException.
        /// </summary>
        private readonly MotorSimulator _motor;

        private readonly TsActuatorSetting _setting;

        /// <summary>
        /// Guards every motor call made through the lock blocks below.
        /// </summary>
        private readonly object _syncRoot = new object();

        public TwoStateActuatorSimulator(TsActuatorSetting setting, IMotor motor, ICSWLogger logger)
        {
            // Assigned first because ToString reads it, and the parse errors below embed ToString
            // in their message.
            _setting = setting;
            _logger = logger;

            _motor = (MotorSimulator) motor;

            // TsSimulation and both position strings must be set, or this throws before any
            // parsing.
            var deactivatedPosition = _setting!.TsSimulation.DeactivatedPosition;
            var activatedPosition = _setting.TsSimulation.ActivatedPosition;
            // The deactivated position is checked first, so when both strings are bad the message
            // names DeactivatedPosition.
            var result = TryParsePosition(deactivatedPosition, out _deactivatedPosition);
            if (result == false)
            {
                throw new TalbetraException($"[{this}] Unable to parse DeactivatedPosition");
            }

            result = TryParsePosition(activatedPosition, out _activatedPosition);
            if (result == false)
            {
                throw new TalbetraException($"[{this}] Unable to parse ActivatedPosition");
            }

            // Subscribed only after both positions parse, so a bad setting throws before any
            // handler is attached to the motor.
            _motor.MotorStarted += OnMotorStarted;
            _motor.MotionStarted += OnMotorMotionStarted;
            _motor.MotionStopped += OnMotorMotionStopped;
            _motor.MotorErrorOccurred += OnMotorErrorOccurred;
            _motor.HomeDone += OnMotorHomeDone;
            _motor.HomeDone += OnMotorHomeDone;
        }

        public bool IsSimulatedDevice => true;

        public bool IsFullyActivated
        {
            get
            {
                lock (_syncRoot)
                {
                    // HOME (NaN) is compared as 0. For example, with activated position 10 and
                    // motor at 9.95 the gap is 0.05, below 0.1, so this is true; at 9.85 it is
                    // false.
                    return Math.Abs(_motor!.Position - (double.IsNaN(_activatedPosition) ? 0 : _activatedPosition)) < 0.1;
                }
            }
        }

        public bool IsFullyDeactivated
        {
            get
            {
                lock (_syncRoot)
                {
                    // Same 0.1 test against the deactivated position, so both flags can be true at
                    // once when the two positions lie less than 0.2 apart.
                    return Math.Abs(_motor!.Position - (double.IsNaN(_deactivatedPosition) ? 0 : _deactivatedPosition)) < 0.1;
                }
            }
        }

        public bool IsHomed
        {
            get
            {
                lock (_syncRoot)
                {
                    return _motor!.Homed;
                }
            }
        }

        public bool IsMoving
        {
            get
            {
                lock (_syncRoot)
                {
                    return _motor!.IsMoving();
                }
            }
        }

        public int ID
        {
            get
            {
                lock (_syncRoot)
                {
                    return _motor!.ID;
                }
            }
        }

        public MotorSimulator Motor
        {
            get
            {
                lock (_syncRoot)
                {
                    return _motor;
                }
            }
        }

        /// <summary>
        /// Event that's triggered upon motor motion started.
        /// This simply forwards the event from the underlying motor.
        /// </summary>
        public event MotionEventHandler MotionStarted;

        /// <summary>
        /// Event that's triggered upon motor motion complete/ stopped.
        /// This simply forwards the event from the underlying motor.
        /// </summary>
        public event MotionEventHandler MotionStopped;
        /// <summary>
        /// Raised only through TriggerChangeRequestEvent; this class does not handle it.
        /// </summary>
        public event OneValueEventHandler<bool> ChangeStateRequested;

        /// <summary>
        /// Reads Name from the setting viewed as DeviceSettings and falls back to the object's type
        /// name when Name is null; logs and exception messages embed this text.
        /// </summary>
        public sealed override string ToString() =>
            ((global::Flash.Common.Configuration.Device.DeviceSettings) _setting!).Name ?? base.ToString();

        public event OneValueHandler<MotorErrorCode> MotorErrorOccurred;

        /// <summary>
        /// Event triggered upon motor power up
        /// This simply forwards the event from the underlying motor.
        /// </summary>
        public event VoidEventHandler MotorStarted;

        public event VoidEventHandler ToggleStateRequested;

        public void ClearFaults()
        {
            lock (_syncRoot)
            {
                _motor.ClearFaults();
            }
        }

        public DiagnosticInfo GetDiagnosticInfo() => _motor.GetDiagnosticInfo();

        /// <summary>
        /// Fixed value returned without asking the motor.
        /// </summary>
        public int GetHardwareVersion() => -99;

        public string GetSerialNumber()
        {
            lock (_syncRoot)
            {
                return _motor.GetSerialNumber();
            }
        }

        public Version GetVersion()
        {
            lock (_syncRoot)
            {
                return _motor.GetVersion();
            }
        }
        
        public void Home()
        {
            lock (_syncRoot)
            {
                _motor.Home();
            }
        }

        public void Initialize()
        {
            lock (_syncRoot)
            {
                _motor.Initialize();
            }
        }

        public void MoveAbsolute(double position, double velocity, double acceleration, bool wait)
        {
            lock (_syncRoot)
            {
                _motor.MoveAbsolute(position, velocity, acceleration, wait);
            }
        }

        public void MoveToLimitSwitch(bool direction, double velocity, double acceleration, bool wait)
        {
            lock (_syncRoot)
            {
                _motor.MoveToLimitSwitch(direction, velocity, acceleration, wait);
            }
        }

        public void Restart()
        {
            lock (_syncRoot)
            {
                _motor.Restart();
            }
        }

        /// <summary>
        /// Moves to the configured position for the requested state using the two-argument
        /// MoveAbsolute overload, without waiting for the move to finish.
        /// </summary>
        public void SetValue(bool activate)
        {
            MoveMotorToLimitSwitch(activate);
        }

        /// <summary>
        /// activatedPosition replaces the configured target only when activate is true; with false
        /// it is ignored and the deactivated position is used.
        /// </summary>
        public void SetValue(bool activate, double activatedPosition)
        {
            MoveMotorToLimitSwitch(activate, activatedPosition);
        }

        /// <summary>
        /// Same target choice as the other overloads but passes velocity and acceleration through;
        /// the configured activated position is used and there is no override.
        /// </summary>
        public void SetValue(bool activate, double velocity, double acceleration)
        {
            lock (_syncRoot)
            {
                // Example: a deactivated position of HOME parses to NaN, so SetValue(false, v, a)
                // homes the motor and v and a go unused.
                var position = activate ? _activatedPosition : _deactivatedPosition;
                if (double.IsNaN(position))
                    _motor.Home();
                else
                    _motor.MoveAbsolute(position, velocity, acceleration, false);
            }

            // Logged after the lock is released; it reports the commanded state, not a reached
            // one, since the move is started without waiting.
            _logger.LogInfo(
                $"{this}, SetValue commanded to " +
                $"{(activate ? "Position2 (activated)" : "Position1 (de-activated)")}");
        }

        public void Shutdown()
        {
            lock (_syncRoot)
            {
                _motor.Shutdown();
            }
        }

        public void Stop()
        {
            lock (_syncRoot)
            {
                _motor.Stop();
            }
        }

        /// <summary>
        /// Only notifies subscribers; the actuator's position is not changed here.
        /// </summary>
        public void TriggerChangeRequestEvent(bool value)
        {
            ChangeStateRequested?.Invoke(this, value);
        }
        public void TriggerToggleStateEvent()
        {
            ToggleStateRequested?.Invoke(this);
        }

        public void Wait()
        {
            lock (_syncRoot)
            {
                _motor.Wait();
            }
        }

        public bool Wait(int timeout)
        {
            lock (_syncRoot)
            {
                return _motor.Wait(timeout);
            }
        }

        /// <summary>
        /// Despite its name, this makes an absolute move or a homing run, not a limit-switch move;
        /// SetValue's first two overloads both end here.
        /// </summary>
        private void MoveMotorToLimitSwitch(bool activate, double? activatedPosition = null)
        {
            lock (_syncRoot)
            {
                // Example: activate true with override 12.5 moves to 12.5; activate true with no
                // override uses the configured activated position; an override of NaN homes, like
                // HOME.
                var position = activate ? activatedPosition ?? _activatedPosition : _deactivatedPosition;
                if (double.IsNaN(position))
                    _motor!.Home();
                else
                    _motor!.MoveAbsolute(position, false);
            }

            _logger.LogInfo(
                $"{this}, SetValue commanded to " +
                $"{(activate ? "Position2 (activated)" : "Position1 (de-activated)")}");
        }

        private void OnMotorErrorOccurred(MotorErrorCode value) => MotorErrorOccurred?.Invoke(value);

        private void OnMotorHomeDone()
        {
        }

        private void OnMotorMotionStarted() => MotionStarted?.Invoke();

        /// <summary>
        /// Logs whether the position where the motor stopped matches either state, then forwards
        /// MotionStopped.
        /// </summary>
        private void OnMotorMotionStopped()
        {
            _logger.LogInfo(
                $"{this}, actuator has stopped moving, Activated: {IsFullyActivated}, Deactivated: {IsFullyDeactivated}");
            MotionStopped?.Invoke();
        }

        /// <summary>
        /// Passes the motor's sender through unchanged, so subscribers see the motor, not this
        /// actuator, as sender.
        /// </summary>
        private void OnMotorStarted(object sender) => MotorStarted?.Invoke(sender);

        /// <summary>
        /// Any letter case of HOME maps to NaN, the marker the movement code checks to home instead
        /// of moving. Other text must parse as a double in the current culture, so "12.5" can fail
        /// where the decimal separator is a comma.
        /// </summary>
        private bool TryParsePosition(string positionString, out double position)
        {
            // A null string throws here instead of returning false.
            if (positionString!.Equals("HOME", StringComparison.InvariantCultureIgnoreCase))
            {
                position = double.NaN;
                return true;
            }

            return double.TryParse(positionString, out position);
        }
    }
}
