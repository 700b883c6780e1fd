/*
 * Drives one stepper motor through an instrument-function interface that serves many devices:
 * every command fills a data struct tagged with this DeviceID, passes it by reference to the
 * instrument, and turns the result code read back from that struct into a return value or an
 * exception. Move and home commands first wait out any cooldown after a temperature warning, then
 * reset a manual-reset wait handle and start the motion. The instrument's completion, home and
 * motor-error events later set that handle again, so Wait blocks until one of those events
 * arrives. Configuration comes from MotorSetting: Initialize writes it to the device and reads it
 * back, and the travel limits are cached until the next Initialize. Incoming error flags are
 * logged bit by bit, mapped to MotorErrorCode and raised as an event, and homing results are
 * recorded in the diagnostic info.
 */
using Talbetra.Flash.Driver.Diagnostics;
using Talbetra.Flash.Driver.Motor;
using Talbetra.Flash.Driver.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Talbetra.Flash.Common.Logger;

namespace Flash.Driver.Motor
{
    public partial class TeldedexMotor : TeldedexDevice, IMotor
    {
        private readonly ICSWLogger _logger;
        private readonly InstrumentInterface.InstrumentFunction _instFunction;
        /// <summary>
        /// Integer form of DeviceID, taken once in the constructor; ID returns it and the
        /// device-error log message includes it.
        /// </summary>
        private readonly int _motorID;
        /// <summary>
        /// Maps instrument error flags to the driver's MotorErrorCode. OnInstFunctionMotorEvent
        /// tries an exact key lookup first. If that misses, because several flags arrived combined,
        /// it keeps every entry whose key bits are all present in the incoming value and takes the
        /// lowest MotorErrorCode among them.
        /// </summary>
        private readonly IDictionary<InstrumentInterface.eMotorError, MotorErrorCode> _motorErrorMapper = new Dictionary<InstrumentInterface.eMotorError, MotorErrorCode>
        {
            { InstrumentInterface.eMotorError.eMOTOR_ERROR_GENERAL, MotorErrorCode.General },
            { InstrumentInterface.eMotorError.eMOTOR_ERROR_LIMIT_NEG, MotorErrorCode.NegativeLimit },
            { InstrumentInterface.eMotorError.eMOTOR_ERROR_LIMIT_POS, MotorErrorCode.PositiveLimit },
            { InstrumentInterface.eMotorError.eMOTOR_ERROR_EXCEEDING_TRACKING_LIMIT_IDLE, MotorErrorCode.ExceedingLimitIdle },
            { InstrumentInterface.eMotorError.eMOTOR_ERROR_EXCEEDING_TRACKING_LIMIT_MOVING, MotorErrorCode.ExceedingLimitMoving },
            { InstrumentInterface.eMotorError.eMOTOR_ERROR_ENCODER_LOST, MotorErrorCode.EncoderLost },
            { InstrumentInterface.eMotorError.eMOTOR_ERROR_NOT_INIT, MotorErrorCode.NotInitialized },
            { InstrumentInterface.eMotorError.eMOTOR_ERROR_TEMPERATURE_TOO_HIGH, MotorErrorCode.TemperatureTooHigh },
            { InstrumentInterface.eMotorError.eMOTOR_ERROR_PERSISTENT_STALL, MotorErrorCode.PersistentStall },
            { InstrumentInterface.eMotorError.eMOTOR_ERROR_DRIVER_COMMUNICATION_TIMEOUT, MotorErrorCode.DriverCommunicationTimeout },
            { InstrumentInterface.eMotorError.eMOTOR_ERROR_TIMEOUT, MotorErrorCode.Timeout },
            { InstrumentInterface.eMotorError.eMOTOR_ERROR_FORCE_NOT_REACHED, MotorErrorCode.ForceNotReached },
            { InstrumentInterface.eMotorError.eMOTOR_ERROR_LIMIT_NOT_REACHED, MotorErrorCode.LimitNotReached },
            { InstrumentInterface.eMotorError.eMOTOR_ERROR_THRESHOLD_REACHED, MotorErrorCode.ThresholdReached }
        };
        private readonly string _motorName;
        /// <summary>
        /// Starts signaled, so a Wait before any move returns at once. Every move and home resets
        /// it before sending the command. The completion, home and motor-error handlers set it, as
        /// do Stop, Shutdown and OnDeviceStart, and so does a move whose start command fails with
        /// anything other than "move in progress".
        /// </summary>
        private readonly ManualResetEvent _motorWaitHandle = new ManualResetEvent(true);
        /// <summary>
        /// UTC time of the last MotionCompleted event whose status carried the temperature-warning
        /// flag. It stays at DateTime.MinValue until such an event arrives, and then the elapsed
        /// time is far larger than any cooldown, so AllowCoolDown returns immediately.
        /// </summary>
        private DateTime _lastStopWithTempWarning;
        /// <summary>
        /// Not readonly because Reconfigure replaces it. All the derived setting properties below
        /// read it on every access, so after a swap they reflect the new setting immediately.
        /// </summary>
        private MotorSetting _setting;
        /// <summary>
        /// Cache of the device's lower and upper limits in steps. Null means "not read yet", and
        /// GetLimits then fetches both with one configuration read. Initialize clears both so the
        /// next read picks up the values it just wrote; each limit setter stores the value it wrote.
        /// </summary>
        private short? _lowerLimit;
        private short? _upperLimit;
        private enum MotorMoveCommandError
        {
            MoveInProgress = 16,
            IllegalVel = 17,
            IllegalAcc = 18
        }

        /// <summary>
        /// The base class's DiagnosticInfo cast to the motor-specific type. Both GetDiagnosticInfo
        /// and the home-completed handler write into this one object.
        /// </summary>
        private readonly Talbetra.Flash.Driver.Diagnostics.MotorDiagnosticInfo _diagnosticInfo;

        /// <summary>
        /// These events are raised from the instrument event handlers below and from Home and
        /// OnDeviceStart. They are raised on whichever thread delivers the instrument callback, and
        /// only when at least one handler is attached.
        /// </summary>
        public event MotionEventHandler HomeDone;
        public event MotionEventHandler HomeStarted;
        public event MotionEventHandler MotionStarted;
        public event MotionEventHandler MotionStopped;
        public event OneValueHandler<MotorErrorCode> MotorErrorOccurred;
        public event PositionChangedEventHandler PositionChanged;
        public event VoidEventHandler MotorStarted;

        /// <summary>
        /// The setting is handed to the base class and also kept here. The diagnostic object
        /// created for the base constructor is the one later cast into _diagnosticInfo.
        /// </summary>
        public TeldedexMotor(InstrumentInterface.InstrumentFunction teldedexInstrumentFunction, MotorSetting setting, ICSWLogger logger)
            : base(teldedexInstrumentFunction, setting, new Talbetra.Flash.Driver.Diagnostics.MotorDiagnosticInfo(), logger, true)
        {
            _setting = setting;
            _logger = logger;
            // DeviceID is set by the base constructor, which has already run here, so both the
            // numeric ID and the log name derive from it.
            _motorID = (int)DeviceID;
            _motorName = DeviceID.ToString();
            _diagnosticInfo = (MotorDiagnosticInfo)DiagnosticInfo;
            _instFunction = teldedexInstrumentFunction;
            // The instrument function raises these events for every device it serves, so each
            // handler begins by dropping data whose deviceID is not this motor's.
            _instFunction.OnHomeCompleted += OnInstFunctionHomeCompleted;
            _instFunction.OnMotionCompleted += OnInstFunctionMotionCompleted;
            _instFunction.OnMotionStarted += OnInstFunctionMotionStarted;
            _instFunction.OnMotorEvent += OnInstFunctionMotorEvent;
        }

        /// <summary>
        /// False after start, after a successful home command and whenever a motor event carries
        /// the TO_POSITIVE_SIDE status flag. Set true by the home-completed event, or by a motor
        /// event without that flag.
        /// </summary>
        public bool Homed { get; set; }

        /// <summary>
        /// Upper travel limit in steps. The getter returns the cached limit and queries the device
        /// only on the first read after Initialize. The setter writes the device configuration.
        /// </summary>
        public double MaxTravel
        {
            get
            {
                _logger.LogInfo(this + ", Get MaxTravel REQ");
                var maxTravel = MaxTravelLimit;
                _logger.LogInfo($"{this}, Get MaxTravel RES value={maxTravel:F3}");
                return maxTravel; 
            }
            set
            {
                _logger.LogInfo($"{this}, Set MaxTravel REQ value={value:F3}"); 
                // The double is truncated toward zero to a short, so 123.9 is written as 123. It
                // is then passed to SetUpperLimit, which rewrites the whole configuration with
                // only this field changed.
                MaxTravelLimit = (short)value;
                _logger.LogInfo($"{this}, Set MaxTravel RES value={MaxTravelLimit:F3}");
            }
        }

        /// <summary>
        /// Lower travel limit, handled exactly like MaxTravel but through GetLimits' lower value
        /// and SetLowerLimit.
        /// </summary>
        public double MinTravel
        {
            get
            {
                _logger.LogInfo(this + ", Get MinTravel REQ");                
                var minTravel = MinTravelLimit;
                _logger.LogInfo($"{this}, Get MinTravel RES value={minTravel:F3}");
                return minTravel;
            }
            set
            {
                _logger.LogInfo($"{this}, Set MinTravel REQ value={value:F3}");
                MinTravelLimit = (short)value;
                _logger.LogInfo($"{this}, Set MinTravel RES value={MinTravelLimit:F3}");
            }
        }

        /// <summary>
        /// Reads the live position on every access, with no caching. The encoder is used when the
        /// settings define one, otherwise the stepper count. The call throws if the device reports
        /// anything but success.
        /// </summary>
        public double Position
        {
            get
            {
                _logger.LogInfo(this + ", Get Position REQ");
                var position = GetMotorPosition();
                _logger.LogInfo($"{this}, Get Position RES value={position}");
                return position;
            }
        }

        /// <summary>
        /// Logs the request and response around returning the ID fixed at construction; no device
        /// call is made.
        /// </summary>
        public int ID
        {
            get
            {
                _logger.LogInfo(this + ", Get ID REQ"); 
                _logger.LogInfo($"{this}, Get ID RES value={_motorID:D2}");
                return _motorID;
            }
        }

        /// <summary>
        /// The private properties below are read from _setting at every use, so they follow
        /// Reconfigure without further work.
        /// </summary>
        private bool EnableExternalPower => _setting.EnableExternalPower;
        /// <summary>
        /// Guard for the two encoder properties that follow. They dereference Firmware.Encoder
        /// directly, so they may only be read when this returns true, as Initialize does.
        /// </summary>
        private bool HasEncoder => _setting.Firmware.Encoder != null;
        private byte EncoderFlag => _setting.Firmware.Encoder.Flag;
        private byte MicroStepPerStep => _setting.Firmware.MicroStepPerStep;
        private byte MotorFlags => _setting.Firmware.MotorFlags;
        /// <summary>
        /// Movement values are in user units and are divided by UnitPerStep to give steps. For
        /// example, an acceleration of 50 with UnitPerStep 0.01 gives 5000 steps/s². The result is
        /// narrowed to float.
        /// </summary>
        private float DefaultAccelerationN => (float)(_setting.Movement.Acceleration / _setting.PositionMapper.UnitPerStep);
        private float DefaultVelocityN => (float)(_setting.Movement.Velocity / _setting.PositionMapper.UnitPerStep);
        private float EncoderCountPerStep => _setting.Firmware.Encoder.CountPerStep;
        private float HoldCurrent => _setting.Firmware.HoldCurrent;
        /// <summary>
        /// The same conversion for homing. A HomeVelocity of 2 with UnitPerStep 0.01 gives 200
        /// steps/s, which Home() passes to HomeMotor.
        /// </summary>
        private float HomingAccelerationN => (float)(_setting.Movement.HomeAcceleration / _setting.PositionMapper.UnitPerStep);
        private float HomingCurrent => _setting.Firmware.HomingCurrent;
        private float HomingVelocityN => (float)(_setting.Movement.HomeVelocity / _setting.PositionMapper.UnitPerStep);
        private float TravelCurrent => _setting.Firmware.TravelCurrent;
        private short HomeOffset => _setting.Firmware.HomeOffset;
        private short LowerLimitStep => _setting.Firmware.LowerLimitStep;
        private short UpperLimitStep => _setting.Firmware.UpperLimitStep;
        private StallGuardSettingFw StallGuardSetting => _setting.Firmware.StallGuard;
        /// <summary>
        /// Goes through the cache in GetLimits, not the setting's UpperLimitStep, so it reports
        /// what the device holds.
        /// </summary>
        private short MaxTravelLimit
        {
            get
            {
                GetLimits(out var _, out var upper);
                return upper;
            }
            set => SetUpperLimit(value);
        }

        /// <summary>
        /// Mirror of MaxTravelLimit for the lower limit.
        /// </summary>
        private short MinTravelLimit
        {
            get
            {
                GetLimits(out var lower, out var _);
                return lower;
            }
            set => SetLowerLimit(value);
        }

        /// <summary>
        /// The log prefix used throughout is just the device ID's text.
        /// </summary>
        public override string ToString()
        {
            return _motorName;
        }

        /// <summary>
        /// Runs when the base device starts. The motor is marked not homed, then the handle is
        /// signalled so no earlier waiter stays blocked, and only then is the configuration
        /// written. The order means subscribers see NotHomed before MotorStarted.
        /// </summary>
        protected override void OnDeviceStart()
        {
            Homed = false;
            // Reported through the error event so listeners know a home is required before
            // positional moves.
            RaiseMotorErrorOccurred(MotorErrorCode.NotHomed);
            SignalWaitHandle();
            // False skips the device reset, so only the configuration, encoder and power settings
            // are applied. Any exception from Initialize propagates, and MotorStarted is then not
            // raised.
            Initialize(false);

            if (MotorStarted == null)
                return;
            _logger.LogInfo($"{ToString()}, Invoking MotorStarted event");
            MotorStarted(this);
        }

        /// <summary>
        /// A NOT_ALLOWED answer is logged and ignored, so Home can call this in any device state.
        /// Every other result is handed to ThrowCommonDeviceError.
        /// </summary>
        public void ClearFaults()
        {
            _logger.LogInfo($"{ToString()}, ClearFaults");
            var result = ClearMotorFaults();
            if (result == InstrumentInterface.eResultCode.eRESULT_CODE_NOT_ALLOWED)
            {
                _logger.LogInfo($"{ToString()}, Motor faults not cleared because the command was not allowed for the current device state.");
                return;
            }
            ThrowCommonDeviceError(result, "Unable to clear motor faults");
        }

        /// <summary>
        /// Hides the base GetDiagnosticInfo with "new", so callers holding a base-typed reference
        /// get the base version. It fills temperature, status and error text and always returns the
        /// same shared object, even on failure.
        /// </summary>
        public new DiagnosticInfo GetDiagnosticInfo()
        {
            try
            {
                var temperature = GetTemperatureReading();
                // The range 18–40 °C is inclusive. For example, 40.00 gives "Normal (40.00°C)" and
                // 41.5 gives "Out of range (41.50°C)".
                if (temperature >= 18 && temperature <= 40)
                {
                    _diagnosticInfo.BoardTemperatureInfo = $"Normal ({temperature:F2}°C)";
                }
                else
                {
                    _diagnosticInfo.BoardTemperatureInfo = $"Out of range ({temperature:F2}°C)";
                }

                _logger.LogInfo($"Get Status of TeldedexMotor");
                // Status and error are copied only on success. On another result the previous
                // MotorStatus and MotorError text stays in the object, which is still returned
                // below.
                var result = GetMotorStatus(out var motorStatus, out var motorError);
                _logger.LogInfo($"{this},  Name: {Name} - Getting motor response {result}, status: {motorStatus}, error: {motorError}");
                if (result == InstrumentInterface.eResultCode.eRESULT_CODE_SUCCESS)
                {
                    _diagnosticInfo.MotorStatus = motorStatus.ToString();
                    _diagnosticInfo.MotorError = motorError.ToString();
                    return _diagnosticInfo;
                }

                _logger.LogError($"Problem with getting motor status {result}, status: {motorStatus}, error: {motorError}");
            }
            catch (TeldedexDeviceException e)
            {
                _logger.LogError($"Problem with getting diagnostic info of Teldedex Motor. Motor Id: {ID}, Device Id: {DeviceID} ", e);
                // When a TeldedexDeviceException is caught, the temperature field carries its
                // result code in place of a reading.
                _diagnosticInfo.BoardTemperatureInfo = e.ResultCode.ToString();
            }

            return _diagnosticInfo;
        }

        /// <summary>
        /// Returns a DeepCopy, so callers cannot change the setting this driver reads from.
        /// </summary>
        public MotorSetting GetSetting()
        {
            return _setting.DeepCopy();
        }

        public Version GetVersion()
        {
            _logger.LogInfo(this + ", GetVersion REQ");
            var version = GetDeviceVersion();
            _logger.LogInfo($"{this}, GetVersion RES value={version}");
            return version;
        }

        /// <summary>
        /// Uses the homing velocity and acceleration derived from settings, already converted to
        /// steps.
        /// </summary>
        public void Home()
        {
            _logger.LogInfo(this + ", Home vel=default, acc=default");
            Home(HomingVelocityN, HomingAccelerationN);
        }

        /// <summary>
        /// Waits out any cooldown and clears faults before resetting the handle. The reset must
        /// come before HomeMotor, because the home-completed event may arrive as soon as the
        /// command is accepted.
        /// </summary>
        public void Home(double velocity, double acceleration)
        {
            AllowCoolDown();
            ClearFaults();
            _logger.LogInfo($"{this}, Home vel={velocity,7:F2} acc={acceleration,7:F2}");
            ResetWaitHandle();
            var result = HomeMotor((float)velocity, (float)acceleration, HomingCurrent);
            if (result != InstrumentInterface.eMotorHomeResult.eMOTOR_HOME_RESULT_SUCCESS)
            {
                // On MOVE_IN_PROGRESS the handle stays reset, so waiters keep blocking until the
                // motion already running raises its completion event. Any other failure sets the
                // handle so Wait does not hang, records the result in HomeStatus, then throws.
                SignalWaitHandleOnErrorExcept(result, InstrumentInterface.eMotorHomeResult.eMOTOR_HOME_RESULT_MOVE_IN_PROGRESS);
                _diagnosticInfo.HomeStatus = result.ToString();
                throw new TeldedexMotorErrorExHelper<InstrumentInterface.eMotorHomeResult>(this).CreateException(result, new global::Flash.Driver.Motor.ErrorMessage.HomeMotorErrorMessage());
            }

            // Reaching here means the command was accepted. The home-completed handler later sets
            // HomeStatus to "OK" and Homed to true.
            _diagnosticInfo.HomeStatus = "HOMING";
            Homed = false;
            // note: trigger event AFTER the command
            if (HomeStarted == null)
                return;
            // Raised only after the instrument accepted the command, so a failed home never
            // announces a start.
            _logger.LogInfo($"{ToString()}, Invoking HomeStarted");
            HomeStarted();
        }

        public void Initialize()
        {
            Initialize(true);
        }

        /// <summary>
        /// True when the status query reports any error value other than NO_ERROR. A failed query
        /// goes through ThrowCommonDeviceError in GetMotorError.
        /// </summary>
        public bool IsFaulted()
        {
            var motorError = GetMotorError();
            return motorError != InstrumentInterface.eMotorError.eMOTOR_ERROR_NO_ERROR;
        }

        /// <summary>
        /// Queries the device status each time; true when any of the four motion-related flags
        /// checked in IsMovingFlagSet is set.
        /// </summary>
        public bool IsMoving()
        {
            _logger.LogInfo(this + ", IsMoving REQ");
            var status = GetMotorStatus();
            var isMoving = IsMovingFlagSet(status);
            _logger.LogInfo($"{this}, IsMoving RES value={isMoving}");
            return isMoving;
        }

        /// <summary>
        /// A failed clearance query goes to ThrowCommonDeviceError. Only the CLEARED status counts
        /// as safe; every other status returns false.
        /// </summary>
        public bool IsSafeToHome()
        {
            _logger.LogInfo(this + ", IsSafeToHome REQ");
            var result = GetHomingClearance(out var clearanceStatus);
            if (result != InstrumentInterface.eResultCode.eRESULT_CODE_SUCCESS)
            {
                ThrowCommonDeviceError(result, "Unable to get homing clearance");
            }

            var isSafeToHome = clearanceStatus == InstrumentInterface.GetHomingClearanceData.eClearanceStatus.eCLEARANCE_CLEARED;
            _logger.LogInfo($"{this}, IsSafeToHome RES value={isSafeToHome}");
            return isSafeToHome;
        }

        /// <summary>
        /// General form behind all absolute and relative moves. It takes waypoint targets whose
        /// position, velocity and acceleration are passed to the device unconverted, as steps.
        /// </summary>
        public void MoveAbsolute(IEnumerable<MotorTarget> targets, bool wait)
        {
            AllowCoolDown();
            // The targets are turned into an array once, so a lazy sequence is enumerated a single
            // time for both the count log and the command.
            var motorTargets = targets.ToArray();
            _logger.LogInfo($"{ToString()}, MoveAbsolute target_count={motorTargets.Length} wait={wait}");
            // Reset before the start command so the completion event, which may follow at once,
            // cannot be lost between the start and Wait.
            ResetWaitHandle();
            var result = StartPositionMove(motorTargets);
            if (result != InstrumentInterface.StartMotorPositionMoveData.eMotorPositionMoveResult.ePOSITION_MOVE_COMMAND_ERROR_SUCCESS)
            {
                // Same handling as in Home: MOVE_IN_PROGRESS keeps waiters blocked on the running
                // motion, and any other failure sets the handle before throwing.
                SignalWaitHandleOnErrorExcept(result, InstrumentInterface.StartMotorPositionMoveData.eMotorPositionMoveResult.ePOSITION_MOVE_COMMAND_ERROR_MOVE_IN_PROGRESS);
                throw new TeldedexMotorErrorExHelper<InstrumentInterface.StartMotorPositionMoveData.eMotorPositionMoveResult>(this).CreateException(result, new global::Flash.Driver.Motor.ErrorMessage.PositionMoveErrorMessage());
            }

            // Without wait the call returns once the command is accepted. Completion is then seen
            // through Wait, IsMoving or the MotionStopped event.
            if (wait)
            {
                Wait();
            }
        }

        /// <summary>
        /// The default velocity and acceleration are the setting's movement values converted to
        /// steps.
        /// </summary>
        public void MoveAbsolute(double position, bool wait)
        {
            _logger.LogInfo(this + ", MoveAbsolute vel=default acc=default");
            MoveAbsolute(position, DefaultVelocityN, DefaultAccelerationN, wait);
        }

        /// <summary>
        /// Keeps the caller's velocity as given and fills in the converted default acceleration.
        /// </summary>
        public void MoveAbsolute(double position, double velocity, bool wait)
        {
            _logger.LogInfo(this + ", MoveAbsolute acc=default"); 
            MoveAbsolute(position, velocity, DefaultAccelerationN, wait);
        }

        /// <summary>
        /// Wraps a single target into the waypoint overload.
        /// </summary>
        public void MoveAbsolute(double position, double velocity, double acceleration, bool wait)
        {
            _logger.LogInfo($"{ToString()}, MoveAbsolute pos={position,7:F2} vel={velocity,7:F2} acc={acceleration,7:F2} wait={wait,5}");
            MoveAbsolute(new[] { new MotorTarget(position, velocity, acceleration) }, wait);
        }

        /// <summary>
        /// Unlike the other moves this one does not wait for cooldown first. adc must hold at least
        /// four bytes: StartMotorForceMove rejects fewer and ignores any beyond the fourth.
        /// </summary>
        public void MoveForce(int forceInNewton, double approachVelocity, double velocity, double acceleration, double stepWidth, int hysteresis, int iteration, float adjustment, byte[] adc, bool wait)
        {
            _logger.LogInfo($"{ToString()}, MoveForce force={forceInNewton,7:F2} approach_vel={approachVelocity,7:F2} vel={velocity,7:F2} " +
                    $"acc={acceleration,7:F2} step_w={stepWidth,7:F2} hys={hysteresis} iter={iteration}, adjustment={adjustment,7:F2}, " +
                        $"adc={string.Join(",", adc.Select(a => a.ToString()))} "
                );
            // The handle is reset before the arguments are narrowed and validated, so the
            // ArgumentException for a short adc array is thrown after the reset.
            ResetWaitHandle();
            // Narrowing casts: the force goes to ushort, hysteresis and iteration go to byte, and
            // the double values go to float.
            var result = StartMotorForceMove((ushort)forceInNewton, (float)approachVelocity, (float)velocity, (float)acceleration, (float)stepWidth, (byte)hysteresis, (byte)iteration, adjustment, adc);
            if (result != InstrumentInterface.MotorForceMoveData.eMotorForceMoveResult.eMOTOR_FORCE_MOVE_COMMAND_ERROR_SUCCESS)
            {
                SignalWaitHandleOnErrorExcept(result, InstrumentInterface.MotorForceMoveData.eMotorForceMoveResult.eMOTOR_FORCE_MOVE_COMMAND_ERROR_MOVE_IN_PROGRESS);
                throw new TeldedexMotorErrorExHelper<InstrumentInterface.MotorForceMoveData.eMotorForceMoveResult>(this).CreateException(result, new global::Flash.Driver.Motor.ErrorMessage.MotorForceMoveErrorMessage());
            }

            if (wait)
            {
                Wait();
            }
        }

        /// <summary>
        /// Moves by the distance from the current position using the default velocity and
        /// acceleration, which are in steps.
        /// </summary>
        public void MoveRelative(double distance, bool wait)
        {
            _logger.LogInfo(this + ", MoveRelative vel=default acc=default");
            MoveRelative(distance, DefaultVelocityN, DefaultAccelerationN, wait);
        }

        public void MoveRelative(double distance, double velocity, bool wait)
        {
            _logger.LogInfo(this + ", MoveRelative acc=default"); 
            MoveRelative(distance, velocity, DefaultAccelerationN, wait);
        }

        /// <summary>
        /// Built on an absolute move: the current position is read first and the distance is added
        /// to it, so the target depends on the position at the moment of the call.
        /// </summary>
        public void MoveRelative(double distance, double velocity, double acceleration, bool wait)
        {
            _logger.LogInfo($"{ToString()}, MoveRelative offset={distance,7:F2} vel={velocity,7:F2} acc={acceleration,7:F2} wait={wait,5}");
            // This reads the encoder when one is configured. For example, current position 10 with
            // distance -2.5 gives an absolute target of 7.5.
            var currentPosition = Position;
            var targetPosition = currentPosition + distance;
            MoveAbsolute(targetPosition, velocity, acceleration, wait);
        }

        /// <summary>
        /// Sends the target position, velocity and acceleration as floats to the rotation command.
        /// Cooldown, handle reset, failure handling and optional wait follow the same pattern as
        /// MoveAbsolute.
        /// </summary>
        public void MoveRotational(double position, double velocity, double acceleration, bool wait)
        {
            AllowCoolDown();
            _logger.LogInfo($"{ToString()}, MoveRotational pos={position,7:F2} vel={velocity,7:F2} acc={acceleration,7:F2} wait={wait}");
            ResetWaitHandle();
            var result = StartMotorRotationMove((float)position, (float)velocity, (float)acceleration);
            if (result != InstrumentInterface.MotorRotationMoveData.eMotorRotationMoveResultCode.eMOTOR_RESULT_ROTATION_MOVE_COMMAND_SUCCESS)
            {
                SignalWaitHandleOnErrorExcept(result, InstrumentInterface.MotorRotationMoveData.eMotorRotationMoveResultCode.eMOTOR_RESULT_ROTATION_MOVE_COMMAND_MOVE_IN_PROGRESS);
                throw new TeldedexMotorErrorExHelper<InstrumentInterface.MotorRotationMoveData.eMotorRotationMoveResultCode>(this).CreateException(result, new global::Flash.Driver.Motor.ErrorMessage.RotationMoveErrorMessage());
            }

            if (wait)
            {
                Wait();
            }
        }

        /// <summary>
        /// direction true selects the standard-axis target and false the inverted axis. The
        /// velocity sign is passed through unchanged, so the caller controls both independently.
        /// </summary>
        public void MoveToLimitSwitch(bool direction, double velocity, double acceleration, bool wait)
        {
            AllowCoolDown();
            _logger.LogInfo($"{ToString()}, MoveToLimitSwitch direction={(direction ? "standard-axis" : "invert-axis"),5} vel={velocity} acc={acceleration} wait={wait,5}");
            ResetWaitHandle();
            // The command reports only whether the run started. Reaching the switch is signalled
            // later by the instrument's events.
            var result = StartMotorLimitSwitchMove((float)velocity, (float)acceleration, direction);
            if (result != InstrumentInterface.MotorLimitswitchMoveData.eMotorLimitsMoveResult.eMOTOR_LIMITSWITCH_MOVE_COMMAND_ERROR_SUCCESS)
            {
                SignalWaitHandleOnErrorExcept(result, InstrumentInterface.MotorLimitswitchMoveData.eMotorLimitsMoveResult.eMOTOR_LIMITSWITCH_MOVE_COMMAND_ERROR_MOVE_IN_PROGRESS);
                throw new TeldedexMotorErrorExHelper<InstrumentInterface.MotorLimitswitchMoveData.eMotorLimitsMoveResult>(this).CreateException(result, new global::Flash.Driver.Motor.ErrorMessage.LimitSwitchMoveErrorMessage());
            }

            if (wait)
            {
                Wait();
            }
        }

        /// <summary>
        /// invertVelocity negates the default velocity. For example, a default of 500 steps/s is
        /// sent as -500, while direction still picks the axis target.
        /// </summary>
        public void MoveToLimitSwitch(bool direction, bool invertVelocity, bool wait)
        {
            _logger.LogInfo(this + ", MoveToLimitSwitch vel=default acc=default");
            // The velocity sign here is independent of direction, so all four combinations can be
            // requested.
            MoveToLimitSwitch(direction, invertVelocity ? -DefaultVelocityN : DefaultVelocityN, DefaultAccelerationN, wait);
        }

        /// <summary>
        /// Starts a move toward targetPosition that the instrument validates against the limit
        /// switch. iterationToError is passed through as the move's iterationsToError count.
        /// </summary>
        public void MoveToLimitSwitchValidated(double targetPosition, bool direction, double velocity, double acceleration, byte iterationToError, bool wait)
        {
            AllowCoolDown();
            _logger.LogInfo($"{ToString()}, MoveToLimitSwitchValidated pos={targetPosition:F3} direction={(direction ? "standard-axis" : "inverted"),5} vel={velocity} acc={acceleration} wait={wait,5}");
            ResetWaitHandle();
            var result = StartMotorValidatedMove((float)targetPosition, (float)velocity, (float)acceleration, direction, iterationToError);
            if (result != InstrumentInterface.MotorValidatedMoveData.eMotorValidateMoveResultCode.eMOTOR_RESULT_VALIDATED_MOVE_COMMAND_SUCCESS)
            {
                // Same rule as SignalWaitHandleOnErrorExcept, written inline: only the "success,
                // move in progress" code leaves the handle reset for the running motion, and every
                // other failure sets it before throwing.
                if (result != InstrumentInterface.MotorValidatedMoveData.eMotorValidateMoveResultCode.eMOTOR_RESULT_VALIDATED_MOVE_COMMAND_SUCCESS_MOVE_IN_PROGRESS)
                    SignalWaitHandle();
                throw new TeldedexMotorErrorExHelper<InstrumentInterface.MotorValidatedMoveData.eMotorValidateMoveResultCode>(this).CreateException(result, new global::Flash.Driver.Motor.ErrorMessage.ValidatedMoveErrorMessage());
            }

            if (wait)
            {
                Wait();
            }
        }

        public void MoveToLimitSwitchValidated(double targetPosition, bool direction, byte iterationToError, bool wait)
        {
            _logger.LogInfo(this + ", MoveToLimitSwitchValidated vel=default acc=default");
            MoveToLimitSwitchValidated(targetPosition, direction, DefaultVelocityN, DefaultAccelerationN, iterationToError, wait);
        }

        /// <summary>
        /// The distance is sent as a step count relative to where the motor stands, with no
        /// position read on this side.
        /// </summary>
        public void MoveUnconditional(double distance, double velocity, double acceleration, bool wait)
        {
            AllowCoolDown();
            _logger.LogInfo($"{ToString()}, MoveUnconditional offset={distance,7:F2} vel={velocity,7:F2} acc={acceleration,7:F2} wait={wait,5}");
            ResetWaitHandle();
            // The position-based MoveRelative instead converts to an absolute target; this command
            // passes the raw distance to the instrument.
            var result = StartMotorUnconditionalMove((float)distance, (float)velocity, (float)acceleration);
            if (result != InstrumentInterface.MotorUnconditionalMoveData.eMotorUnconditionalMoveResult.eMOTOR_UNCONDITIONAL_MOVE_COMMAND_ERROR_SUCCESS)
            {
                SignalWaitHandleOnErrorExcept(result, InstrumentInterface.MotorUnconditionalMoveData.eMotorUnconditionalMoveResult.eMOTOR_UNCONDITIONAL_MOVE_COMMAND_ERROR_MOVE_IN_PROGRESS);
                throw new TeldedexMotorErrorExHelper<
                    InstrumentInterface.MotorUnconditionalMoveData.eMotorUnconditionalMoveResult>(this).CreateException(
                    result, new global::Flash.Driver.Motor.ErrorMessage.UnconditionalMoveErrorMessage());
            }

            if (wait)
            {
                Wait();
            }
        }

        /// <summary>
        /// The address is narrowed to a byte before sending, so only values 0–255 are addressed as
        /// given; 300, for example, becomes 44. Failure codes go through ThrowCommonDeviceError
        /// before the value is returned.
        /// </summary>
        public uint ReadDriverRegister(int address)
        {
            _logger.LogInfo($"{ToString()}, ReadDriverRegister REQ address={address}");
            // This resolves to the private overload with the out parameter, not back to this
            // method.
            var result = ReadDriverRegister((byte)address, out var value);
            ThrowCommonDeviceError(result, "Unable to read driver register");
            _logger.LogInfo($"{ToString()}, ReadDriverRegister RES value={value}");
            return value;
        }

        /// <summary>
        /// The device is reset first, then the new setting is stored, then it is written. The store
        /// must come before Initialize, because Initialize reads every value through _setting.
        /// </summary>
        public void Reconfigure(MotorSetting newSetting)
        {
            // This is the only place outside Initialize(true) where ResetDevice is called;
            // Initialize(false) below then skips a second reset.
            ResetDevice();
            _setting = newSetting;
            Initialize(false);
        }

        /// <summary>
        /// Delegates to the base RestartDevice. No motor state here, including Homed and the wait
        /// handle, is changed.
        /// </summary>
        public void Restart()
        {
            _logger.LogInfo(this + ", Restart");
            RestartDevice();
        }

        /// <summary>
        /// Only sets the wait handle, so threads blocked in Wait are released. It sends no command
        /// to the motor.
        /// </summary>
        public void Shutdown()
        {
            _logger.LogInfo(this + ", Shutdown");
            SignalWaitHandle();
        }

        /// <summary>
        /// Only SUCCESS sets the handle here. The completion event may set it too, which is
        /// harmless for a manual-reset event.
        /// </summary>
        public void Stop()
        {
            _logger.LogInfo(this + ", Stop");
            var result = AbortMotorMove();
            switch (result)
            {
                case InstrumentInterface.AbortMotorMoveData.eAbortMotorMove.eABORT_MOVE_COMMAND_SUCCESS:
                    SignalWaitHandle();
                    break;
                // An ERROR result is taken to mean the motor had already stopped. The call returns
                // without setting the handle, because the earlier completion event did so.
                case InstrumentInterface.AbortMotorMoveData.eAbortMotorMove.eABORT_MOVE_COMMAND_ERROR:
                    _logger.LogInfo($"{ToString()}, Stop was commanded while the motor was no longer moving, ignoring the error");
                    break;
                // Any other abort result is turned into an exception.
                default:
                    throw new TeldedexMotorErrorExHelper<InstrumentInterface.AbortMotorMoveData.eAbortMotorMove>(this).CreateException(result, new global::Flash.Driver.Motor.ErrorMessage.AbortMoveErrorMessage());
            }
        }

        /// <summary>
        /// Waits with no timeout, so it returns only when a completion, home, error, Stop, Shutdown
        /// or failed-start path sets the handle.
        /// </summary>
        public void Wait()
        {
            _logger.LogInfo(this + ", Wait");
            Wait(-1);
        }

        /// <summary>
        /// timeout is in milliseconds, and -1 means no limit, as WaitHandle.WaitOne defines.
        /// Returns true when the handle was set and false on timeout.
        /// </summary>
        public bool Wait(int timeout)
        {
            // Only the log text depends on this; the value is still passed unchanged to WaitOne.
            var t = timeout == -1 ? "indefinitely" : $"{timeout}ms";
            _logger.LogInfo(this + ", Wait REQ timeout=" + t);
            // A manual-reset event stays set once set, so repeated waits after completion return
            // true immediately until the next move resets it.
            var status = _motorWaitHandle.WaitOne(timeout);
            _logger.LogInfo(this + ", Wait RES value=" + (status ? "True (signaled)" : "False (timed-out)"));
            // After a timeout the live position is logged only when homed. This triggers a further
            // device query, whose failure would throw from here.
            if (!status && Homed)
            {
                _logger.LogInfo($"{ToString()}, Last position before timed-out: {Position}");
            }

            return status;
        }

        /// <summary>
        /// As with reading, only the low eight bits of address are sent. A non-success result goes
        /// to ThrowCommonDeviceError.
        /// </summary>
        public void WriteDriverRegister(int address, uint value)
        {
            _logger.LogInfo($"{ToString()}, WriteDriverRegister address={address}, value={value}");
            var result = WriteDriverRegister((byte)address, value);
            ThrowCommonDeviceError(result, "Unable to write to driver register");
        }

        /// <summary>
        /// All the private command wrappers follow this shape: build a struct for DeviceID, call
        /// the instrument through InstrumentFunctionCall, then read the result from the same
        /// struct.
        /// </summary>
        private InstrumentInterface.AbortMotorMoveData.eAbortMotorMove AbortMotorMove()
        {
            var abortMoveData = new InstrumentInterface.AbortMotorMoveData(DeviceID);
            _logger.LogDebug($"TeldedexInstrument, AbortMotorMove REQ dev={abortMoveData.deviceID}");
            // The lambda captures the local struct variable, so values the instrument writes
            // through ref land in abortMoveData and are visible on the next line.
            InstrumentFunctionCall(() => _instFunction.AbortMotorMove(ref abortMoveData), "AbortMotorMove");
            _logger.LogDebug($"TeldedexInstrument, AbortMotorMove RES dev={abortMoveData.deviceID} rtnCode={abortMoveData.ResultCode}");
            return abortMoveData.ResultCode;
        }

        /// <summary>
        /// Blocks the calling thread when a temperature warning was seen within CooldownDuration
        /// seconds. Every move except MoveForce calls it before resetting the wait handle.
        /// </summary>
        private void AllowCoolDown()
        {
            var cooldownDuration = TimeSpan.FromSeconds(_setting.CooldownDuration);
            // Time elapsed since the last warning stop. Before any warning this spans back to
            // DateTime.MinValue and so exceeds any cooldown.
            var lastStopWithTemperatureWarning = DateTime.UtcNow - _lastStopWithTempWarning;
            // Strictly greater: when the elapsed time equals the cooldown exactly, the code still
            // falls through and sleeps a duration of zero.
            if (lastStopWithTemperatureWarning > cooldownDuration)
            {
                return;
            }

            // Only the remaining part of the cooldown is waited. For example, a 30 s cooldown with
            // a warning 12 s ago gives an 18 s wait.
            var waitDuration = cooldownDuration - lastStopWithTemperatureWarning;
            _logger.LogInfo($"{ToString()}, {InstrumentInterface.eMotorStatus.eMOTOR_STATUS_TEMPERATURE_WARNING} was detected in the past {lastStopWithTemperatureWarning.TotalSeconds} seconds");
            _logger.LogInfo($"{ToString()}, Waiting the motor to cooldown for {waitDuration.TotalSeconds:F0} seconds before executing the next move command");
            // The sleep is on the caller's thread, so the move command that called this is delayed
            // by the full remaining time.
            Thread.Sleep((int)waitDuration.TotalMilliseconds);
            _logger.LogInfo($"{ToString()}, Waiting period for motor to cooldown has elapsed, resuming move command..");
        }

        /// <summary>
        /// Returns the raw result code; ClearFaults decides which codes are ignored and which are
        /// reported.
        /// </summary>
        private InstrumentInterface.eResultCode ClearMotorFaults()
        {
            var clearFaultData = new InstrumentInterface.ClearFaultData(DeviceID);
            _logger.LogDebug($"TeldedexInstrument, ClearMotorFaults REQ dev={clearFaultData.deviceID}");
            InstrumentFunctionCall(() => _instFunction.ClearMotorFaults(ref clearFaultData), "ClearMotorFaults");
            _logger.LogDebug($"TeldedexInstrument, ClearMotorFaults RES dev={clearFaultData.deviceID} rtnCode={clearFaultData.result}");
            return clearFaultData.result;
        }

        /// <summary>
        /// Serves both limits from the cache and refreshes both together when either is missing. If
        /// the configuration read throws, the cache stays empty and the next call tries again.
        /// </summary>
        private void GetLimits(out short lowerLimit, out short upperLimit)
        {
            if (!_lowerLimit.HasValue || !_upperLimit.HasValue)
            {
                var rawData = GetMotorConfiguration();
                _lowerLimit = rawData.lowerMotLimit_stp;
                _upperLimit = rawData.upperMotLimit_stp;
            }

            // Both cached values are set at this point, because the branch above filled them or
            // they were filled before.
            lowerLimit = _lowerLimit.Value;
            upperLimit = _upperLimit.Value;
        }

        /// <summary>
        /// Low-level read that returns the result code and hands the filled struct out, even on
        /// failure, for the caller to inspect.
        /// </summary>
        private InstrumentInterface.GetMotorConfigurationData.eMotorConfigResultCode GetMotorConfiguration(out InstrumentInterface.GetMotorConfigurationData exportedData)
        {
            var data = new InstrumentInterface.GetMotorConfigurationData(DeviceID);
            _logger.LogDebug($"TeldedexInstrument, GetMotorConfiguration REQ dev={data.deviceID}");
            InstrumentFunctionCall(() => _instFunction.GetMotorConfiguration(ref data), "GetMotorConfiguration");
            _logger.LogDebug($"TeldedexInstrument, GetMotorConfiguration RES dev={data.deviceID} rtnCode={data.ResultCode} lowLimit={data.lowerMotLimit_stp} uprLimit={data.upperMotLimit_stp} trvlCur={data.travelCurrent_A} holdCur={data.holdCurrent_A} " +
                $"flags={data.motorFlags} microSteps={data.microStepPerStep} homeOffset={data.homeOffset_stp} sg_upper={data.upperVelocityThrs_stpsec} sg_lower={data.lowerVelocityThrs_stpsec} sg_tuning={data.sgThrs}");
            // The struct is copied out after the call, so the caller gets the values the
            // instrument wrote.
            exportedData = data;
            return data.ResultCode;
        }

        /// <summary>
        /// Throwing wrapper: any result other than success becomes an exception, and the
        /// configuration is logged in readable form.
        /// </summary>
        private InstrumentInterface.GetMotorConfigurationData GetMotorConfiguration()
        {
            _logger.LogInfo(this + ", GetMotorConfiguration REQ");
            var result = GetMotorConfiguration(out var motorConfiguration);
            // Initialize and the limit setters rely on this throwing, so they never act on
            // configuration data from a failed read.
            if (result != InstrumentInterface.GetMotorConfigurationData.eMotorConfigResultCode.eRESULT_CODE_SUCCESS)
            {
                throw new TeldedexMotorErrorExHelper<InstrumentInterface.GetMotorConfigurationData.eMotorConfigResultCode>(this)
                    .CreateException(result, new global::Flash.Driver.Motor.ErrorMessage.GetMotorConfigurationErrorMessage());
            }

            _logger.LogInfo($"{ToString()}, GetMotorConfiguration RES travel_current={motorConfiguration.travelCurrent_A} " +
                $"hold_current={motorConfiguration.holdCurrent_A} upper_limit={motorConfiguration.upperMotLimit_stp} " +
                $"lower_limit={motorConfiguration.lowerMotLimit_stp} microstep={motorConfiguration.microStepPerStep} " +
                $"home_offset={motorConfiguration.homeOffset_stp} flag={(byte)motorConfiguration.motorFlags:X2}");
            return motorConfiguration;
        }

        /// <summary>
        /// Reuses the status query and discards the status part, keeping only the error bits.
        /// </summary>
        private InstrumentInterface.eMotorError GetMotorError()
        {
            _logger.LogInfo(this + ", GetMotorError REQ");
            var result = this.GetMotorStatus(out _, out var motorError);
            this.ThrowCommonDeviceError(result, "Unable to get motor error");
            _logger.LogInfo($"{ToString()}, GetMotorError RES value=0x{(uint)motorError:X8}");
            return motorError;
        }

        /// <summary>
        /// Always uses the stepper count and ignores any encoder. The home-completed handler uses
        /// it so the step position is recorded next to the encoder position.
        /// </summary>
        private float GetMotorNativePosition()
        {
            var result = GetMotorPosition(out var position, false);
            if (result != InstrumentInterface.GetMotorPositionData.eGetMotorPositionResultCode.eRESULT_CODE_SUCCESS)
            {
                throw new TeldedexExceptionHelper<InstrumentInterface.GetMotorPositionData.eGetMotorPositionResultCode>(this)
                    .CreateException(result, new global::Flash.Driver.Motor.ErrorMessage.GetMotorPositionErrorMessage());
            }

            return position;
        }

        /// <summary>
        /// hasEncoder selects the measurement method: true reads the encoder, false the stepper
        /// count. The position returned is the struct's ActPos_stp.
        /// </summary>
        private InstrumentInterface.GetMotorPositionData.eGetMotorPositionResultCode GetMotorPosition(out float position, bool hasEncoder)
        {
            var positionData = new InstrumentInterface.GetMotorPositionData(DeviceID)
            {
                MeasurementMethod = hasEncoder
                    ? InstrumentInterface.GetMotorPositionData.eMeasurementMethod.eMEASUREMENT_METHOD_ENCODER
                    : InstrumentInterface.GetMotorPositionData.eMeasurementMethod.eMEASUREMENT_METHOD_STEPPER
            };
            _logger.LogDebug($"TeldedexInstrument, GetMotorPosition REQ dev={positionData.deviceID} method={positionData.MeasurementMethod}");
            InstrumentFunctionCall(() => _instFunction.GetMotorPosition(ref positionData), "GetMotorPosition");
            _logger.LogDebug($"TeldedexInstrument, GetMotorPosition RES dev={positionData.deviceID} rtnCode={positionData.ResultCode} pos={positionData.ActPos_stp}");
            position = positionData.ActPos_stp;
            return positionData.ResultCode;
        }

        /// <summary>
        /// Chooses the method from the settings. Position and MoveRelative use this, so with an
        /// encoder configured they report encoder-based positions.
        /// </summary>
        private float GetMotorPosition()
        {
            var result = GetMotorPosition(out var position, HasEncoder);
            if (result != InstrumentInterface.GetMotorPositionData.eGetMotorPositionResultCode.eRESULT_CODE_SUCCESS)
            {
                throw new TeldedexExceptionHelper<InstrumentInterface.GetMotorPositionData.eGetMotorPositionResultCode>(this)
                    .CreateException(result, new global::Flash.Driver.Motor.ErrorMessage.GetMotorPositionErrorMessage());
            }

            return position;
        }

        /// <summary>
        /// Returns the status bits for IsMoving. A non-success result is passed to
        /// ThrowCommonDeviceError before the status is returned.
        /// </summary>
        private InstrumentInterface.eMotorStatus GetMotorStatus()
        {
            _logger.LogInfo(this + ", GetMotorStatus REQ");
            var result = GetMotorStatus(out var status, out _);
            ThrowCommonDeviceError(result, "Unable to get motor status");
            _logger.LogInfo($"{ToString()}, GetMotorStatus RES value=0x{(ushort)status:X4}");
            return status;
        }

        /// <summary>
        /// Sends the homing current from settings together with the velocity and acceleration given
        /// by the caller, all in step-based units.
        /// </summary>
        private InstrumentInterface.eMotorHomeResult HomeMotor(float velocity, float acceleration, float homingCurrent)
        {
            var homeData = new InstrumentInterface.HomeMotorData(DeviceID)
            {
                homing_current_A = homingCurrent,
                acceleration_stp_per_squareSec = acceleration,
                velocity_stpsec = velocity
            };
            _logger.LogDebug($"TeldedexInstrument, HomeMotor REQ dev={homeData.deviceID} cur={homeData.homing_current_A} vel={homeData.velocity_stpsec} accl={homeData.acceleration_stp_per_squareSec}");
            InstrumentFunctionCall(() => _instFunction.HomeMotor(ref homeData), "HomeMotor");
            _logger.LogDebug($"TeldedexInstrument, HomeMotor RES dev={homeData.deviceID} rtnCode={homeData.ResultCode}");
            return homeData.ResultCode;
        }

        /// <summary>
        /// Writes the full configuration from settings, optionally after a device reset. It then
        /// sets up the encoder, reads the configuration back and switches on external power if
        /// configured. Any step that fails throws, so later steps do not run.
        /// </summary>
        private void Initialize(bool includeReset)
        {
            _logger.LogInfo($"{ToString()}, Initialize includeReset={includeReset}");
            // Only the public Initialize() passes true; OnDeviceStart and Reconfigure pass false.
            if (includeReset)
            {
                ResetDevice();
            }

            // Every field comes from _setting, so the device configuration is replaced completely
            // rather than merged, unlike the limit setters.
            var motorConfiguration = new InstrumentInterface.SetMotorConfigurationData(DeviceID)
            {
                travelCurrent_A = TravelCurrent,
                holdCurrent_A = HoldCurrent,
                upperMotLimit_stp = UpperLimitStep,
                lowerMotLimit_stp = LowerLimitStep,
                microStepPerStep = MicroStepPerStep,
                homeOffset_stp = HomeOffset,
                motorFlags = (InstrumentInterface.SetMotorConfigurationData.eMotorFlags)MotorFlags,
                upperVelocityThrs_stpsec = StallGuardSetting.UpperVelocityStep,
                lowerVelocityThrs_stpsec = StallGuardSetting.LowerVelocityStep,
                sgThrs = StallGuardSetting.Tuning
            };
            // A rejected configuration throws here, before the cache is cleared or the encoder is
            // touched.
            var result = SetMotorConfiguration(motorConfiguration);
            if (result != InstrumentInterface.SetMotorConfigurationData.eMotorConfigResultCode.eRESULT_CODE_SUCCESS)
            {
                throw new TeldedexMotorErrorExHelper<InstrumentInterface.SetMotorConfigurationData.eMotorConfigResultCode>(this)
                    .CreateException(result, new global::Flash.Driver.Motor.ErrorMessage.SetMotorConfigurationErrorMessage());
            }

            // The limit cache is cleared only after a successful write, so the next MaxTravel or
            // MinTravel read fetches the values just written.
            _lowerLimit = null;
            _upperLimit = null;

            // EncoderCountPerStep and EncoderFlag dereference the encoder setting, so they are
            // read only inside this check.
            if (HasEncoder)
            {
                var r = SetEncoderConfiguration(EncoderCountPerStep, EncoderFlag);
                if (r != InstrumentInterface.EncoderConfigurationData.eEncoderConfigResultCode.eRESULT_CODE_SUCCESS)
                {
                    throw new TeldedexMotorErrorExHelper<InstrumentInterface.EncoderConfigurationData.eEncoderConfigResultCode>(this)
                        .CreateException(r, new global::Flash.Driver.Motor.ErrorMessage.SetEncoderErrorMessage());
                }
            }
            else
            {
                _logger.LogInfo($"{ToString()}, motor configuration has no encoder setting, skipping SetEncoderConfiguration");
            }

            // A fixed 200 ms pause sits between configuring and reading the configuration back.
            Thread.Sleep(200);
            // The result is discarded. The call still logs the read-back values and throws if the
            // read fails.
            GetMotorConfiguration();
            // Digital power output is switched on only when the setting asks for it. Nothing here
            // switches it off when the setting is false.
            if (EnableExternalPower)
            {
                SetDigitalPowerOutput(true);
            }
            _logger.LogInfo($"{ToString()}, Initialize OK");
        }

        /// <summary>
        /// True only when every bit of flag is present in status. For example, status 0b0110 with
        /// flag 0b0010 is set, but with flag 0b1010 it is not. A flag with no bits always counts as
        /// set.
        /// </summary>
        private bool IsFlagSet(ushort status, InstrumentInterface.eMotorStatus flag)
        {
            return ((int)flag & status) == (int)flag;
        }

        /// <summary>
        /// Same all-bits test for error values. OnInstFunctionMotorEvent uses it to log each error
        /// contained in a combined value.
        /// </summary>
        private bool IsFlagSet(uint error, InstrumentInterface.eMotorError flag)
        {
            return ((uint)flag & error) == (uint)flag;
        }

        /// <summary>
        /// True when any one of the four flags is fully present. Each flag is tested on its own, so
        /// combined status values still count as moving.
        /// </summary>
        private bool IsMovingFlagSet(InstrumentInterface.eMotorStatus status)
        {
            var result = IsFlagSet((ushort)status, InstrumentInterface.eMotorStatus.eMOTOR_STATUS_MOVE_IN_PROGRESS) ||
                         IsFlagSet((ushort)status, InstrumentInterface.eMotorStatus.eMOTOR_STATUS_REFERENCING_RUN_SLOW_RUNNIG) ||
                         IsFlagSet((ushort)status, InstrumentInterface.eMotorStatus.eMOTOR_STATUS_REFERENCING_RUN_BEFORE_SWTICH_RUNNING) ||
#pragma warning disable CS0618 // Type or member is obsolete
                         IsFlagSet((ushort)status, InstrumentInterface.eMotorStatus.eMOTOR_STATUS_MOTOR_MOVE_ACTIVE); //Used only for production tester compatibility, replaced by MOVE_IN_PROGRESS
#pragma warning restore CS0618 // Type or member is obsolete

            return result;
        }

        /// <summary>
        /// Turns a single error flag into the sentence logged by the motor-event handler.
        /// </summary>
        private string MotorErrorString(InstrumentInterface.eMotorError error)
        {
            switch (error)
            {
                case InstrumentInterface.eMotorError.eMOTOR_ERROR_GENERAL:
                    return "a generic error has occurred.";
                case InstrumentInterface.eMotorError.eMOTOR_ERROR_LIMIT_NEG:
                    return "the motor ran into the lower limit switch.";
                case InstrumentInterface.eMotorError.eMOTOR_ERROR_LIMIT_POS:
                    return "the motor ran into the upper limit switch.";
                case InstrumentInterface.eMotorError.eMOTOR_ERROR_EXCEEDING_TRACKING_LIMIT_IDLE:
                    return "the position error has exceeded the maximum tracking limit while the motor was idle.";
                case InstrumentInterface.eMotorError.eMOTOR_ERROR_EXCEEDING_TRACKING_LIMIT_MOVING:
                    return "the position error has exceeded the maximum tracking limit while the motor was moving.";
                case InstrumentInterface.eMotorError.eMOTOR_ERROR_ENCODER_LOST:
                    return "the encoder likely has stopped counting. An error found while reading encoder signals.";
                case InstrumentInterface.eMotorError.eMOTOR_ERROR_NOT_INIT:
                    return "the motor was not initialized";
                case InstrumentInterface.eMotorError.eMOTOR_ERROR_TEMPERATURE_TOO_HIGH:
                    return "the motor has exceeded the maximum safe temperature";
                case InstrumentInterface.eMotorError.eMOTOR_ERROR_PERSISTENT_STALL:
                    return "the motor is unable to move and has stopped rotating";
                case InstrumentInterface.eMotorError.eMOTOR_ERROR_DRIVER_COMMUNICATION_TIMEOUT:
                    return "the motor encountered driver communication issue";
                case InstrumentInterface.eMotorError.eMOTOR_ERROR_TIMEOUT:
                    return "the motor movement timed-out";
                case InstrumentInterface.eMotorError.eMOTOR_ERROR_FORCE_NOT_REACHED:
                    return "the requested target force was not reached";
                case InstrumentInterface.eMotorError.eMOTOR_ERROR_LIMIT_NOT_REACHED:
                    return "the limit switch was not activated on target position";
                case InstrumentInterface.eMotorError.eMOTOR_ERROR_THRESHOLD_REACHED:
                    return "the motor force has exceeded threshold on approach pressure movement";
                // Values not listed, including combined flags and values outside the list, throw
                // ArgumentOutOfRangeException.
                default:
                    throw new ArgumentOutOfRangeException(nameof(error), error, null);
            }
        }

        /// <summary>
        /// Raised by the instrument when a home finishes. It releases waiters, marks the motor
        /// homed, notifies listeners and records the home result in the diagnostic info.
        /// </summary>
        private void OnInstFunctionHomeCompleted(InstrumentInterface.HomeCompletedData data)
        {
            // Events for other devices share this callback and are ignored.
            if (data.deviceID != DeviceID)
            {
                return;
            }

            // The handle is set before Homed becomes true and before the diagnostics are filled in
            // below.
            SignalWaitHandle();
            Homed = true;

            _logger.LogDebug($"TeldedexInstrument, OnHomeCompleted EVT dev={data.deviceID} pos={data.motorPostition} flagPos={data.flagPosition}");
            _logger.LogInfo($"{ToString()}, Received HomeCompleted event, flag: {data.flagPosition,7:F2}, pos: {data.motorPostition,7:F2}");

            // HomeDone comes before PositionChanged, and both come before the diagnostic fields
            // are updated.
            if (HomeDone != null)
            {
                _logger.LogInfo($"{ToString()}, Invoking HomeDone event");
                HomeDone();
            }

            if (PositionChanged != null)
            {
                _logger.LogInfo($"{ToString()}, Invoking PositionChanged event");
                PositionChanged(data.motorPostition);
            }

            // Flag and motor positions come from the event data. The two position-after-home
            // values below are read live from the device.
            _diagnosticInfo.HomeFlagPosition = data.flagPosition;
            _diagnosticInfo.HomePosition = data.motorPostition;
            // This device query runs inside the event callback, and a failed read throws out of
            // the handler before HomeStatus is set to "OK".
            _diagnosticInfo.PositionAfterHome = GetMotorNativePosition();
            // Without an encoder there is no separate encoder reading, so NaN marks the field as
            // not applicable.
            _diagnosticInfo.EncoderPositionAfterHome = HasEncoder ? Position : double.NaN;
            _diagnosticInfo.HomeStatus = "OK";
        }

        /// <summary>
        /// Raised when any motion ends. It records a temperature warning for the cooldown logic,
        /// releases waiters and reports the final position.
        /// </summary>
        private void OnInstFunctionMotionCompleted(InstrumentInterface.MotionCompletedData data)
        {
            if (data.deviceID != DeviceID)
            {
                return;
            }

            // The timestamp is stored before the handle is set, so a move started by a released
            // waiter already sees it in AllowCoolDown.
            if (IsFlagSet((ushort)data.motorStatus, InstrumentInterface.eMotorStatus.eMOTOR_STATUS_TEMPERATURE_WARNING))
            {
                _lastStopWithTempWarning = DateTime.UtcNow;
            }

            // Set for every completed motion, whatever the status, so Wait returns even when the
            // move ended abnormally.
            SignalWaitHandle();

            _logger.LogDebug($"TeldedexInstrument, OnMotionCompleted EVT dev={data.deviceID} status={data.motorStatus} pos={data.FinalPosition}");
            _logger.LogInfo($"{ToString()}, Received MotionCompleted event, flag: {data.motorStatus}, pos: {data.FinalPosition,7:F2}");

            // The null check decides whether the invocation is logged; the ?.Invoke below then
            // raises the event.
            if (MotionStopped != null)
            {
                _logger.LogInfo($"{ToString()}, Invoking MotionStopped event");
                MotionStopped?.Invoke();
            }

            if (PositionChanged != null)
            {
                _logger.LogInfo($"{ToString()}, Invoking PositionChanged event");
                PositionChanged?.Invoke(data.FinalPosition);
            }
        }

        /// <summary>
        /// Only forwards the start notice to MotionStarted listeners; no state here changes.
        /// </summary>
        private void OnInstFunctionMotionStarted(InstrumentInterface.DeviceData data)
        {
            if (data.deviceID != DeviceID)
            {
                return;
            }

            _logger.LogDebug($"TeldedexInstrument, OnMotionStarted EVT dev={data.deviceID}");

            if (MotionStarted != null)
            {
                _logger.LogInfo($"{ToString()}, Invoking MotionStarted event");
                MotionStarted();
            }
        }

        /// <summary>
        /// Receives error and status bits from the instrument. It updates Homed, logs every
        /// contained error, raises one mapped MotorErrorCode and finally sets the wait handle.
        /// </summary>
        private void OnInstFunctionMotorEvent(InstrumentInterface.MotorEventData data)
        {
            if (data.deviceID != DeviceID)
            {
                return;
            }

            _logger.LogDebug($"TeldedexInstrument, OnMotorError EVT dev={data.deviceID} status={data.motorStatus} err={data.motorError}");

            // Homed follows the TO_POSITIVE_SIDE status bit: false when it is set, true otherwise.
            // This is independent of any home command in progress.
            Homed = !IsFlagSet((ushort) data.motorStatus, InstrumentInterface.eMotorStatus.eMOTOR_STATUS_TO_POSITIVE_SIDE);

            // Log the specific errors
            var errorCode = data.motorError;
            _logger.LogInfo($"{ToString()}, Received motor error event: (0x{(uint)errorCode:X})");
            // With NO_ERROR nothing is logged per flag, but a MotorErrorCode is still mapped and
            // raised below.
            if (errorCode != InstrumentInterface.eMotorError.eMOTOR_ERROR_NO_ERROR)
            {
                // Walks every declared error value and logs each one whose bits are all contained
                // in the incoming error.
                var errors = ((InstrumentInterface.eMotorError[])Enum.GetValues(typeof(InstrumentInterface.eMotorError))).Cast<InstrumentInterface.eMotorError>();
                foreach (var error in errors)
                {
                    // IsFlagSet requires every bit of the declared value, so a combined incoming
                    // value produces one warning per contained flag.
                    if (error == InstrumentInterface.eMotorError.eMOTOR_ERROR_NO_ERROR || !IsFlagSet((uint)errorCode, error))
                    {
                        continue;
                    }

                    _logger.LogWarn($"{ToString()}, Encountered motor error {error.ToString().ToUpperInvariant()}, {MotorErrorString(error)}");
                }
            }

            // Do the mapping to our motor error code
            if (!_motorErrorMapper.TryGetValue(errorCode, out var motorErrorCode))
            {
                // Fallback for combined values. For example, if LIMIT_NEG and ENCODER_LOST arrive
                // together, both NegativeLimit and EncoderLost match and the one with the lower
                // MotorErrorCode value wins. When nothing matches, General is used.
                motorErrorCode = _motorErrorMapper.Where(pair => errorCode.HasFlag(pair.Key)).Select(x => x.Value).OrderBy(e => e)
                             .FirstOrDefault(MotorErrorCode.General);
            }
            // The error event is raised before the handle is set, so listeners run before a
            // waiting thread resumes.
            RaiseMotorErrorOccurred(motorErrorCode);
            // Any motor event ends a wait, so a caller blocked in Wait returns after an error
            // instead of waiting for a completion that may never come.
            SignalWaitHandle();
        }

        /// <summary>
        /// Does nothing without subscribers; otherwise logs and raises the event on the calling
        /// thread.
        /// </summary>
        private void RaiseMotorErrorOccurred(MotorErrorCode error)
        {
            if (MotorErrorOccurred == null)
            {
                return;
            }
            _logger.LogInfo($"{ToString()}, Invoking MotorErrorOccurred event");
            MotorErrorOccurred(error);
        }

        /// <summary>
        /// Private overload that returns the result code and hands back the register value read.
        /// </summary>
        private InstrumentInterface.eResultCode ReadDriverRegister(int address,
            out uint value)
        {
            // The address parameter is an int here, and only its low byte is stored in the
            // request.
            var data = new InstrumentInterface.DriverRegisterData(DeviceID)
            {
                registerAddress = (byte)address
            };
            _logger.LogDebug($"TeldedexInstrument, ReadDriverRegister REQ dev={data.deviceID} regAddr={data.registerAddress}");
            InstrumentFunctionCall(() => _instFunction.ReadDriverRegister(ref data), "ReadDriverRegister");
            value = data.registerValue;
            _logger.LogDebug($"TeldedexInstrument, ReadDriverRegister RES dev={data.deviceID} rtnCode={data.ResultCode} regVal={data.registerValue}");
            return data.ResultCode;
        }

        /// <summary>
        /// Called before every move and home command so the next completion event can be waited
        /// for.
        /// </summary>
        private void ResetWaitHandle()
        {
            _logger.LogDebug(this + ", ResetWaitHandle");
            _motorWaitHandle.Reset();
        }

        /// <summary>
        /// Sends the encoder counts per step and flags. It is called only from Initialize, and only
        /// when the settings define an encoder.
        /// </summary>
        private InstrumentInterface.EncoderConfigurationData.eEncoderConfigResultCode SetEncoderConfiguration(float countPerStep, byte encoderFlag)
        {
            var data = new InstrumentInterface.EncoderConfigurationData(DeviceID)
            {
                EncoderCountsPerStep = countPerStep,
                Encoder_flags = (InstrumentInterface.EncoderConfigurationData.eEncoderConfigFlag)encoderFlag
            };
            _logger.LogDebug($"TeldedexInstrument, SetEncoderConfiguration REQ dev={data.deviceID} countPerStep={data.EncoderCountsPerStep} flags={data.Encoder_flags}");
            InstrumentFunctionCall(() => _instFunction.SetEncoderConfiguration(ref data), "SetEncoderConfiguration");
            _logger.LogDebug($"TeldedexInstrument, SetEncoderConfiguration RES dev={data.deviceID} rtnCode={data.ResultCode}");
            return data.ResultCode;
        }

        /// <summary>
        /// Read-modify-write: reads the current device configuration, which throws on failure, and
        /// sends it back with only the lower limit replaced. The other fields keep their device
        /// values rather than their setting values.
        /// </summary>
        private void SetLowerLimit(short lowerLimit)
        {
            var rawData = GetMotorConfiguration();
            // Every field from the read-back is copied explicitly. A field added to the
            // configuration struct would need adding here too, or it would be sent with its
            // default value.
            var motorConfiguration = new InstrumentInterface.SetMotorConfigurationData(DeviceID)
            {
                holdCurrent_A = rawData.holdCurrent_A,
                homeOffset_stp = rawData.homeOffset_stp,
                lowerMotLimit_stp = lowerLimit,
                microStepPerStep = rawData.microStepPerStep,
                motorFlags = rawData.motorFlags,
                travelCurrent_A = rawData.travelCurrent_A,
                upperMotLimit_stp = rawData.upperMotLimit_stp,
                upperVelocityThrs_stpsec = rawData.upperVelocityThrs_stpsec,
                lowerVelocityThrs_stpsec = rawData.lowerVelocityThrs_stpsec,
                sgThrs = rawData.sgThrs
            };
            var result = SetMotorConfiguration(motorConfiguration);

            if (result != InstrumentInterface.SetMotorConfigurationData.eMotorConfigResultCode.eRESULT_CODE_SUCCESS)
            {
                throw new TeldedexMotorErrorExHelper<InstrumentInterface.SetMotorConfigurationData.eMotorConfigResultCode>(this)
                    .CreateException(result, new global::Flash.Driver.Motor.ErrorMessage.SetMotorConfigurationErrorMessage());
            }

            _lowerLimit = lowerLimit;
        }

        /// <summary>
        /// Shared by Initialize and both limit setters; it sends the struct as given and returns
        /// the instrument's result code.
        /// </summary>
        private InstrumentInterface.SetMotorConfigurationData.eMotorConfigResultCode SetMotorConfiguration(InstrumentInterface.SetMotorConfigurationData motorConfig)
        {
            _logger.LogDebug($"TeldedexInstrument, SetMotorConfiguration REQ dev={motorConfig.deviceID} lowLimit={motorConfig.lowerMotLimit_stp} uprLimit={motorConfig.upperMotLimit_stp} trvlCur={motorConfig.travelCurrent_A} holdCur={motorConfig.holdCurrent_A} " +
                $"flags={motorConfig.motorFlags} microSteps={motorConfig.microStepPerStep} homeOffset={motorConfig.homeOffset_stp} sgLowerVel={motorConfig.lowerVelocityThrs_stpsec} sgUpperVel={motorConfig.upperVelocityThrs_stpsec} sgTuning={motorConfig.sgThrs}");
            // motorConfig is a by-value parameter captured by the lambda, so the instrument's ref
            // writes update that copy, from which ResultCode is read below.
            InstrumentFunctionCall(() => _instFunction.SetMotorConfiguration(ref motorConfig), "SetMotorConfiguration");
            _logger.LogDebug($"TeldedexInstrument, SetMotorConfiguration RES dev={motorConfig.deviceID} rtnCode={motorConfig.ResultCode}");
            return motorConfig.ResultCode;
        }

        /// <summary>
        /// Same read-modify-write as SetLowerLimit, with only the upper limit replaced.
        /// </summary>
        private void SetUpperLimit(short upperLimit)
        {
            var rawData = GetMotorConfiguration();
            var motorConfiguration = new InstrumentInterface.SetMotorConfigurationData(DeviceID)
            {
                holdCurrent_A = rawData.holdCurrent_A,
                homeOffset_stp = rawData.homeOffset_stp,
                lowerMotLimit_stp = rawData.lowerMotLimit_stp,
                microStepPerStep = rawData.microStepPerStep,
                motorFlags = rawData.motorFlags,
                travelCurrent_A = rawData.travelCurrent_A,
                upperMotLimit_stp = upperLimit,
                upperVelocityThrs_stpsec = rawData.upperVelocityThrs_stpsec,
                lowerVelocityThrs_stpsec = rawData.lowerVelocityThrs_stpsec,
                sgThrs = rawData.sgThrs
            };
            var result = SetMotorConfiguration(motorConfiguration);

            if (result != InstrumentInterface.SetMotorConfigurationData.eMotorConfigResultCode.eRESULT_CODE_SUCCESS)
            {
                throw new TeldedexMotorErrorExHelper<InstrumentInterface.SetMotorConfigurationData.eMotorConfigResultCode>(this)
                    .CreateException(result, new global::Flash.Driver.Motor.ErrorMessage.SetMotorConfigurationErrorMessage());
            }

            _upperLimit = upperLimit;
        }

        /// <summary>
        /// Releases every thread blocked in Wait, and the handle stays set until the next
        /// ResetWaitHandle.
        /// </summary>
        private void SignalWaitHandle()
        {
            _logger.LogDebug(this + ", SignalWaitHandle");
            _motorWaitHandle.Set();
        }

        /// <summary>
        /// Sets the handle for any failure except the one code that means a motion is already
        /// running. In that case waiters stay blocked until that motion's completion event arrives.
        /// </summary>
        private void SignalWaitHandleOnErrorExcept<TMoveResult>(TMoveResult err, TMoveResult exception)
            where TMoveResult : struct
        {
            // The enum values are compared by value through Equals, so this works for every move's
            // result type.
            if (!err.Equals(exception))
            {
                SignalWaitHandle();
            }
        }

        /// <summary>
        /// The check on adc runs before anything is sent. Only ADC0 to ADC3 are filled from the
        /// array; further entries are ignored.
        /// </summary>
        private InstrumentInterface.MotorForceMoveData.eMotorForceMoveResult StartMotorForceMove(ushort targetForce, float approachVelocity, float velocity, float acceleration, float stepWidth, byte hysteresis, byte iteration, float adjustment, byte[] adcValues)
        {
            // Length is read from the array, so a null array fails with the runtime's own
            // exception rather than this ArgumentException.
            if (adcValues.Length < 4)
                throw new ArgumentException("Parameter ADC values must be an array of min length 4");
            // The caller's velocity goes to the force-control velocity, and the approach velocity
            // is a separate field.
            var moveData = new InstrumentInterface.MotorForceMoveData(DeviceID)
            {
                targetForce_newton = targetForce,
                approachVelocity = approachVelocity,
                forceControlStepWidth_stps = stepWidth,
                forceControlVelocity_stpsPerSec = velocity,
                acceleration_stpsPerSquareSec = acceleration,
                hysteresis_newton = hysteresis,
                iterationsToError = iteration,
                forceMeasurementAdjustmentValueMilliNewtonPerDigit = adjustment,
                ADC0 = adcValues[0],
                ADC1 = adcValues[1],
                ADC2 = adcValues[2],
                ADC3 = adcValues[3]
            };

            _logger.LogDebug($"TeldedexInstrument, StartMotorForceMove REQ dev={moveData.deviceID} tgtForce={moveData.targetForce_newton} approachVel={moveData.approachVelocity} stepWidth={moveData.forceControlStepWidth_stps} vel={moveData.forceControlVelocity_stpsPerSec} acc={moveData.acceleration_stpsPerSquareSec} hysteresis={moveData.hysteresis_newton} iteration={moveData.iterationsToError} " +
                $"adjustment={moveData.forceMeasurementAdjustmentValueMilliNewtonPerDigit} adc0={moveData.ADC0} adc1={moveData.ADC1} adc2={moveData.ADC2} adc3={moveData.ADC3}");
            InstrumentFunctionCall(() => _instFunction.StartMotorForceMove(ref moveData), "StartMotorForceMove");
            _logger.LogDebug($"TeldedexInstrument, StartMotorForceMove RES dev={moveData.deviceID} rtnCode={moveData.ResultCode}");
            return moveData.ResultCode;
        }

        /// <summary>
        /// standardAxisDirection picks between the standard and inverted axis targets. Velocity and
        /// acceleration are sent unchanged.
        /// </summary>
        private InstrumentInterface.MotorLimitswitchMoveData.eMotorLimitsMoveResult StartMotorLimitSwitchMove(float velocity, float acceleration, bool standardAxisDirection)
        {
            var moveData = new InstrumentInterface.MotorLimitswitchMoveData(DeviceID)
            {
                velocity_stpsec = velocity,
                acceleration_stp_per_squareSec = acceleration,
                movementTarget = standardAxisDirection
                    ? InstrumentInterface.MotorLimitswitchMoveData.MotorLimitswitchMovementTarget.eMOTOR_LIMITSWITCH_MOVEMENTTARGET_STANDARD_AXIS
                    : InstrumentInterface.MotorLimitswitchMoveData.MotorLimitswitchMovementTarget.eMOTOR_LIMITSWITCH_MOVEMENTTARGET_INVERT_AXIS
            };
            _logger.LogDebug($"TeldedexInstrument, StartMotorLimitSwitchMove REQ dev={moveData.deviceID} vel={moveData.velocity_stpsec} accl={moveData.acceleration_stp_per_squareSec} target={(moveData.movementTarget == InstrumentInterface.MotorLimitswitchMoveData.MotorLimitswitchMovementTarget.eMOTOR_LIMITSWITCH_MOVEMENTTARGET_STANDARD_AXIS ? "standard-axis" : "invert-axis")}");

            InstrumentFunctionCall(() => _instFunction.StartMotorLimitswitchMove(ref moveData), "StartMotorLimitSwitchMove");
            _logger.LogDebug($"TeldedexInstrument, StartMotorLimitSwitchMove RES dev={moveData.deviceID} rtnCode={moveData.ResultCode}");
            return moveData.ResultCode;
        }

        /// <summary>
        /// Passes the end position, velocity and acceleration unchanged as floats.
        /// </summary>
        private InstrumentInterface.MotorRotationMoveData.eMotorRotationMoveResultCode StartMotorRotationMove(float targetPosition, float velocity, float acceleration)
        {
            var data = new InstrumentInterface.MotorRotationMoveData(DeviceID)
            {
                Endposition_stps = targetPosition,
                Velocity_stpsPerSec = velocity,
                Acceleration_stpsPerSquareSec = acceleration
            };
            _logger.LogDebug($"TeldedexInstrument, StartMotorRotationMove REQ dev={data.deviceID} end_pos={data.Endposition_stps} vel={data.Velocity_stpsPerSec} acc={data.Acceleration_stpsPerSquareSec}");
            InstrumentFunctionCall(() => _instFunction.StartMotorRotationMove(ref data), "StartMotorRotationMove");
            _logger.LogDebug($"TeldedexInstrument, StartMotorRotationMove REQ dev={data.deviceID} rtnCode={data.ResultCode}");
            return data.ResultCode;
        }

        /// <summary>
        /// The relative distance is sent as stepsToMove without rounding, so fractional steps reach
        /// the instrument as given.
        /// </summary>
        private InstrumentInterface.MotorUnconditionalMoveData.eMotorUnconditionalMoveResult StartMotorUnconditionalMove(float relativePosition, float velocity, float acceleration)
        {
            var moveData = new InstrumentInterface.MotorUnconditionalMoveData(DeviceID)
            {
                stepsToMove = relativePosition,
                velocity_stpsec = velocity,
                acceleration_stp_per_squareSec = acceleration
            };
            _logger.LogDebug($"TeldedexInstrument, StartMotorUnconditionalMove REQ dev={moveData.deviceID} dist={moveData.stepsToMove} vel={moveData.velocity_stpsec} acc={moveData.acceleration_stp_per_squareSec}");
            InstrumentFunctionCall(() => _instFunction.StartMotorUnconditionalMove(ref moveData), "StartMotorUnconditionalMove");
            _logger.LogDebug($"TeldedexInstrument, StartMotorUnconditionalMove RES dev={moveData.deviceID} rtnCode={moveData.ResultCode}");
            return moveData.ResultCode;
        }

        /// <summary>
        /// Reuses the limit-switch movement target enum for direction and adds the end position and
        /// iteration count.
        /// </summary>
        private InstrumentInterface.MotorValidatedMoveData.eMotorValidateMoveResultCode StartMotorValidatedMove(float targetPosition, float velocity, float acceleration, bool standardAxisDirection, byte iterationToError)
        {
            var moveData = new InstrumentInterface.MotorValidatedMoveData(DeviceID)
            {
                velocity_stpsPerSec = velocity,
                acceleration_stpsPerSquareSec = acceleration,
                iterationsToError = iterationToError,
                endPosition_stps = targetPosition,
                movementTarget = standardAxisDirection
                    ? InstrumentInterface.MotorLimitswitchMoveData.MotorLimitswitchMovementTarget.eMOTOR_LIMITSWITCH_MOVEMENTTARGET_STANDARD_AXIS
                    : InstrumentInterface.MotorLimitswitchMoveData.MotorLimitswitchMovementTarget.eMOTOR_LIMITSWITCH_MOVEMENTTARGET_INVERT_AXIS
            };
            _logger.LogDebug($"TeldedexInstrument, StartMotorValidatedMove REQ dev={moveData.deviceID} vel={moveData.velocity_stpsPerSec} accl={moveData.acceleration_stpsPerSquareSec} target={moveData.movementTarget}");
            InstrumentFunctionCall(() => _instFunction.StartMotorValidatedMove(ref moveData), "StartMotorValidatedMove");
            _logger.LogDebug($"TeldedexInstrument, StartMotorValidatedMove RES dev={moveData.deviceID} rtnCode={moveData.ResultCode} ");
            return moveData.ResultCode;
        }

        /// <summary>
        /// The command carries up to five waypoint slots, and they are filled in the order of the
        /// targets.
        /// </summary>
        private InstrumentInterface.StartMotorPositionMoveData.eMotorPositionMoveResult StartPositionMove(
            IEnumerable<MotorTarget> wayPoints)
        {
            // Each target's position, velocity and acceleration are narrowed to float with no unit
            // conversion.
            var motorPositions = wayPoints.Select(m => new InstrumentInterface.MotorPositionData
            {
                endPos_stp = (float)m.Position,
                velocity_stpsec = (float)m.Velocity,
                acceleration_stp_per_squareSec = (float)m.Acceleration
            }).ToArray();
            var moveData = new InstrumentInterface.StartMotorPositionMoveData(DeviceID);

            // An empty sequence fills no slot and sends zero valid waypoints. Targets after the
            // fifth are not placed in any slot.
            var numberOfValidWaypoints = motorPositions.Length;
            if (numberOfValidWaypoints > 0)
            {
                moveData.WayPoint1 = motorPositions[0];
            }

            if (numberOfValidWaypoints > 1)
            {
                moveData.WayPoint2 = motorPositions[1];
            }

            if (numberOfValidWaypoints > 2)
            {
                moveData.WayPoint3 = motorPositions[2];
            }

            if (numberOfValidWaypoints > 3)
            {
                moveData.WayPoint4 = motorPositions[3];
            }

            if (numberOfValidWaypoints > 4)
            {
                moveData.WayPoint5 = motorPositions[4];
            }

            // The count is capped at five to match the slots. For example, seven targets send
            // five, and the log below still lists all seven.
            moveData.NumberOfValidWaypoints = Math.Min((byte)numberOfValidWaypoints, (byte)5);

            // The log is built from every converted target, including any beyond the fifth.
            var waypointLog = new StringBuilder();
            foreach (var waypoint in motorPositions)
            {
                waypointLog.AppendFormat("pos={0} vel={1} acl={2}; ", waypoint.endPos_stp, waypoint.velocity_stpsec, waypoint.acceleration_stp_per_squareSec);
            }

            _logger.LogDebug($"TeldedexInstrument, StartMotorPositionMove REQ dev={moveData.deviceID} {waypointLog}");

            // The operation name given here is StartPositionMove, although the instrument call is
            // StartMotorPositionMove.
            InstrumentFunctionCall(() => _instFunction.StartMotorPositionMove(ref moveData), "StartPositionMove");
            _logger.LogDebug($"TeldedexInstrument, StartMotorPositionMove RES dev={moveData.deviceID} rtnCode={moveData.ResultCode}");
            return moveData.ResultCode;
        }

        /// <summary>
        /// Sends the address and value in one struct and returns the instrument's result code; the
        /// public wrapper checks it.
        /// </summary>
        private InstrumentInterface.eResultCode WriteDriverRegister(byte address, uint value)
        {
            var data = new InstrumentInterface.DriverRegisterData(DeviceID)
            {
                registerAddress = address,
                registerValue = value
            };
            _logger.LogDebug($"TeldedexInstrument, WriteDriverRegister REQ dev={data.deviceID} regAddr={data.registerAddress} regVal={data.registerValue}");
            InstrumentFunctionCall(() => _instFunction.WriteDriverRegister(ref data), "WriteDriverRegister");
            _logger.LogDebug($"TeldedexInstrument, WriteDriverRegister RES dev={data.deviceID} rtnCode={data.ResultCode}");
            return data.ResultCode;
        }
    }
}
