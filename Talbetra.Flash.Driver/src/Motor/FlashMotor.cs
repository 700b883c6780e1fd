/*
 * Wraps an IMotor and converts between caller-facing position units and the motor's native step
 * units. The conversion goes through a LinearMotorPositionMapper built once from the setting's
 * unit-per-step and offset. Each move command replaces a NaN velocity or acceleration with the
 * configured default, clamps both to the configured limits and converts them before forwarding.
 * The position is converted but not clamped. Events from the base motor are logged and raised
 * again, with positions converted back to position units. Limits, defaults and the mapper come
 * from the setting given at construction, while GetSetting and Reconfigure act on the base motor.
 */
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver.Diagnostics;
using Talbetra.Flash.Driver.Utility;

using System;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Talbetra.Flash.Driver.Motor
{
    /// <summary>
    ///     Represents a wrapper for a motor driver object instance that abstracts the actual type of the driver.
    /// </summary>
    public class FlashMotor : IDevice, IReconfigurableDevice<MotorSetting>
    {
        private readonly ICSWLogger _logger;
        /// <summary>
        /// Built once in the constructor; every conversion in either direction goes through it, so
        /// a later change to the setting's mapper values does not reach it.
        /// </summary>
        private readonly PositionMapper.LinearMotorPositionMapper _positionMapper;
        private readonly MotorSetting _setting;
        /// <summary>
        /// Prefix for every log entry, fixed at construction from the base motor's ID and its
        /// ToString text.
        /// </summary>
        private readonly string _logContext;

        /// <summary>
        ///     Triggered when the stage position is changed.
        /// </summary>
        public event OneValueHandler<double>? PositionChanged;

        /// <summary>
        /// Raised with each error code the base motor reports, after LatestMotorErrorCode has been
        /// updated.
        /// </summary>
        public event OneValueHandler<MotorErrorCode>? MotorErrorOccurred;

        /// <summary>
        /// Raised again from the base motor's event, with this wrapper as the sender.
        /// </summary>
        public event VoidEventHandler? MotorStarted;

        /// <summary>
        ///     Triggered when movement is started.
        /// </summary>
        public event VoidHandler? MoveStarted;

        /// <summary>
        ///     Triggered when movement is stopped.
        /// </summary>
        public event VoidHandler? MoveStopped;

        /// <summary>
        ///     Initialize a new instance of the <see cref="FlashMotor" /> class using the settings specified as parameter.
        /// </summary>
        /// <param name="motor">The underlying motor object instance that will actually performed the stage motor operation.</param>
        /// <param name="setting">Motor settings.</param>
        /// <param name="logger">
        ///     A logger object used to write log entries.
        /// </param>
        public FlashMotor(IMotor motor, MotorSetting setting, ICSWLogger logger)
        {
            BaseMotor = motor;
            _setting = setting;
            _logger = logger;

            // Base motor events are routed to the private handlers at the end of the class, which
            // log, convert and raise this class's events.
            BaseMotor.MotionStarted += OnMotorMotionStarted;
            BaseMotor.MotionStopped += OnMotorMotionStopped;
            BaseMotor.PositionChanged += OnMotorPositionChanged;
            BaseMotor.MotorErrorOccurred += OnMotorErrorOccurred;
            BaseMotor.MotorStarted += OnMotorStarted;

            // Must come after _setting is assigned, because PositionUnitPerStep and
            // PositionMapperOffset read it.
            _positionMapper = new PositionMapper.LinearMotorPositionMapper(PositionUnitPerStep, PositionMapperOffset);

            _logContext = $"id={BaseMotor.ID} [{BaseMotor}]";
        }

        /// <inheritdoc />
        public IMotor BaseMotor { get; }

        /// <inheritdoc />
        public MotorErrorCode LatestMotorErrorCode { get; private set; }

        /// <inheritdoc />
        public bool IsFaulted => BaseMotor.IsFaulted();

        /// <inheritdoc />
        public bool IsHomed => BaseMotor.Homed;

        /// <inheritdoc />
        public bool IsMoving => BaseMotor.IsMoving();

        /// <inheritdoc />
        public bool IsSafeToHome => BaseMotor.IsSafeToHome();

        /// <inheritdoc />
        public double DefaultAcceleration => _setting.Movement.Acceleration;

        /// <inheritdoc />
        public double DefaultVelocity => _setting.Movement.Velocity;

        /// <inheritdoc />
        /// <summary>Get stage motor acceleration upper limit</summary>
        public double MaxAcceleration => _setting.Movement.MaxAcceleration;

        /// <inheritdoc />
        public double MaxPosition => _positionMapper.NativeToPosition(_setting.Firmware.UpperLimitStep);

        /// <inheritdoc />
        /// <summary>Get stage motor velocity upper limit</summary>
        public double MaxVelocity => _setting.Movement.MaxVelocity;

        /// <inheritdoc />
        /// <summary>Get stage motor acceleration lower limit</summary>
        public double MinAcceleration => _setting.Movement.MinAcceleration;

        /// <inheritdoc />
        public double MinPosition => _positionMapper.NativeToPosition(_setting.Firmware.LowerLimitStep);

        /// <inheritdoc />
        /// <summary>Get stage motor velocity lower limit</summary>
        public double MinVelocity => _setting.Movement.MinVelocity;

        /// <inheritdoc />
        /// <summary>Get current stage motor position</summary>
        public double Position => _positionMapper.NativeToPosition(PositionN);

        /// <summary>
        /// Passed to the mapper at construction; reading it later shows the current setting value,
        /// but the mapper keeps the one it was built with.
        /// </summary>
        public double PositionMapperOffset => _setting.PositionMapper.Offset;

        /// <inheritdoc />
        public double PositionN => BaseMotor.Position;

        public double PositionUnitPerStep => _setting.PositionMapper.UnitPerStep;

        public int MoveTimeout => _setting.Movement.Timeout;

        public string Name => _setting.Name;

        /// <inheritdoc />
        public void Initialize()
        {
            _logger.LogDebug(_logContext + ", Start");
            BaseMotor.Initialize();
        }

        /// <inheritdoc />
        public void Shutdown()
        {
            // Motion is stopped before the base motor is shut down.
            _logger.LogDebug(_logContext + ", Stop_deviceStop");
            BaseMotor.Stop();

            _logger.LogDebug(_logContext + ", Stop_deviceShutdown");
            BaseMotor.Shutdown();
        }

        /// <inheritdoc />
        public void ClearFaults()
        {
            BaseMotor.ClearFaults();
        }

        /// <inheritdoc />
        public MotorDiagnosticInfo GetDiagnosticInfo()
        {
            // Narrows the base motor's result to MotorDiagnosticInfo; an object of any other type
            // makes the cast throw InvalidCastException.
            return (MotorDiagnosticInfo)BaseMotor.GetDiagnosticInfo();
        }

        /// <inheritdoc />
        public int GetHardwareVersion()
        {
            return BaseMotor.GetHardwareVersion();
        }

        /// <inheritdoc />
        public double GetNativeDistance(double distance)
        {
            // Goes through DistanceToNative, the same conversion MoveRelative and
            // MoveUnconditionally use for their targets.
            return _positionMapper.DistanceToNative(distance);
        }

        /// <inheritdoc />
        public string GetSerialNumber()
        {
            return BaseMotor.GetSerialNumber();
        }

        /// <inheritdoc />
        public MotorSetting GetSetting()
        {
            // The cast throws InvalidCastException if BaseMotor does not implement
            // IReconfigurableDevice<MotorSetting>, and the result is the base motor's setting
            // rather than _setting.
            var deviceWithSetting = (IReconfigurableDevice<MotorSetting>)BaseMotor;
            return deviceWithSetting.GetSetting();
        }

        /// <inheritdoc />
        public void GetTravelLimits(out double minTravelPosition, out double maxTravelPosition)
        {
            // Taken from the base motor's MinTravel and MaxTravel, whereas MinPosition and
            // MaxPosition come from the firmware limit steps in _setting.
            minTravelPosition = _positionMapper.NativeToPosition(BaseMotor.MinTravel);
            maxTravelPosition = _positionMapper.NativeToPosition(BaseMotor.MaxTravel);
        }

        /// <inheritdoc />
        public Version GetVersion()
        {
            return BaseMotor.GetVersion();
        }

        /// <summary>Start stage motor homing.</summary>
        public void Home()
        {
            _logger.LogDebug(_logContext + ", Home");
            BaseMotor.Home();
        }

        /// <summary>Move the stage to the specified absolute position.</summary>
        public void MoveAbsolute(double position, double velocity, double acceleration, bool wait)
        {
            _logger.LogDebug($"{_logContext}, MoveAbsolute pos={position} vel={velocity} accl={acceleration} wait={wait}");

            MapMoveArg(position, velocity, acceleration, out var posNative, out var velNative, out var accNative);

            BaseMotor.MoveAbsolute(posNative, velNative, accNative, wait);
        }

        /// <summary>
        /// Logs each way-point, numbered from 1, with width-7 two-decimal fields. It then forwards
        /// the points as MotorTargets, each float widened to double and passed through the same
        /// defaulting, clamping and conversion as a single move.
        /// </summary>
        public void MoveAbsolute(FlashMotorTarget[] wayPoints, bool wait)
        {
            _logger.LogDebug($"{_logContext}, MoveWayPoints noOfPoints={wayPoints.Length} wait={wait}");
            var iPoint = 0;
            foreach (var target in wayPoints)
                _logger.LogDebug(
                    $"{_logContext}, way-point_{++iPoint}: pos={target.Position,7:F2}, vel={target.Velocity,7:F2}, acc={target.Acceleration,7:F2}");

            // Select is lazy, so the mapping runs when the base motor enumerates the sequence and
            // runs again on every enumeration.
            var nativeWayPoints = wayPoints.Select(wp =>
            {
                MapMoveArg(wp.Position, wp.Velocity, wp.Acceleration, out var pos, out var vel, out var accl);
                return new MotorTarget(pos, vel, accl);
            });

            BaseMotor.MoveAbsolute(nativeWayPoints, wait);
        }

        /// <summary>Move the stage for a given distance relative to the current position.</summary>
        public void MoveRelative(double relativePositionOffset, double velocity, double acceleration, bool wait)
        {
            _logger.LogDebug(
                $"{_logContext}, MoveRelative offset={relativePositionOffset} vel={velocity} accl={acceleration} wait={wait}");

            MapMoveArg(relativePositionOffset, velocity, acceleration, out var posNative, out var velNative,
                out var accNative);

            // The target sent is the raw offset converted with DistanceToNative; only velocity and
            // acceleration are taken from MapMoveArg.
            BaseMotor.MoveRelative(_positionMapper.DistanceToNative(relativePositionOffset), velNative, accNative, wait);
        }

        /// <inheritdoc />
        /// <summary>Move the stage rotationally to the specified absolute position.</summary>
        public void MoveRotational(double position, double velocity, double acceleration, bool wait)
        {
            _logger.LogDebug($"{_logContext}, MoveRotational pos={position} vel={velocity} accl={acceleration} wait={wait}");
            MapMoveArg(position, velocity, acceleration, out var posNative, out var velNative, out var accNative);

            // The position is converted with PositionToNative, as in MoveAbsolute, before it is
            // handed to the rotational move.
            BaseMotor.MoveRotational(posNative, velNative, accNative, wait);
        }

        /// <inheritdoc />
        public void MoveUnconditionally(double distance, double velocity, double acceleration, bool wait)
        {
            _logger.LogDebug(
                $"{_logContext}, MoveUnconditionally dist={distance} vel={velocity} accl={acceleration} wait={wait}");

            MapMoveArg(distance, velocity, acceleration, out var posNative, out var velNative, out var accNative);

            // As in MoveRelative, the target is the raw distance converted with DistanceToNative,
            // while velocity and acceleration come from MapMoveArg.
            BaseMotor.MoveUnconditional(_positionMapper.DistanceToNative(distance), velNative, accNative, wait);
        }

        /// <inheritdoc />
        public void Reconfigure(MotorSetting setting)
        {
            // Forwards to the base motor only; _setting and _positionMapper keep their
            // construction-time values, so defaults, limits and unit conversion in this class stay
            // the same.
            var deviceWithSetting = (IReconfigurableDevice<MotorSetting>)BaseMotor;
            deviceWithSetting.Reconfigure(setting);
        }

        /// <inheritdoc />
        public void StopMotor()
        {
            _logger.LogDebug(_logContext + ", Stop");
            BaseMotor.Stop();
        }

        /// <inheritdoc />
        public bool Wait(int timeout)
        {
            _logger.LogDebug($"{_logContext}, Wait_started timeout={timeout}");
            // Returns the base motor's result unchanged; the timeout is logged before the call and
            // the result after it.
            var rtn = BaseMotor.Wait(timeout);
            _logger.LogDebug($"{_logContext}, Wait_done rtn={rtn}");
            return rtn;
        }

        /// <summary>
        /// Shared by every move method: it defaults and clamps velocity and acceleration in
        /// position units, then converts all three values to native units.
        /// </summary>
        private void MapMoveArg(double position, double velocity, double acceleration, out double mappedPosition,
            out double mappedVelocity, out double mappedAcceleration)
        {
            var posVal = position;

            // NaN is replaced first because Math.Min and Math.Max return NaN when either argument
            // is NaN, so a NaN would pass through the clamp.
            var velVal = double.IsNaN(velocity) ? DefaultVelocity : velocity;
            var accVal = double.IsNaN(acceleration) ? DefaultAcceleration : acceleration;

            // Min is applied before Max, so if MinVelocity were above MaxVelocity the result would
            // be MinVelocity; for example, velocity NaN with default 10, max 8 and min 1 gives 10,
            // then 8, then 8.
            velVal = Math.Min(velVal, MaxVelocity);
            velVal = Math.Max(velVal, MinVelocity);
            accVal = Math.Min(accVal, MaxAcceleration);
            accVal = Math.Max(accVal, MinAcceleration);

            // The position is not limited to MinPosition or MaxPosition here.
            mappedPosition = _positionMapper.PositionToNative(posVal);
            mappedVelocity = _positionMapper.VelocityToNative(velVal);
            mappedAcceleration = _positionMapper.AccelerationToNative(accVal);
        }

        private void OnMotorErrorOccurred(MotorErrorCode value)
        {
            _logger.LogDebug(_logContext + ", OnError err=" + value);

            // Stored before handlers run so that they can read it.
            LatestMotorErrorCode = value;

            // Copying the delegate to a local keeps a concurrent unsubscribe from making it null
            // between the check and the call.
            var handler = MotorErrorOccurred;
            handler?.Invoke(value);
        }

        private void OnMotorMotionStarted()
        {
            _logger.LogDebug(_logContext + ", OnMotionStarted");

            MoveStarted?.Invoke();
        }

        private void OnMotorMotionStopped()
        {
            _logger.LogDebug(_logContext + ", OnMotionStopped");

            var handler = MoveStopped;
            handler?.Invoke();
        }

        /// <summary>Fire the <see cref="PositionChanged" /> event.</summary>
        /// <param name="position">The current stage motor position.</param>
        private void OnMotorPositionChanged(double position)
        {
            // The native position is converted first, so the log and subscribers both see position
            // units.
            var posMapped = _positionMapper.NativeToPosition(position);

            _logger.LogDebug($"{_logContext}, OnPositionChanged pos={posMapped}");

            var handler = PositionChanged;
            handler?.Invoke(posMapped);
        }

        /// <summary>Whenever the host system power has cycled.</summary>
        /// <param name="sender">Object sender.</param>
        private void OnMotorStarted(object sender)
        {
            _logger.LogDebug(_logContext + ", OnMotorStarted");
            // The sender passed on is this wrapper, not the sender argument from the base motor.
            MotorStarted?.Invoke(this);
        }
    }
}
