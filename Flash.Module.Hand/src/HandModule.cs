/*
 * Drives a hand module made of a three-axis arm, a two-state gripper, a plate presence sensor and
 * a teaching sensor. Most public operations are wrapped in a StateTransition chain that checks the
 * current ModuleState, sets a busy state while working and, where an End is given, sets Idle
 * afterwards. Inside that chain they either call the arm or gripper directly or run a sequence
 * through RunSequence. RunSequence dispatches each step by its type to an arm looked up in
 * SupportSequenceArms and then waits for all the tasks it started. Home can first escape an
 * obstacle, and on success it stores its time in the memory cache, which HomeIfNeeded compares
 * against a configured interval. Retrieve and Store check drawer time-of-flight readings after the
 * move to decide whether a plate was really picked or placed, and movement failures are turned
 * into ServiceResponseException codes.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Flash.Common.Coordinate;
using Flash.Common.ServiceResponse;
using Flash.Configuration;
using Flash.Configuration.Sequence;
using Flash.DataModel;
using Flash.DataModel.Modules;
using Flash.DataModel.Plates;
using Flash.Driver.TwoStateArm;
using Flash.Features.Business.Maintenance.SelfTesting.Abstractions;
using Flash.Features.LowLevel.ApplicationLifecycle.Abstractions;
using Flash.Module.Common;
using Flash.Module.Common.States;
using Flash.Module.Drawer;
using Flash.Module.Drawer.Interfaces;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Flash.Utils.Time;
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver.Arm;
using Talbetra.Flash.Driver.Diagnostics;
using Talbetra.Flash.Driver.Motor;
using Talbetra.Flash.Driver.Sensor;
using Microsoft.Extensions.Caching.Memory;
using Arm = Talbetra.Flash.Driver.Arm;

namespace Flash.Module.Hand
{
    public class HandModule : ModuleWithSequence<HandSequence, ModuleState>, IHandModule
    {
        /// <summary>
        /// Memory cache key under which Home stores the clock's UtcNow after a successful homing
        /// sequence; HomeIfNeeded reads it back.
        /// </summary>
        private const string HAND_MODULE_LAST_HOMING_TIME = "HAND_MODULE_LAST_HOMING_TIME";

        /// <summary>
        /// When true, Home and HomeArm check homing clearance first and try escape moves before
        /// homing.
        /// </summary>
        private readonly bool _advancedHomingEnabled;
        private readonly HandModuleSettings _setting;
        /// <summary>
        /// Starts empty and is filled on the first read of SupportSequenceArms, keyed by arm name.
        /// </summary>
        private readonly IDictionary<string, ISupportSequenceArm> _supportSequenceArm;
        private readonly ICacheService _cacheService;
        private readonly IMemoryCache _memoryCache;
        private readonly ISystemClock _systemClock;

        /// <summary>
        /// Both sensors report errors to SensorErrorOccurred, which faults the module; only the
        /// presence sensor's reading changes are forwarded to subscribers.
        /// </summary>
        public HandModule(int id,
            Axis3DArm handArm,
            Axis1DTwoStateArm gripperArm,
            DetectionSensor presenceSensor,
            DetectionSensor teachingSensor,
            HandModuleSettings setting,
            bool advancedHomingEnabled,
            ICSWLogger logger,
            ICacheService cacheService,
            ISystemClock systemClock,
            IMemoryCache memoryCache) : base(ModuleType.Hand, id, logger, cacheService)
        {
            _setting = setting;
            _advancedHomingEnabled = advancedHomingEnabled;
            _supportSequenceArm = new Dictionary<string, ISupportSequenceArm>();
            _cacheService = cacheService;
            _memoryCache = memoryCache;
            _systemClock = systemClock;

            HandArm = handArm;
            GripperArm = gripperArm;
            PlatePresenceSensor = presenceSensor;
            PlatePresenceSensor.ReadingChanged += PlatePresenceSensorReadingChangedHandler;
            PlatePresenceSensor.ErrorOccurred += SensorErrorOccurred;
            TeachingSensor = teachingSensor;
            TeachingSensor.ErrorOccurred += SensorErrorOccurred;
        }

        public event EventHandler<bool> PlatePresenceSensorReadingChanged;

        public Axis1DTwoStateArm GripperArm { get; }

        public Axis3DArm HandArm { get; }

        public DetectionSensor PlatePresenceSensor { get; }

        public DetectionSensor TeachingSensor { get; }

        /// <summary>
        /// Free requires the module to be Idle and not booked; a booked Idle hand is not free.
        /// </summary>
        public bool Free => CurrentState == ModuleState.Idle && !Booked;

        public override ServiceResponseCode GenericErrorCode => ServiceResponseCode.Unknown;

        /// <summary>
        /// Reading the position is refused while NotInitialized or in Fault; in any other state the
        /// arm's current coordinates are returned.
        /// </summary>
        public Coordinates Position => StateTransition.Prerequisite.Except(ModuleState.NotInitialized, ModuleState.Fault).Execute(() => HandArm.Position);

        /// <summary>
        /// Lazily registers the hand arm and the gripper under their own Name values, so sequence
        /// steps can address either one by name. If both arms had the same name, the gripper entry
        /// would replace the hand arm entry.
        /// </summary>
        public IDictionary<string, ISupportSequenceArm> SupportSequenceArms
        {
            get
            {
                if (_supportSequenceArm.Count != 0)
                {
                    return _supportSequenceArm;
                }

                _supportSequenceArm[HandArm.Name] = HandArm;
                _supportSequenceArm[GripperArm.Name] = GripperArm;

                return _supportSequenceArm;
            }
        }

        /// <summary>
        /// After a fault is cleared the module lands in Unknown, so Home (which accepts Unknown)
        /// must run before any Idle-only operation such as MoveTo or Grip.
        /// </summary>
        protected override ModuleState StateAfterClearFault => ModuleState.Unknown;

        protected override ModuleState StateOnFault => ModuleState.Fault;

        /// <summary>
        /// Clears the hand arm first, then the gripper's base actuator; the log line is written
        /// after each.
        /// </summary>
        protected override void ClearDeviceFaults()
        {
            _logger.LogInfo($"Module, {Name}, Clearing {Name} devices.");
            HandArm.ClearFaults();
            _logger.LogInfo($"Module, {Name}, Faults cleared.");
            GripperArm.Actuator.BaseActuator.ClearFaults();
            _logger.LogInfo($"Module, {Name}, Faults cleared.");
        }

        /// <summary>
        /// Produces four entries: the X, Y and Z motors of the hand arm, then the gripper actuator.
        /// The version and serial getters are passed as delegates, not as values.
        /// </summary>
        protected override IEnumerable<DeviceBasicInfo> GetDeviceBasicInfo()
        {
            return new[]
            {
                DeviceBasicInfo.Create(
                    HandArm.Motors[Arm.ArmAxes.X].Name,
                    HandArm.Motors[Arm.ArmAxes.X].GetVersion,
                    HandArm.Motors[Arm.ArmAxes.X].GetSerialNumber,
                    HandArm.Motors[Arm.ArmAxes.X].GetHardwareVersion,
                    _logger),

                DeviceBasicInfo.Create(
                    HandArm.Motors[Arm.ArmAxes.Y].Name,
                    HandArm.Motors[Arm.ArmAxes.Y].GetVersion,
                    HandArm.Motors[Arm.ArmAxes.Y].GetSerialNumber,
                    HandArm.Motors[Arm.ArmAxes.Y].GetHardwareVersion,
                    _logger),

                DeviceBasicInfo.Create(
                    HandArm.Motors[Arm.ArmAxes.Z].Name,
                    HandArm.Motors[Arm.ArmAxes.Z].GetVersion,
                    HandArm.Motors[Arm.ArmAxes.Z].GetSerialNumber,
                    HandArm.Motors[Arm.ArmAxes.Z].GetHardwareVersion,
                    _logger),

                DeviceBasicInfo.Create(
                    GripperArm.Actuator.Name,
                    GripperArm.Actuator.GetVersion,
                    GripperArm.Actuator.GetSerialNumber,
                    GripperArm.Actuator.GetHardwareVersion,
                    _logger)
            };
        }

        protected override DiagnosticInfo GetDiagnosticInfo()
        {
            return new HandModuleDiagnosticInfo
            {
                Identifier = Name,
                HandArm = HandArm.GetDiagnosticInfo(),
                Gripper = GripperArm.GetDiagnosticInfo(),
                PlateDetectionSensor = PlatePresenceSensor.GetDiagnosticInfo()
            };
        }

        /// <summary>
        /// The result lists the hand arm motors first, followed by the gripper motors.
        /// </summary>
        protected override IList<MotorDiagnosticInfo> GetMotorDiagnostics()
        {
            var results = new List<MotorDiagnosticInfo>();
            var armDiagnosticInfo = HandArm.GetDiagnosticInfo();
            var gripperDiagnosticInfo = GripperArm.GetDiagnosticInfo();
            results.AddRange(armDiagnosticInfo.MotorDiagnostics);
            results.AddRange(gripperDiagnosticInfo.MotorDiagnostics);

            return results;
        }

        /// <summary>
        /// Walks the steps in order, and cancellation is checked before each one. A cancelled run
        /// stops adding steps but still waits for the tasks already collected. Movement steps
        /// return a Task from Execute that is collected and awaited only at the end. Wait steps
        /// give ordering between moves.
        /// </summary>
        protected override void RunSequence(ModuleSequence moduleSequence, CancellationToken cancellationToken, Flash.DataModel.Microplate.Roller roller = null)
        {
            var taskList = new List<Task>();

            foreach (Sequence sequence in moduleSequence.Sequences)
            {
                // The step is logged before the cancellation check, so the step at which
                // cancellation is noticed still appears in the inner log.
                AddInnerLog($"{moduleSequence.SequenceFileName} :: {sequence.GetType().Name} :: {sequence}");

                if (cancellationToken.IsCancellationRequested)
                {
                    break;
                }

                LogSequence(sequence);

                Sequence instance = sequence;

                switch (instance)
                {
                    case SequenceWait seq:
                        HandleWaitSequence(seq, cancellationToken);
                        break;

                    // Waits only for the hand arm; gripper motion is waited for inside the
                    // two-state step itself.
                    case SequenceArmWait _:
                        HandArm.WaitAll();
                        break;

                    case SequenceMotorHome seq:
                        {
                            string armName = seq.ArmName;
                            // The dictionary indexer throws KeyNotFoundException for an arm name
                            // that is not registered.
                            var selectedArm = SupportSequenceArms[armName];
                            ArmAxes selectedAxis = selectedArm.GetAxisByMotorName(seq.MotorName);

                            // A plate-conditional home step with HomeWithPlate false is skipped
                            // while a plate is held. The check runs after the arm lookup, so an
                            // unknown arm name still throws even for a step that would be skipped.
                            if (instance is SequenceMotorHomePlateConditional { HomeWithPlate: false } && HasPlate())
                            {
                                continue;
                            }

                            Task waitSequence = seq.Execute(() =>
                            {
                                selectedArm.Home(selectedAxis);
                            });
                            taskList.Add(waitSequence);
                        }
                        break;

                    case SequenceMotorMove seq:
                        {
                            // A move step with no arm name targets the hand arm.
                            string armName = seq.ArmName ?? HandArm.Name;
                            var selectedArm = SupportSequenceArms[armName];
                            ArmAxes selectedAxis = selectedArm.GetAxisByMotorName(seq.MotorName);
                            Task waitSequence = seq.Execute(() =>
                            {
                                selectedArm.MoveAbsolute(selectedAxis, seq.Position, seq.Velocity, seq.Acceleration);
                            });
                            taskList.Add(waitSequence);
                        }
                        break;

                    case SequenceMotorUnconditionalMove seq:
                        {
                            // Unconditional moves always go to the hand arm and use seq.Distance
                            // instead of a target position.
                            ArmAxes selectedAxis = HandArm.GetAxisByMotorName(seq.MotorName);
                            Task waitSequence = seq.Execute(() =>
                            {
                                HandArm.MoveUnconditionally(selectedAxis, seq.Distance, seq.Velocity, seq.Acceleration);
                            });
                            taskList.Add(waitSequence);
                        }
                        break;

                    case SequenceMultiAxisArmMove seq:
                        {
                            // Moves all hand arm axes toward one Coordinates target in a single
                            // call.
                            Task waitSequence = seq.Execute(() =>
                            {
                                HandArm.MoveAbsolute(seq.Position, seq.Velocity, seq.Acceleration);
                            });
                            taskList.Add(waitSequence);
                            break;
                        }
                    case SequenceTwoStateMove seq:
                        {
                            // Two-state steps always target the gripper, whatever arm name the
                            // step carries.
                            var twoStateArm = GripperArm;

                            Task waitSequence = seq.Execute(() =>
                            {
                                // The gripper is homed before its first commanded state if it has
                                // not been homed yet.
                                if (!twoStateArm.IsHomed())
                                {
                                    twoStateArm.Home();
                                }

                                ExecuteSequenceTwoStateMove(twoStateArm, seq.Position);
                            });
                            taskList.Add(waitSequence);
                            break;
                        }
                }
            }

            // Blocks until every collected task has finished; a faulted task makes Task.WaitAll
            // throw an AggregateException.
            Task.WaitAll(taskList.ToArray());
        }

        /// <summary>
        /// Homes the module, and the finally block reports the diagnostics even when Home throws,
        /// after which the exception still propagates. Each motor yields five report lines: home
        /// status, home flag, home position, position after home and encoder position. All of them
        /// are reported as Success whatever their values.
        /// </summary>
        protected override void SelfTestExtended(IProgress<InstrumentTestReport> progressReport, CancellationToken cancellationToken)
        {
            try
            {
                Home();
            }
            finally
            {
                ArmDiagnosticInfo handModuleDiag = HandArm.GetDiagnosticInfo();

                foreach (MotorDiagnosticInfo item in handModuleDiag.MotorDiagnostics)
                {
                    string[] logList =
                    [
                        $"{item.Identifier}: homeStatus=" + item.HomeStatus,
                        $"{item.Identifier}: homeFlag={item.HomeFlagPosition}",
                        $"{item.Identifier}: homePos={item.HomePosition}",
                        $"{item.Identifier}: posAfterHome={item.PositionAfterHome}",
                        $"{item.Identifier}: encoderPos={item.EncoderPositionAfterHome}",
                    ];
                    foreach (var log in logList)
                    {
                        progressReport.Report(InstrumentTestReport.Success(log));
                    }
                }

                ArmDiagnosticInfo gripperDiag = GripperArm.GetDiagnosticInfo();
                foreach (MotorDiagnosticInfo item in gripperDiag.MotorDiagnostics)
                {
                    string[] logList =
                    [
                        $"{item.Identifier}: homeStatus=" + item.HomeStatus,
                        $"{item.Identifier}: homeFlag={item.HomeFlagPosition}",
                        $"{item.Identifier}: homePos={item.HomePosition}",
                        $"{item.Identifier}: posAfterHome={item.PositionAfterHome}",
                        $"{item.Identifier}: encoderPos={item.EncoderPositionAfterHome}",
                    ];
                    foreach (var log in logList)
                    {
                        progressReport.Report(InstrumentTestReport.Success(log));
                    }
                }
            }
        }

        /// <summary>
        /// Reports the presence sensor's detection flag as a successful line, with no pass or fail
        /// judgement.
        /// </summary>
        protected override void SelfTestPlateSensorCheck(IProgress<InstrumentTestReport> progressReport, CancellationToken cancellationToken)
        {
            var info = PlatePresenceSensor.GetDiagnosticInfo();
            progressReport.Report(InstrumentTestReport.Success($"{info.Identifier}: detectPlate={info.PlateDetected}"));
        }

        public void Abort()
        {
            throw new NotSupportedException("implemented later if we have the use case");
        }

        /// <summary>
        /// Runs with no state check and delegates the clamping to the hand arm; both the requested
        /// and the clamped targets are logged.
        /// </summary>
        public Coordinates ClampTargetPosition(Coordinates targetPosition)
        {
            _logger.LogDebug($"Module, {Name} REQ target={targetPosition}");
            Coordinates clamped = HandArm.ClampTargetPosition(targetPosition);
            _logger.LogDebug($"Module, {Name} RES target={targetPosition} clamped={clamped}");
            return clamped;
        }

        /// <summary>
        /// No state check; the limits come straight from the hand arm through out parameters.
        /// </summary>
        public (Coordinates lowerLimit, Coordinates upperLimit) GetTravelLimits()
        {
            _logger.LogDebug($"Module, {Name} REQ ");
            HandArm.GetTravelLimits(out Coordinates lower, out Coordinates upper);
            _logger.LogDebug($"Module, {Name} RES lower={lower}, upper={upper}");
            return (lower, upper);
        }

        /// <summary>
        /// The Z range here is the imaging travel limit from the Z motor's settings, not the arm
        /// travel limits returned by GetTravelLimits.
        /// </summary>
        public (double lowerLimit, double upperLimit) GetZAxisTravelLimitsForImaging()
        {
            _logger.LogDebug($"Module, {Name} REQ imaging Z:");
            ImagingTravelLimit imagingTravelLimit = HandArm.Motors[Arm.ArmAxes.Z].GetSetting().ImagingTravelLimit;
            double lower = imagingTravelLimit.LowerLimit;
            double upper = imagingTravelLimit.UpperLimit;
            _logger.LogDebug($"Module, {Name} RES imaging Z: lower={lower}, upper={upper}");
            return (lower, upper);
        }

        /// <summary>
        /// Closes the gripper at its default active position. It is allowed only from Idle, and any
        /// failure is rethrown as HandGripperError.
        /// </summary>
        public void Grip()
        {
            _logger.LogDebug($"Module, {Name}, ");
            AddInnerLog(nameof(Grip));

            StateTransition
                .Prerequisite
                .Any(ModuleState.Idle)
                .Begin(ModuleState.StandardBusy)
                .End(ModuleState.Idle)
                .Execute(() =>
                {
                    try
                    {
                        GripperArm.Activate();
                    }
                    catch (Exception ex)
                    {
                        throw new ServiceResponseException("Error occurred when closing the gripper", ServiceResponseCode.HandGripperError, ex);
                    }
                });
        }

        /// <summary>
        /// Same as Grip, but the gripper is closed to the given position.
        /// </summary>
        public void Grip(double activatedPosition)
        {
            _logger.LogDebug($"Module, {Name}, ");
            AddInnerLog(nameof(Grip));

            StateTransition
                .Prerequisite
                .Any(ModuleState.Idle)
                .Begin(ModuleState.StandardBusy)
                .End(ModuleState.Idle)
                .Execute(() =>
                {
                    try
                    {
                        GripperArm.Activate(activatedPosition);
                    }
                    catch (Exception ex)
                    {
                        throw new ServiceResponseException("Error occurred when closing the gripper", ServiceResponseCode.HandGripperError, ex);
                    }
                });
        }

        /// <summary>
        /// Reads the presence sensor directly with no state check, and sensor exceptions propagate;
        /// RunSequence and Store rely on it.
        /// </summary>
        public bool HasPlate()
        {
            _logger.LogDebug($"Module, {Name} REQ ");
            bool value = PlatePresenceSensor.IsDetected();
            _logger.LogDebug($"Module, {Name} RES value={value}");
            return value;
        }

        /// <summary>
        /// Returns null and puts the exception's code in resultCode when the sensor throws
        /// ServiceResponseException; other exception types still propagate. On success the code is
        /// Ok.
        /// </summary>
        public bool? HasPlate(out ServiceResponseCode resultCode)
        {
            _logger.LogDebug($"Module, {Name} REQ ");
            resultCode = ServiceResponseCode.Ok;
            bool? value = default;

            try
            {
                value = PlatePresenceSensor.IsDetected();
            }
            catch (ServiceResponseException ex)
            {
                resultCode = ex.ResponseCode;
                _logger.LogException("Error occurred while getting plate sensor value", ex);
            }

            _logger.LogDebug($"Module, {Name} RES value={value}, code={resultCode}");
            return value;
        }

        /// <summary>
        /// Allowed from Unknown or Idle. With advanced homing on, an unsafe clearance axis triggers
        /// escape attempts, and failing them throws an exception that is wrapped as HandHomeError.
        /// The homing time is recorded only after the home sequence completes.
        /// </summary>
        public void Home()
        {
            _logger.LogDebug($"Module, {Name}, ");
            StateTransition
                .Prerequisite
                .Any(ModuleState.Unknown, ModuleState.Idle)
                .Begin(ModuleState.HomeBusy)
                .End(ModuleState.Idle)
                .Execute(() =>
                {
                    try
                    {
                        // The escape runs inside this chain because Escape is only permitted
                        // during HomeBusy, which Begin has just set.
                        if (_advancedHomingEnabled && !IsSafeToHome())
                        {
                            _logger.LogInfo($"Module, {Name}, Obstacle in the homing path detected");

                            bool successfullyMoveAwayFromObstacle = TryEscapeAttempt();
                            if (!successfullyMoveAwayFromObstacle)
                            {
                                throw new InvalidOperationException("Unable to home the module due to obstacle in the homing path.");
                            }
                        }

                        RunSequence(HandSequence.Home);

                        _memoryCache.Set(HAND_MODULE_LAST_HOMING_TIME, _systemClock.UtcNow);
                    }
                    catch (Exception ex)
                    {
                        throw new ServiceResponseException("Error occurred when homing hand module", ServiceResponseCode.HandHomeError, ex);
                    }
                });
        }

        /// <summary>
        /// Uses the same obstacle handling as Home but homes only the hand arm, without the home
        /// sequence and the gripper. It does not record the homing time, so HomeIfNeeded does not
        /// count it.
        /// </summary>
        public void HomeArm()
        {
            _logger.LogDebug($"Module, {Name}");
            AddInnerLog("Home arm");
            StateTransition
                .Prerequisite
                .Any(ModuleState.Unknown, ModuleState.Idle)
                .Begin(ModuleState.HomeBusy)
                .End(ModuleState.Idle)
                .Execute(() =>
                {
                    try
                    {
                        if (_advancedHomingEnabled && !IsSafeToHome())
                        {
                            _logger.LogInfo($"Module, {Name}, Obstacle in the homing path detected");

                            bool successfullyMoveAwayFromObstacle = TryEscapeAttempt();
                            if (!successfullyMoveAwayFromObstacle)
                            {
                                throw new InvalidOperationException("Unable to home the module due to obstacle in the homing path.");
                            }
                        }

                        HandArm.Home();
                    }
                    catch (Exception ex)
                    {
                        throw new ServiceResponseException("Error occurred when homing hand module", ServiceResponseCode.HandHomeError, ex);
                    }
                });
        }

        /// <summary>
        /// Homes when no time is cached or the interval has passed. Example: with an 8-hour
        /// interval and a last home at 10:00 UTC, a call at 17:59 does nothing and a call at 18:01
        /// homes. Because the comparison is strict, a call at exactly 18:00 does not home.
        /// </summary>
        public void HomeIfNeeded()
        {
            _logger.LogDebug("HomeIfNeeded executed");
            bool isExist = _memoryCache.TryGetValue(HAND_MODULE_LAST_HOMING_TIME, out DateTime lastSavedTime);
            var systemSettings = _cacheService.GetSystemSettings();

            if (!isExist || lastSavedTime.AddHours(systemSettings.HandHomingTimeIntervalInHours) < _systemClock.UtcNow)
            {
                Home();
            }
        }

        /// <summary>
        /// Accepted only from NotInitialized. Unknown is set at start and no End state is declared,
        /// so Home, which accepts Unknown, is the next step toward Idle. Initialization errors are
        /// logged and rethrown as HandInitializeError.
        /// </summary>
        public void Initialize()
        {
            _logger.LogDebug($"Module, {Name}, ");
            AddInnerLog("Initialize");
            StateTransition
                .Prerequisite
                .Any(ModuleState.NotInitialized)
                .Begin(ModuleState.Unknown)
                .Execute(() =>
                {
                    try
                    {
                        HandArm.Initialize();
                        GripperArm.Initialize();
                    }
                    catch (Exception ex)
                    {
                        _logger.LogException("Error occurred when initializing hand module", ex);
                        throw new ServiceResponseException("Error occurred when initializing hand module", ServiceResponseCode.HandInitializeError, ex);
                    }
                });
        }

        /// <summary>
        /// Reads the teaching sensor directly with no state check.
        /// </summary>
        public bool IsTeachingSensorDetectPlate()
        {
            _logger.LogDebug($"Module, {Name} REQ ");
            bool detected = TeachingSensor.IsDetected();
            _logger.LogDebug($"Module, {Name} RES detected={detected}");
            return detected;
        }

        /// <summary>
        /// Velocity and acceleration default to NaN and are passed unchanged to
        /// HandArm.MoveAbsolute, which decides what NaN means. Failures go through
        /// HandleHandMovingException.
        /// </summary>
        public void MoveTo(Coordinates position,
            double velocity = double.NaN,
            double acceleration = double.NaN,
            bool sequentialAxisMove = false)
        {
            _logger.LogInfo($"Module, {Name}, pos={position}, vel={velocity}, acc={acceleration}, sequentialAxis={sequentialAxisMove}");

            StateTransition
            .Prerequisite
            .Any(ModuleState.Idle)
            .Begin(ModuleState.StandardBusy)
            .End(ModuleState.Idle)
            .Execute(() =>
            {
                try
                {
                    HandArm.MoveAbsolute(position, velocity, acceleration, sequentialAxisMove);
                }
                catch (Exception ex)
                {
                    HandleHandMovingException(ex);
                }
            });
        }

        /// <summary>
        /// Convenience overload that passes NaN for both velocity and acceleration.
        /// </summary>
        public void MoveTo(Coordinates position, bool sequentialAxisMove)
        {
            MoveTo(position, double.NaN, double.NaN, sequentialAxisMove);
        }

        /// <summary>
        /// Runs the scan sequence that the drawer position builds for itself; it is allowed only
        /// from Idle.
        /// </summary>
        public void MoveToScan(PlatePositionAtDrawer position)
        {
            _logger.LogInfo($"Module, {Name}, target={position}");
            StateTransition
                .Prerequisite
                .Any(ModuleState.Idle)
                .Begin(ModuleState.StandardBusy)
                .End(ModuleState.Idle)
                .Execute(() =>
                {
                    try
                    {
                        RunSequence(position.ToScanSequence());
                    }
                    catch (Exception ex)
                    {
                        HandleHandMovingException(ex);
                    }
                });
        }

        /// <summary>
        /// Forces Idle through ChangeState without a StateTransition prerequisite check.
        /// </summary>
        public void PrepareForNextRetrieve()
        {
            ChangeState(ModuleState.Idle, null, true);
        }

        /// <summary>
        /// Clears faults, drops the booking and then forces Idle. The state left by fault clearing
        /// is therefore replaced, and no homing happens.
        /// </summary>
        public void ReleaseHand()
        {
            ClearFault();
            BookedBy = null;
            PrepareForNextRetrieve();
        }

        /// <summary>
        /// For a drawer position, the drawer's ToF values are read with clear set before the
        /// retrieve sequence, and after it PerformDrawerToFOperations expects the slot to be empty.
        /// If the slot still shows a plate, a picking error is raised and becomes
        /// HandPlatePickingError. Positions on other modules skip these checks.
        /// </summary>
        public void Retrieve(PlatePosition positionFrom)
        {
            _logger.LogInfo($"Module, {Name}, target={positionFrom}");
            StateTransition
                .Prerequisite
                .Any(ModuleState.Idle)
                .Begin(ModuleState.StandardBusy)
                .End(ModuleState.Idle)
                .Execute(() =>
                {
                    try
                    {
                        var drawerModule = TryGetDrawerModule(positionFrom);

                        drawerModule?.ReadCurrentToFSensorsValues(clear: true);

                        RunSequence(positionFrom.ToRetrieveSequence());

                        if (drawerModule != null) PerformDrawerToFOperations(drawerModule, positionFrom, PlateGrippingErrorCode.ToFPlatePickingError, true);
                    }
                    catch (Exception ex)
                    {
                        HandleHandMovingException(ex);
                    }
                });
        }

        /// <summary>
        /// Accepts ShutdownBusy as well as Idle, so it can run during shutdown, and it ends in
        /// Idle.
        /// </summary>
        public void SecureForTransport()
        {
            _logger.LogDebug($"Module, {Name}, SecureForTransport");
            StateTransition
                .Prerequisite
                .Any(ModuleState.Idle, ModuleState.ShutdownBusy)
                .Begin(ModuleState.StandardBusy)
                .End(ModuleState.Idle)
                .Execute(() =>
                {
                    try
                    {
                        RunSequence(HandSequence.SecureForTransport);
                    }
                    catch (Exception ex)
                    {
                        HandleHandMovingException(ex);
                    }
                });
        }

        /// <summary>
        /// Accepted from any initialized state, and it ends in NotInitialized, so Initialize is
        /// needed before the module can be used again. Shutdown exceptions are not wrapped here.
        /// </summary>
        public void ShutDown()
        {
            _logger.LogDebug($"Module, {Name}, ");
            AddInnerLog(nameof(ShutDown));
            StateTransition
                .Prerequisite
                .Except(ModuleState.NotInitialized)
                .Begin(ModuleState.ShutdownBusy)
                .End(ModuleState.NotInitialized)
                .Execute(() =>
                {
                    HandArm.Shutdown();
                    GripperArm.Shutdown();
                });
        }

        /// <summary>
        /// Plate presence is sampled before the store sequence. The ToF check runs only when a
        /// plate was held and the target is on a drawer, and afterwards the slot must show a plate.
        /// If it still shows none, a placing error is raised and becomes HandPlatePlacingError.
        /// </summary>
        public void Store(PlatePosition positionTo)
        {
            _logger.LogInfo($"Module, {Name}, target={positionTo}");

            StateTransition
                .Prerequisite
                .Any(ModuleState.Idle)
                .Begin(ModuleState.StandardBusy)
                .End(ModuleState.Idle)
                .Execute(() =>
                {
                    try
                    {
                        bool plateExist = HasPlate();
                        var drawerModule = TryGetDrawerModule(positionTo);

                        if (plateExist)
                        {
                            drawerModule?.ReadCurrentToFSensorsValues(clear: true);
                        }

                        RunSequence(positionTo.ToStoreSequence());

                        if (plateExist && drawerModule != null) PerformDrawerToFOperations(drawerModule, positionTo, PlateGrippingErrorCode.ToFPlatePlacingError, false);
                    }
                    catch (Exception ex)
                    {
                        HandleHandMovingException(ex);
                    }
                });
        }

        /// <summary>
        /// Opens the gripper; it is allowed only from Idle, and failures become HandGripperError.
        /// </summary>
        public void UnGrip()
        {
            _logger.LogDebug($"Module, {Name}, ");
            AddInnerLog(nameof(UnGrip));

            StateTransition
            .Prerequisite
            .Any(ModuleState.Idle)
            .Begin(ModuleState.StandardBusy)
            .End(ModuleState.Idle)
            .Execute(() =>
            {
                try
                {
                    GripperArm.Deactivate();
                }
                catch (Exception ex)
                {
                    throw new ServiceResponseException("Error occurred when opening the gripper", ServiceResponseCode.HandGripperError, ex);
                }
            });
        }

        /// <summary>
        /// Runs the escape sequence without changing state; it is valid only while the module is
        /// already in HomeBusy or ShutdownBusy.
        /// </summary>
        private void Escape()
        {
            StateTransition
                .Prerequisite
                .Any(ModuleState.HomeBusy, ModuleState.ShutdownBusy)
                .Execute(() =>
                {
                    RunSequence(HandSequence.Escape);
                });
        }

        /// <summary>
        /// Maps the requested position to Activate, Home or Deactivate. Any other value issues no
        /// command, and in every case WaitAll then blocks until the gripper has stopped.
        /// </summary>
        private static void ExecuteSequenceTwoStateMove(TwoStateArmBase twoStateArm, TwoStatePosition position)
        {
            switch (position)
            {
                case TwoStatePosition.Active:
                    twoStateArm.Activate();

                    break;

                case TwoStatePosition.Home:
                    twoStateArm.Home();

                    break;

                case TwoStatePosition.Inactive:
                    twoStateArm.Deactivate();

                    break;
            }

            twoStateArm.WaitAll();
        }

        /// <summary>
        /// Returns silently for null, so callers can pass a failed cast. Any arm exception is
        /// always rethrown as a ServiceResponseException, and a stalled motor is reported as a
        /// gripper homing problem.
        /// </summary>
        private void HandleArmException(ArmException armException)
        {
            if (armException != null)
            {
                switch (armException.ErrCode)
                {
                    case MotorErrorCode.TargetPositionOutOfHardwareLimit:
                        throw new ServiceResponseException(
                          MotorErrorString.GetFriendlyErrorString(armException.ErrCode),
                          ServiceResponseCode.PositionLimitsExceeded, armException);

                    case MotorErrorCode.MotorStalled:
                        throw new ServiceResponseException(
                            "Failed to move gripper to limit switch. Most likely because of bad teaching",
                            ServiceResponseCode.HandGripperHomeError, armException);

                    case MotorErrorCode.IgnoredInSimulatedRun:
                        throw new ServiceResponseException(
                          MotorErrorString.GetFriendlyErrorString(armException.ErrCode),
                          ServiceResponseCode.SimulationModeFault, armException);

                    default:
                        throw new ServiceResponseException(
                          MotorErrorString.GetFriendlyErrorString(armException.ErrCode),
                          ServiceResponseCode.HandMovingFault, armException);
                }
            }
        }

        /// <summary>
        /// Tries the arm mapping and then the gripping mapping, and each throws for its own type.
        /// Anything else, including an exception that is already a ServiceResponseException, is
        /// wrapped with HandMovingFault.
        /// </summary>
        private void HandleHandMovingException(Exception ex)
        {
            HandleArmException(ex as ArmException);
            HandlePlateGrippingException(ex as PlateGrippingException);

            throw new ServiceResponseException("Error occurred when moving hand module", ServiceResponseCode.HandMovingFault, ex);
        }

        /// <summary>
        /// The friendly message includes the drawer and slot carried by the exception. Codes other
        /// than the two ToF errors map to Unknown.
        /// </summary>
        private void HandlePlateGrippingException(PlateGrippingException ex)
        {
            if (ex == null)
            {
                return;
            }

            string errorMessage = PlateGrippingErrorString.GetFriendlyErrorString(ex.ErrCode, ex.DrawerId, ex.SlotId);

            switch (ex.ErrCode)
            {
                case PlateGrippingErrorCode.ToFPlatePlacingError:
                    throw new ServiceResponseException(errorMessage, ServiceResponseCode.HandPlatePlacingError, ex);

                case PlateGrippingErrorCode.ToFPlatePickingError:
                    throw new ServiceResponseException(errorMessage, ServiceResponseCode.HandPlatePickingError, ex);

                default:
                    throw new ServiceResponseException(errorMessage, ServiceResponseCode.Unknown, ex);
            }
        }

        /// <summary>
        /// Despite the local name, the motor checked is whichever axis HomeClearanceAxis selects in
        /// the settings.
        /// </summary>
        private bool IsSafeToHome()
        {
            FlashMotor zMotor = HandArm.Motors[_setting.HomeClearanceAxis];
            return zMotor.IsSafeToHome;
        }

        /// <summary>
        /// Updates any simulated sensors, reads the drawer ToF sensors and runs plate recognition,
        /// then compares the slot with plateState. A slot presence equal to plateState means the
        /// plate did not move as intended. Retrieve passes true, so a plate still present throws;
        /// Store passes false, so an empty slot throws. The check is suppressed while the
        /// instrument is shutting down.
        /// </summary>
        private void PerformDrawerToFOperations(DrawerModule drawerModule, PlatePosition platePosition, PlateGrippingErrorCode errorCode, bool plateState)
        {
            PlatePositionAtDrawer drawerPlatePosition = TryGetDrawerPlatePosition(platePosition);

            IDrawerSlot slot = drawerModule.Slots[drawerPlatePosition.DrawerSlot];
            SimulatePlatePresence(slot);

            drawerModule.ReadCurrentToFSensorsValues(false);
            drawerModule.PerformPlateRecognitionInSlots();

            if (plateState == slot.IsPlatePresentInSlot && !ShutdownStatus.IsInstrumentShuttingDown)
            {
                throw new PlateGrippingException(drawerModule.ID, slot.SlotIndex, errorCode);
            }
        }

        /// <summary>
        /// Re-raises the reading with this module as sender.
        /// </summary>
        private void PlatePresenceSensorReadingChangedHandler(object sender, bool e)
        {
            PlatePresenceSensorReadingChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Any sensor error puts the module into fault, using the sensor's own response code.
        /// </summary>
        private void SensorErrorOccurred(object sender, ServiceResponseCode code)
        {
            SetFault(code);
        }

        /// <summary>
        /// Acts only when the sensors are SensorSimulator instances; real sensors make both casts
        /// null and nothing changes. It mimics a plate moving between slot and hand. Example: a
        /// slot showing a plate gets its simulated sensor set to false, and the hand sensor is set
        /// to true.
        /// </summary>
        private void SimulatePlatePresence(IDrawerSlot drawerSlot)
        {
            var sensorSimulator = drawerSlot.PlateSensor.BaseSensor as SensorSimulator<bool>;
            sensorSimulator?.SetValue(!drawerSlot.IsPlatePresentInSlot);
            (PlatePresenceSensor.BaseSensor as SensorSimulator<bool>)?.SetValue(drawerSlot.IsPlatePresentInSlot);
        }

        /// <summary>
        /// Calls Escape, then rechecks clearance, stopping at the first success. Example: with
        /// EscapeMaxAttempt 3 and clearance reached after the second escape, two escapes run and
        /// true is returned. A limit of zero or less runs no escape and returns false. The logged
        /// attempt number is zero-based.
        /// </summary>
        private bool TryEscapeAttempt()
        {
            var successfullyMoveAwayFromObstacle = false;
            for (var attempt = 0; attempt < _setting.EscapeMaxAttempt; attempt++)
            {
                _logger.LogInfo($"Module, {Name}, attempt={attempt}/{_setting.EscapeMaxAttempt}");
                Escape();
                successfullyMoveAwayFromObstacle = IsSafeToHome();
                if (!successfullyMoveAwayFromObstacle)
                {
                    continue;
                }

                break;
            }

            _logger.LogInfo($"Module, {Name}, attempt={(successfullyMoveAwayFromObstacle ? "SUCCESS" : "FAIL")}");
            return successfullyMoveAwayFromObstacle;
        }

        /// <summary>
        /// Returns null when the position's module is not a drawer, which makes callers skip the
        /// ToF checks.
        /// </summary>
        private DrawerModule TryGetDrawerModule(PlatePosition positionFrom)
        {
            return positionFrom.Module as DrawerModule;
        }

        /// <summary>
        /// Returns null when the position is not a drawer position.
        /// </summary>
        private PlatePositionAtDrawer TryGetDrawerPlatePosition(PlatePosition positionFrom)
        {
            return positionFrom as PlatePositionAtDrawer;
        }
    }
}
