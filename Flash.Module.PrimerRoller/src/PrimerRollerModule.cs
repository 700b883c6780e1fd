/*
 * Drives a station built from a fill arm moved through motor targets, a two-state roller arm, a
 * pressure arm that presses with a force, and a plate-presence sensor. Each public operation goes
 * through the StateTransition builder, which names the states it may start from, the state held
 * while it runs and the state it ends in. The operations therefore chain in order: Clamp gives
 * RollClamped, PrepareToRoll gives PrimerRollPrepared, Roll gives PrimerRollRolled and UnClamp
 * gives PressureArmUnClamped. Most motion is replayed from named sequence files by RunSequence,
 * which starts motion steps as tasks and waits for all of them at the end. A duty timer runs only
 * while the fill arm moves, and a press-interrupted event from the pressure arm turns a running
 * roll into a fault through a shared flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Flash.Common.ServiceResponse;
using Flash.Configuration;
using Flash.Configuration.Sequence;
using Flash.DataModel;
using Flash.DataModel.Microplate;
using Flash.DataModel.MechanicalTeaching;
using Flash.DataModel.Modules;
using Flash.Driver.PressureArm;
using Flash.Driver.TwoStateArm;
using Flash.Features.Business.HardwareStatistics.Abstractions;
using Flash.Features.Business.Maintenance.ExchangeRoller.Abstractions;
using Flash.Features.Business.Maintenance.SelfTesting.Abstractions;
using Talbetra.Flash.Driver.Arm;
using Talbetra.Flash.Driver.CustomTimer;
using Talbetra.Flash.Driver.Diagnostics;
using Talbetra.Flash.Driver.Motor;
using Talbetra.Flash.Driver.Sensor;
using Flash.Module.Common;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Talbetra.Flash.Common.Logger;

namespace Flash.Module.PrimerRoller {
    /// <inheritdoc cref="IPrimerRollerModule" />
    public class PrimerRollerModule : ModuleWithSequence<PrimerRollerSequence, PrimerRollerModuleState>, IPrimerRollerModule,
        IModuleWithStatistics<PrimerRollerModuleState>, IExchangeRollerModule {
        /// <summary>
        /// Filled lazily by the SupportSequenceArms getter; sequence steps look arms up here by the
        /// ArmName they carry.
        /// </summary>
        private readonly IDictionary<string, ISupportSequenceArm> _supportSequenceArm;
        private readonly IPrimerRollerStatisticsService _statisticsService;
        /// <summary>
        /// Started and stopped only around fill-arm moves and homing; each elapsed tick adds uptime
        /// in OnDutyTimerElapsed.
        /// </summary>
        private readonly HighResolutionTimer _dutyTimer;
        /// <summary>
        /// States from which unclamping is allowed; shared by UnClamp, ServiceUnClamp and
        /// IsReadyToUnclamp, so the three agree.
        /// </summary>
        private readonly PrimerRollerModuleState[] _unclampPrerequisite;

        /// <summary>
        /// Set by HandlePressInterrupted from the pressure arm's event and read in Roll's finally
        /// block; Roll clears it before each run so an earlier interruption does not fail a later
        /// roll.
        /// </summary>
        private bool _pressInterrupted;
        /// <summary>
        /// Read once in the constructor, like the module settings below, so later changes to the
        /// cache are not seen by this instance.
        /// </summary>
        private RollerExchangeSettings _rollerExchangeSettings;
        private PrimerRollerModuleSettings _moduleSettings;

        /// <summary>
        /// The sensor error handler is attached here, before Initialize, so sensor errors can fault
        /// the module in any state; the pressure arm's interruption handler is attached later, in
        /// Initialize.
        /// </summary>
        public PrimerRollerModule(int id, Axis1DMultiTargetArm fillArm, Axis1DTwoStateArm rollerArm,
            Axis1DPressureArm pressureArm, DetectionSensor platePresenceSensor,
            IPrimerRollerStatisticsService statisticsService, ICSWLogger logger, ICacheService cacheService)
            : base(ModuleType.PrimerRoller, id, logger, cacheService) {
            FillArm = fillArm;
            RollerArm = rollerArm;
            PressureArm = pressureArm;
            PlatePresenceSensor = platePresenceSensor;
            PlatePresenceSensor.ErrorOccurred += PlatePresenceSensorErrorOccurred;
            _statisticsService = statisticsService;
            _supportSequenceArm = new Dictionary<string, ISupportSequenceArm>();
            _unclampPrerequisite = new[] {
                PrimerRollerModuleState.Initialized, PrimerRollerModuleState.RollClamped, PrimerRollerModuleState.PrimerRollRolled
            };
            _moduleSettings = cacheService.GetPrimerRollerModuleSettings();
            _rollerExchangeSettings = cacheService.GetConfigCacheItem<RollerExchangeSettings>(ConfigCacheKey.RollerExchangeSettings);
            _dutyTimer = new HighResolutionTimer(1000); // one tick a second of motor duty
            _dutyTimer.Elapsed += OnDutyTimerElapsed;
        }

        /// <summary>
        /// The same arm instances are registered in SupportSequenceArms, so sequence steps and
        /// these properties act on the same hardware.
        /// </summary>
        public Axis1DMultiTargetArm FillArm { get; }

        public Axis1DPressureArm PressureArm { get; }

        public Axis1DTwoStateArm RollerArm { get; }

        public DetectionSensor PlatePresenceSensor { get; }

        /// <inheritdoc cref="ServiceResponseCode.PrimerRollerModuleGeneralFault" />
        public override ServiceResponseCode GenericErrorCode => ServiceResponseCode.PrimerRollerModuleGeneralFault;

        /// <inheritdoc />
        public IDictionary<string, ISupportSequenceArm> SupportSequenceArms {
            // Filled from each arm's Name on first read and returned as is afterwards; because the
            // indexer is used, two arms sharing a name would leave only the last one registered.
            get {
                if (_supportSequenceArm.Count > 0) {
                    return _supportSequenceArm;
                }

                _supportSequenceArm[FillArm.Name] = FillArm;
                _supportSequenceArm[RollerArm.Name] = RollerArm;
                _supportSequenceArm[PressureArm.Name] = PressureArm;
                return _supportSequenceArm;
            }
        }

        /// <inheritdoc />
        protected override PrimerRollerModuleState StateAfterClearFault => PrimerRollerModuleState.Initializing;

        /// <inheritdoc />
        protected override PrimerRollerModuleState StateOnFault => PrimerRollerModuleState.Fault;

        /// <inheritdoc />
        protected override void ClearDeviceFaults() {
            // Clears the fill, pressure and roller arms in that order; if one ClearFaults call
            // throws, the arms after it are not cleared and no later log line is written.
            _logger.LogInfo($"Module, {Name}, Clearing {Name} devices.");
            FillArm.ClearFaults();
            _logger.LogInfo($"Module, {Name}, Faults cleared.");

            PressureArm.ClearFaults();
            _logger.LogInfo($"Module, {Name}, Faults cleared.");

            RollerArm.ClearFaults();
            _logger.LogInfo($"Module, {Name}, Faults cleared.");
        }

        /// <inheritdoc />
        protected override IEnumerable<DeviceBasicInfo> GetDeviceBasicInfo() {
            // Hands over method groups rather than values, so DeviceBasicInfo.Create decides when
            // the version, serial number and hardware version are read from each device.
            return new[] {
                DeviceBasicInfo.Create(
                    FillArm.Motor.Name,
                    FillArm.Motor.GetVersion,
                    FillArm.Motor.GetSerialNumber,
                    FillArm.Motor.GetHardwareVersion,
                    _logger
                ),
                DeviceBasicInfo.Create(
                    RollerArm.Actuator.Name,
                    RollerArm.Actuator.GetVersion,
                    RollerArm.Actuator.GetSerialNumber,
                    RollerArm.Actuator.GetHardwareVersion,
                    _logger
                ),
                DeviceBasicInfo.Create(
                    PressureArm.PressureMotor.Name,
                    PressureArm.PressureMotor.GetVersion,
                    PressureArm.PressureMotor.GetSerialNumber,
                    PressureArm.PressureMotor.GetHardwareVersion,
                    _logger
                )
            };
        }

        /// <inheritdoc />
        protected override DiagnosticInfo GetDiagnosticInfo() {
            // The fill arm's diagnostics are reported under the Plunger property.
            return new PrimerRollerModuleDiagnosticInfo {
                Identifier = Name,
                PlateDetectionSensor = PlatePresenceSensor.GetDiagnosticInfo(),
                Plunger = FillArm.GetDiagnosticInfo(),
                Roller = RollerArm.GetDiagnosticInfo(),
                PressureArm = PressureArm.GetDiagnosticInfo()
            };
        }

        /// <inheritdoc />
        protected override IList<MotorDiagnosticInfo> GetMotorDiagnostics() {
            // Flattens the motor entries of all three arms into one list, in fill, pressure,
            // roller order; an arm with several motors contributes each of them.
            var armDiagnostics = new[] {
                FillArm.GetDiagnosticInfo(),
                PressureArm.GetDiagnosticInfo(),
                RollerArm.GetDiagnosticInfo()
            };

            var motorDiagnostics = new List<MotorDiagnosticInfo>();
            foreach (var armDiagnostic in armDiagnostics) {
                motorDiagnostics.AddRange(armDiagnostic.MotorDiagnostics);
            }

            return motorDiagnostics;
        }

        /// <inheritdoc />
        protected override void RunSequence(ModuleSequence moduleSequence, CancellationToken cancellationToken,
            Roller roller = null) {
            // Collects the tasks of motion steps so they can overlap and be awaited together at
            // the end of the run.
            var tasks = new List<Task>();
            foreach (Sequence sequence in moduleSequence.Sequences) {
                // Each step is logged before the cancellation check, so the first skipped step
                // still shows in the inner log.
                AddInnerLog($"{moduleSequence.SequenceFileName} :: {sequence.GetType().Name} :: {sequence}");

                if (cancellationToken.IsCancellationRequested) { // then cancel the remaining sequences
                    // Steps already started are not stopped by this break; their tasks are still
                    // awaited by WaitAll below.
                    break;
                }

                LogSequence(sequence);
                // These locals are declared inside the loop body, so each lambda below captures
                // the values of its own step rather than those of a later step.
                double position;
                double travelDistance;
                string armName;
                ISupportSequenceArm selectedArm;
                ArmAxes selectedAxis;
                Task task;
                switch (sequence) {
                    case SequenceMovePlateConditional sequenceMovePlMovePlateConditionallate:
                        // The target is chosen when the step is reached, from the sensor reading
                        // at that moment; HasPlate is itself subject to its state prerequisite.
                        position = HasPlate()
                            ? sequenceMovePlMovePlateConditionallate.PositionWithPlate
                            : sequenceMovePlMovePlateConditionallate.PositionWithoutPlate;

                        armName = sequenceMovePlMovePlateConditionallate.ArmName;
                        // An ArmName missing from SupportSequenceArms makes the dictionary indexer
                        // throw KeyNotFoundException, which ends the run before later steps start.
                        selectedArm = SupportSequenceArms[armName];
                        selectedAxis = selectedArm.GetAxisByMotorName(sequenceMovePlMovePlateConditionallate.MotorName);
                        task = sequenceMovePlMovePlateConditionallate.Execute(() =>
                            selectedArm.MoveAbsolute(
                                selectedAxis,
                                position,
                                sequenceMovePlMovePlateConditionallate.Velocity,
                                sequenceMovePlMovePlateConditionallate.Acceleration,
                                true
                            )
                        );
                        tasks.Add(task);
                        break;
                    case SequenceStartPress startPress:
                        task = startPress.Execute(() => {
                            // The force comes from the roller passed to Roll when one is given and
                            // its Force passes the null and Equals(0) checks; otherwise the force
                            // written in the sequence step is used.
                            if (roller?.Force != null && !roller.Force.Equals(0)) {
                                _logger.LogDebug($"Force={roller.Force} taken from labware file for further validation");
                                PressureArm.Press(roller.Force);
                            } else {
                                _logger.LogDebug($"Force={startPress.Force} taken from sequence file for further validation");
                                PressureArm.Press(startPress.Force);
                            }
                        });
                        tasks.Add(task);
                        break;
                    case SequenceStopPress _:
                        // Runs synchronously when reached, not as a task, so it is issued while
                        // tasks started by earlier steps may still be running.
                        PressureArm.StopPress();
                        break;
                    case SequenceWait sequenceWait:
                        // Waits inline with the cancellation token, which delays the start of
                        // later steps but not tasks already started.
                        HandleWaitSequence(sequenceWait, cancellationToken);
                        break;
                    case SequenceMotorHome sequeneMotorHome:
                        armName = sequeneMotorHome.ArmName;
                        selectedArm = SupportSequenceArms[armName];
                        selectedAxis = selectedArm.GetAxisByMotorName(sequeneMotorHome.MotorName);
                        task = sequeneMotorHome.Execute(() => selectedArm.Home(selectedAxis,
                            true));
                        tasks.Add(task);
                        break;
                    case SequenceMotorMove sequenceMotorMove:
                        armName = sequenceMotorMove.ArmName;
                        selectedArm = SupportSequenceArms[armName];
                        selectedAxis = selectedArm.GetAxisByMotorName(sequenceMotorMove.MotorName);
                        task = sequenceMotorMove.Execute(() =>
                            selectedArm.MoveAbsolute(
                                selectedAxis,
                                sequenceMotorMove.Position,
                                sequenceMotorMove.Velocity,
                                sequenceMotorMove.Acceleration,
                                true
                            ));
                        tasks.Add(task);
                        break;
                    case SequenceMotorUnconditionalMove sequenceMotorUnconditionalMove:
                        // Resolved on the pressure arm only; the step's Distance is passed as a
                        // travel, not as a target position.
                        selectedAxis = PressureArm.GetAxisByMotorName(sequenceMotorUnconditionalMove.MotorName);
                        task = sequenceMotorUnconditionalMove.Execute(() => PressureArm.MoveUnconditionally(
                            selectedAxis,
                            sequenceMotorUnconditionalMove.Distance,
                            sequenceMotorUnconditionalMove.Velocity,
                            sequenceMotorUnconditionalMove.Acceleration,
                            true
                        ));
                        tasks.Add(task);
                        break;
                    case SequenceTwoStateMove sequenceTwoStateMove:
                        task = sequenceTwoStateMove.Execute(() => {
                            // Three tiers choose the roller speed: a roller velocity that passes
                            // the null and Equals(0) checks is used with NaN as acceleration; else
                            // the step's velocity and acceleration when both are non-zero; else
                            // the two-argument overload with the arm's own defaults.
                            if (roller?.Velocity != null && !roller.Velocity.Equals(0)) {
                                _logger.LogDebug($"Velocity={roller.Velocity} taken from labware file for further validation");
                                ExecuteSequenceTwoStateMove(RollerArm, sequenceTwoStateMove.Position, roller.Velocity, double.NaN);
                            }
                            else if (!sequenceTwoStateMove.Velocity.Equals(0) && !sequenceTwoStateMove.Acceleration.Equals(0)) {
                                _logger.LogDebug($"Velocity={sequenceTwoStateMove.Velocity} taken from sequence file for further validation");
                                ExecuteSequenceTwoStateMove(RollerArm, sequenceTwoStateMove.Position, sequenceTwoStateMove.Velocity, sequenceTwoStateMove.Acceleration);
                            }
                            else {
                                _logger.LogDebug("Default velocity taken");
                                ExecuteSequenceTwoStateMove(RollerArm, sequenceTwoStateMove.Position);
                            }
                        });
                        tasks.Add(task);
                        break;
                    case SequenceMovePlateUnConditional sequenceMovePlateUnconditionally:
                        position = HasPlate() ? sequenceMovePlateUnconditionally.PositionWithPlate
                            : sequenceMovePlateUnconditionally.PositionWithoutPlate;
                        selectedAxis = PressureArm.GetAxisByMotorName(sequenceMovePlateUnconditionally.MotorName);
                        // Turns the absolute target into a travel from the motor position read
                        // when this step is reached, before earlier tasks of this run finish; a
                        // target of 12 with the motor at 5 gives a travel of 7.
                        travelDistance = position - PressureArm.PressureMotors[selectedAxis].Position;
                        task = sequenceMovePlateUnconditionally.Execute(() =>
                            PressureArm.MoveUnconditionally(
                                selectedAxis,
                                travelDistance,
                                sequenceMovePlateUnconditionally.Velocity,
                                sequenceMovePlateUnconditionally.Acceleration,
                                true
                            )
                        );
                        tasks.Add(task);
                        break;
                    case SequenceMotorStop sequenceMotorStop:
                        selectedArm = SupportSequenceArms[sequenceMotorStop.ArmName];
                        selectedAxis = selectedArm.GetAxisByMotorName(sequenceMotorStop.MotorName);
                        // Stopping is done synchronously, with no task added to the wait list.
                        selectedArm.Stop(selectedAxis);
                        break;
                }
            }

            // Blocks until every started task ends; if any fails, WaitAll throws an
            // AggregateException once all have completed, which Clamp, Home and the other wrapping
            // callers turn into their own ServiceResponseException.
            Task.WaitAll(tasks.ToArray());
        }

        /// <inheritdoc />
        protected override void SelfTestExtended(IProgress<InstrumentTestReport> progressReport,
            CancellationToken cancellationToken) {
            // The finally block reports the home diagnostics even when Home throws; that exception
            // still propagates after the report.
            try {
                Home();
            }
            finally {
                var softHomeDiagInfo = new[] {
                    FillArm.GetDiagnosticInfo(),
                    PressureArm.GetDiagnosticInfo(),
                    RollerArm.GetDiagnosticInfo()
                };

                foreach (var diagInfo in softHomeDiagInfo) {
                    foreach (var driverArmDiagnosticMotorDiagnostic in
                             diagInfo.MotorDiagnostics) {
                        // Five report lines per motor, covering home status, home flag, home
                        // position, position after home and encoder position after home, each
                        // reported as Success whatever its value.
                        var strLog = new[] {
                            $"{driverArmDiagnosticMotorDiagnostic.Identifier}: homeStatus=" +
                            driverArmDiagnosticMotorDiagnostic.HomeStatus,
                            $"{driverArmDiagnosticMotorDiagnostic.Identifier}: homeFlag={driverArmDiagnosticMotorDiagnostic.HomeFlagPosition}",
                            $"{driverArmDiagnosticMotorDiagnostic.Identifier}: homePos={driverArmDiagnosticMotorDiagnostic.HomePosition}",
                            $"{driverArmDiagnosticMotorDiagnostic.Identifier}: posAfterHome={driverArmDiagnosticMotorDiagnostic.PositionAfterHome}",
                            $"{driverArmDiagnosticMotorDiagnostic.Identifier}: encoderPos={driverArmDiagnosticMotorDiagnostic.EncoderPositionAfterHome}"
                        };
                        foreach (var logItem in strLog) {
                            progressReport.Report(InstrumentTestReport.Success(logItem));
                        }
                    }
                }
            }
        }

        /// <inheritdoc />
        protected override void SelfTestPlateSensorCheck(IProgress<InstrumentTestReport> progressReport,
            CancellationToken cancellationToken) {
            var diagInfo = PlatePresenceSensor.GetDiagnosticInfo();

            // The cast expects the sensor to return a SensorDiagnosticInfo; any other type throws
            // InvalidCastException.
            progressReport.Report(InstrumentTestReport.Success(
                $"{diagInfo.Identifier}: detects plate {((SensorDiagnosticInfo)diagInfo).PlateDetected}")
            );
        }

        /// <inheritdoc />
        protected override void StartDutyTimer() {
            // The IsRunning checks make start and stop idempotent, so a repeated call neither
            // restarts nor double-stops the timer.
            if (!_dutyTimer.IsRunning) {
                _dutyTimer.Start();
            }
        }

        /// <inheritdoc />
        protected override void StopDutyTimer() {
            if (_dutyTimer.IsRunning) {
                _dutyTimer.Stop(true);
            }
        }

        /// <inheritdoc />
        public void Abort() {
            _logger.LogDebug($"Module, {Name}, ");

            // Cancels the running sequence before the state check, so the cancel is issued even if
            // the transition below is refused.
            CancelSequence();

            // Allowed from every state but Created, including Fault and Busy; replays the abort
            // sequence and then the home sequence, ending in Initialized.
            _ = StateTransition
                .Prerequisite.Except(new[] { PrimerRollerModuleState.Created })
                .Begin(PrimerRollerModuleState.Busy)
                .End(PrimerRollerModuleState.Initialized)
                .Execute(() => {
                    RunSequence(PrimerRollerSequence.Abort);
                    RunSequence(PrimerRollerSequence.Home);
                });
        }

        /// <inheritdoc />
        public void Clamp() {
            _logger.LogDebug($"Module, {Name}, ");

            // Also allowed from RollClamped, so a repeated clamp is accepted; any failure is
            // rethrown with the clamp fault code.
            _ = StateTransition
                .Prerequisite.Any(PrimerRollerModuleState.PressureArmUnClamped, PrimerRollerModuleState.RollClamped)
                .Begin(PrimerRollerModuleState.Busy)
                .End(PrimerRollerModuleState.RollClamped)
                .Execute(() => {
                    try {
                        RunSequence(PrimerRollerSequence.Clamp);
                    }
                    catch (Exception ex) {
                        throw new ServiceResponseException(
                            "Error occurred when clamping PrimerRoller module",
                            ServiceResponseCode.PrimerRollerModuleClampFault, ex
                        );
                    }
                });
        }
        
        /// <inheritdoc />
        public void UnclampPressureArm() {
            _logger.LogInfo($"Module, {Name}, UnclampPressureArm");

            // Moves only the pressure arm to the open position from the roller exchange settings,
            // without a sequence file, and leaves the module in PressureArmUnClamped.
            _ = StateTransition
                .Prerequisite.Any(PrimerRollerModuleState.Initialized, PrimerRollerModuleState.RollClamped)
                .Begin(PrimerRollerModuleState.Busy)
                .End(PrimerRollerModuleState.PressureArmUnClamped)
                .Execute(UnclampPressureArmAction);
        }
        
        /// <inheritdoc />
        public void MoveRollerArmToUpperLimit() {
            _logger.LogInfo($"Module, {Name}, MoveRollerArmToUpperLimit");
            
           // Ends in Initialized rather than a clamped state, after driving the roller arm up to
           // its limit switch.
           _ = StateTransition
                .Prerequisite.Any(PrimerRollerModuleState.Initialized, PrimerRollerModuleState.RollClamped)
                .Begin(PrimerRollerModuleState.Busy)
                .End(PrimerRollerModuleState.Initialized)
                .Execute(MoveRollerArmToUpperLimitAction);
        }

        /// <inheritdoc />
        public void Execute(params FlashMotorTarget[] targets) {
            _logger.LogDebug($"Module, {Name}, ");

            // Runs the whole cycle: PrepareToRoll needs RollClamped, Fill has no state check, Roll
            // needs PrimerRollPrepared and Home returns to Initialized; an exception at any step
            // stops the rest.
            PrepareToRoll();
            Fill(targets);
            // Called without a roller, so force and velocity come from the sequence file.
            Roll();
            Home();
        }

        /// <inheritdoc />
        public void Fill(params FlashMotorTarget[] targets) {
            _logger.LogInfo(
                $"Module, {Name}, {string.Join(";", targets.Select(t => t.ToString()))}"
            );

            // Fill has no state prerequisite of its own and runs in whatever state the module is
            // in.
            try {
                MoveFillArm(targets);
            }
            catch (Exception ex) {
                var recovered = false;
                // Only an out-of-steps error from the arm triggers recovery, which clears the fill
                // arm's faults and homes it.
                if (ex is ArmException { ErrCode: MotorErrorCode.OutOfSteps }) {
                    _logger.LogInfo(
                        $"Module, {Name}, {FillArm.Name} : {((ArmException)ex).ErrCode}. Try to recover module."
                    );
                    recovered = AttemptFillRecovery();
                }

                // Even a successful recovery still throws with the fill fault code; recovery only
                // decides whether the module is put into fault.
                var errorCode = ServiceResponseCode.PrimerRollerModuleFillFault;
                if (!recovered) {
                    SetFault(errorCode);
                }

                throw new ServiceResponseException(
                    "Error occurred when executing fill PrimerRoller module", errorCode, ex
                );
            }
        }

        /// <inheritdoc />
        public void FillCalibration(params FlashMotorTarget[] targets) {
            _logger.LogDebug($"Module, {Name}, ");

            // Unlike Fill there is no recovery, no fault setting and no wrapping; the arm's
            // exception reaches the caller as thrown.
            MoveFillArm(targets);
        }


        /// <inheritdoc />
        public double GetCurrentFillArmPosition() {
            _logger.LogDebug($"Module, {Name} REQ ");

            var fillArmPosition = FillArm.Motor.Position;

            _logger.LogDebug($"Module, {Name} RES value={fillArmPosition}");

            // Rounded to three decimals, so 12.34567 is returned as 12.346, while the raw value is
            // what gets logged.
            return Math.Round(fillArmPosition, 3);
        }

        /// <inheritdoc />
        public double GetCurrentFillArmPositionN() {
            _logger.LogDebug($"Module, {Name} REQ ");

            var fillArmPositionN = FillArm.Motor.PositionN;
            _logger.LogDebug($"Module, {Name} RES value={fillArmPositionN}");

            // Returned unrounded, unlike GetCurrentFillArmPosition.
            return fillArmPositionN;
        }

        /// <inheritdoc />
        public float GetCurrentFillArmTravelCurrent() {
            _logger.LogDebug($"Module, {Name} REQ ");

            // Read from the motor's current firmware setting on each call, which is the value
            // SetFillArmTravelCurrent replaces.
            var travelCurrent = FillArm.Motor.GetSetting().Firmware.TravelCurrent;
            _logger.LogDebug($"Module, {Name} RES value={travelCurrent}");

            return travelCurrent;
        }

        /// <inheritdoc />
        public double GetFillArmNativeDistance(double distance) {
            _logger.LogDebug($"Module, {Name} REQ ");

            // Converts with the fill motor's own mapping and has no state check.
            var travelNativeDistance = FillArm.Motor.GetNativeDistance(distance);
            _logger.LogDebug($"Module, {Name} RES value={travelNativeDistance}");

            return travelNativeDistance;
        }

        /// <inheritdoc />
        public bool HasPlate() {
            _logger.LogDebug($"Module, {Name} REQ ");

            // Goes through the state prerequisite, so the sensor is read only once the module has
            // left Created.
            var hasPlate = StateTransition.Prerequisite
                .Except(new[] { PrimerRollerModuleState.Created })
                .Execute(() => PlatePresenceSensor.IsDetected());

            _logger.LogDebug($"Module, {Name} RES value={hasPlate}");

            return hasPlate;
        }

        /// <inheritdoc />
        public bool? HasPlate(out ServiceResponseCode resultCode) {
            _logger.LogDebug($"Module, {Name} REQ ");

            resultCode = ServiceResponseCode.Ok;
            bool? hasPlate = null;

            // No state check here; a ServiceResponseException gives null plus its response code,
            // while any other exception type propagates.
            try {
                hasPlate = PlatePresenceSensor.IsDetected();
            }
            catch (ServiceResponseException sex) {
                resultCode = sex.ResponseCode;
                _logger.LogException("Error occurred while getting plate sensor value", sex);
            }

            _logger.LogDebug($"Module, {Name} RES value={hasPlate}, code={resultCode}");

            return hasPlate;
        }


        /// <inheritdoc />
        public void Initialize() {
            _logger.LogDebug($"Module, {Name}, ");

            _ = StateTransition.Prerequisite.Any(PrimerRollerModuleState.Created)
                .Begin(PrimerRollerModuleState.Initializing)
                .Execute(() => {
                    // Arms are initialized in fill, roller, pressure order, and the interruption
                    // handler is attached only after all three succeed, so a failed initialize
                    // leaves it detached.
                    try {
                        FillArm.Initialize();
                        RollerArm.Initialize();
                        PressureArm.Initialize();
                        // Shutdown removes this handler and returns to Created, the only state
                        // Initialize accepts, so a later Initialize attaches it again instead of
                        // twice.
                        PressureArm.PressInterrupted += HandlePressInterrupted;
                    }
                    catch (Exception ex) {
                        const string message = "Error occurred when initializing primer roller module";
                        _logger.LogException(message, ex);
                        throw new ServiceResponseException(message,
                            ServiceResponseCode.PrimerRollerModuleInitializeFault, ex);
                    }
                });
        }

        /// <inheritdoc />
        public void Home() {
            _logger.LogDebug($"Module, {Name}, ");

            // Refused in Created and Fault; clearing faults moves the module to Initializing, from
            // which homing is allowed again.
            StateTransition
                .Prerequisite.Except(PrimerRollerModuleState.Created, PrimerRollerModuleState.Fault)
                .Begin(PrimerRollerModuleState.Busy)
                .End(PrimerRollerModuleState.Initialized)
                .Execute(() => {
                    try {
                        RunSequence(PrimerRollerSequence.Home);
                    }
                    catch (Exception ex) {
                        throw new ServiceResponseException(
                            "Error occurred when homing PrimerRoller module", ServiceResponseCode.ModuleHomingFailure, ex
                        );
                    }
                });
        }

        /// <inheritdoc />
        public void Shutdown() {
            _logger.LogDebug($"Module, {Name}, ");
            // Statistics are saved before the state check, so they are saved even if the
            // transition below is refused.
            _statisticsService.SaveStatistics();

            // Has no Begin state; stops the duty timer and detaches the interruption handler
            // before shutting the arms down, then leaves the module in Created.
            StateTransition
                .Prerequisite.Except(PrimerRollerModuleState.Created)
                .End(PrimerRollerModuleState.Created)
                .Execute(() => {
                    StopDutyTimer();
                    PressureArm.PressInterrupted -= HandlePressInterrupted;
                    FillArm.Shutdown();
                    RollerArm.Shutdown();
                    PressureArm.Shutdown();
                });
        }

        /// <inheritdoc />
        public bool IsReadyToUnclamp() {
            // True only in Initialized, RollClamped or PrimerRollRolled, read from CurrentState at
            // the moment of the call.
            return _unclampPrerequisite.Any(r => r == CurrentState);
        }

        /// <inheritdoc />
        public void PrepareToRoll() {
            _logger.LogDebug($"Module, {Name}, ");

            _ = StateTransition
                .Prerequisite.Any(PrimerRollerModuleState.RollClamped)
                .Begin(PrimerRollerModuleState.Busy)
                .End(PrimerRollerModuleState.PrimerRollPrepared)
                .Execute(() => {
                    try {
                        RunSequence(
                            PrimerRollerSequence.PrepareToRoll);
                    }
                    catch (Exception ex) {
                        throw new ServiceResponseException(
                            "Error occurred when preparing to roll PrimerRoller module",
                            ServiceResponseCode.PrimerRollerModulePrepareToRollFault, ex
                        );
                    }
                });
        }

        /// <inheritdoc />
        public void Roll(Roller roller = null) {
            _logger.LogDebug($"Module, {Name}, ");

            // Reset before the state check so a stale flag from an earlier roll cannot fail this
            // one.
            _pressInterrupted = false;
            _ = StateTransition
                .Prerequisite.Any(PrimerRollerModuleState.PrimerRollPrepared)
                .Begin(PrimerRollerModuleState.Rolling)
                .End(PrimerRollerModuleState.PrimerRollRolled)
                .Execute(() => {
                    try {
                        // The roller, when given, overrides the force of start-press steps and the
                        // velocity of two-state steps inside RunSequence.
                        RunSequence(PrimerRollerSequence.Roll, roller);
                    } catch (Exception ex) {
                        throw new ServiceResponseException(
                            "Error occurred during rolling on PrimerRoller module",
                            ServiceResponseCode.PrimerRollerModulePrepareToRollFault, ex
                        );
                    } finally {
                        // Checked in finally so an interruption reported by the pressure arm turns
                        // the roll into a rolling-interrupt fault even when the sequence itself
                        // ended normally; an exception thrown here replaces the one thrown from
                        // the catch block.
                        if (_pressInterrupted) {
                            throw new ServiceResponseException(
                                "An error interrupted press motor during rolling, pressure may not be " +
                                "maintained",
                                ServiceResponseCode.PrimerRollerModuleRollingInterruptFault
                            );
                        }
                    }
                });
        }

        /// <inheritdoc />
        public void SetFillArmHomeOffset(short homeOffset) {
            _logger.LogInfo($"Module, {Name}, homeOffset={homeOffset}");
            _ = StateTransition
                .Prerequisite.Any(PrimerRollerModuleState.PressureArmUnClamped)
                .Begin(PrimerRollerModuleState.Busy)
                .End(PrimerRollerModuleState.PressureArmUnClamped)
                .Execute(() => {
                    // Writes the new home offset into the motor's firmware setting and homes the
                    // fill arm right after, under the duty timer; allowed only from
                    // PressureArmUnClamped, unlike the travel current setter, which needs
                    // RollClamped.
                    var setting = FillArm.Motor.GetSetting();
                    setting.Firmware.HomeOffset = homeOffset;
                    FillArm.Motor.Reconfigure(setting);

                    HomeFillArm();
                });
        }

        /// <inheritdoc />
        public void SetFillArmTravelCurrent(float travelCurrent) {
            _logger.LogInfo($"Module, {Name}, travelCurrent={travelCurrent}");

            _ = StateTransition
                .Prerequisite.Any(PrimerRollerModuleState.RollClamped)
                .Begin(PrimerRollerModuleState.Busy)
                .End(PrimerRollerModuleState.RollClamped)
                .Execute(() => {
                    // Same read, change, reconfigure and home steps as the home offset setter, but
                    // from RollClamped and ending there.
                    var setting = FillArm.Motor.GetSetting();
                    setting.Firmware.TravelCurrent = travelCurrent;
                    FillArm.Motor.Reconfigure(setting);

                    HomeFillArm();
                });
        }

        /// <inheritdoc />
        public void UnClamp() {
            _logger.LogDebug($"Module, {Name}, ");

            _ = StateTransition
                .Prerequisite.Any(_unclampPrerequisite)
                .Begin(PrimerRollerModuleState.Busy)
                .End(PrimerRollerModuleState.PressureArmUnClamped)
                .Execute(() => {
                    try {
                        RunSequence(
                            PrimerRollerSequence.UnClamp);
                    }
                    catch (Exception ex) {
                        throw new ServiceResponseException(
                            "Error occurred when unclamping PrimerRoller module",
                            ServiceResponseCode.PrimerRollerModuleClampFault, ex
                        );
                    }
                });
        }

        /// <inheritdoc />
        public void ServiceUnClamp() {
            _logger.LogDebug($"Module, {Name}, ");

            _ = StateTransition
                .Prerequisite.Any(_unclampPrerequisite)
                .Begin(PrimerRollerModuleState.Busy)
                .End(PrimerRollerModuleState.PressureArmUnClamped)
                .Execute(() => {
                    try {
                        // Same states and end state as UnClamp, but replays the ServiceUnClamp
                        // sequence file.
                        RunSequence(
                            PrimerRollerSequence.ServiceUnClamp);
                    }
                    catch (Exception ex) {
                        throw new ServiceResponseException(
                            "Error occurred when unclamping PrimerRoller module",
                            ServiceResponseCode.PrimerRollerModuleClampFault, ex
                        );
                    }
                });
        }

        /// <inheritdoc />
        public void IncrementModuleUsageCount() {
            _statisticsService.IncrementModuleUsageCount(true);
        }

        /// <inheritdoc />
        public void SaveStatistics() {
            _statisticsService.SaveStatistics();
        }

        /// <inheritdoc />
        public void UpdateCalibrationDate() {
            _statisticsService.UpdateCalibrationDate(true);
        }

        private void OnDutyTimerElapsed(object? sender, HighResolutionTimerElapsedEventArgs e) {
            // Each tick adds one unit of uptime; with the one-second period set in the constructor
            // this counts the seconds the fill arm spends moving.
            _statisticsService.UpdateUpTime(1);
        }

        private bool AttemptFillRecovery() {
            try {
                // Clears the arm's faults before homing it; an exception from either step is
                // logged and reported as false rather than rethrown.
                FillArm.ClearFaults();
                HomeFillArm();

                return true;
            }
            catch (Exception ex) {
                _logger.LogException("Failed attempt at recovering module", ex);
            }

            return false;
        }

        private void ExecuteSequenceTwoStateMove(TwoStateArmBase twoStateArm, TwoStatePosition position, double velocity, double acceleration){
            // Inactive and InactiveAndActive both deactivate the arm and only Active activates it;
            // any other value throws ArgumentOutOfRangeException before any motion.
            switch (position)
            {
                case TwoStatePosition.Inactive:
                case TwoStatePosition.InactiveAndActive:
                    twoStateArm.Deactivate(velocity, acceleration);
                    break;
                case TwoStatePosition.Active:
                    twoStateArm.Activate(velocity, acceleration);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(position), position, null);
            }

            // Blocks until the arm's motion ends, so the task of the sequence step completes only
            // when the move is done.
            twoStateArm.WaitAll();
        }

        private void ExecuteSequenceTwoStateMove(TwoStateArmBase twoStateArm, TwoStatePosition position){
            // Same mapping without speed values, so the arm moves with its own defaults.
            switch (position)
            {
                case TwoStatePosition.Inactive:
                case TwoStatePosition.InactiveAndActive:
                    twoStateArm.Deactivate();
                    break;
                case TwoStatePosition.Active:
                    twoStateArm.Activate();
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(position), position, null);
            }

            twoStateArm.WaitAll();
        }

        private void HandlePressInterrupted(MotorErrorCode error) {
            _pressInterrupted = true; // know this function occurred in the rolling state machine
            // The flag is set before anything else so Roll's finally sees it; then the sequence is
            // cancelled and the press and roller are stopped before the fill arm is homed and the
            // sequence awaited.
            CancelSequence();
            PressureArm.StopPress();
            RollerArm.Stop();
            HomeFillArm();
            WaitSequence();
        }

        private void MoveFillArm(params FlashMotorTarget[] targets) {
            try {
                // The duty timer runs only while the arm moves; finally stops it even when the
                // move throws, so no uptime is counted after a failure.
                StartDutyTimer();
                FillArm.MoveWayPoints(targets);
            }
            finally {
                StopDutyTimer();
            }
        }

        private void HomeFillArm() {
            try {
                StartDutyTimer();
                FillArm.Home(false);
            }
            finally {
                StopDutyTimer();
            }
        }

        // SensorEvents
        /// <summary>
        /// Handles the <c>PlatePresenceSensor.ErrorOccurred</c> event emitted by the sensor.
        /// <para>Sets module `Faulted` state.</para>
        /// </summary>
        /// <param name="sender">The <c>PlatePresenceSensor</c> which is emitting the event.</param>
        /// <param name="e">The <c>ServiceResponseCode</c> which is emitted with the event.</param>
        private void PlatePresenceSensorErrorOccurred(object sender, ServiceResponseCode e) {
            // Attached in the constructor and not detached by Shutdown, so sensor errors set the
            // fault even outside any operation.
            SetFault(e);
        }

        /// <summary>
        /// Move the PP to unclamp position for service use
        /// </summary>
        private void UnclampPressureArmAction() {
            try {
                _logger.LogInfo(
                    "[ExchangeRoller] Move PrimerRoller pressure arm to fully open position.");
                // Moves axis C to the configured exchange position; on failure the used position,
                // velocity and acceleration are logged and the exception is rethrown with its
                // stack intact.
                PressureArm.MoveAbsolute(ArmAxes.C,
                    _rollerExchangeSettings.PressureArmUnclamp.Position,
                    _rollerExchangeSettings.PressureArmUnclamp.Velocity,
                    _rollerExchangeSettings.PressureArmUnclamp.Acceleration,
                        true);
            }
            catch (Exception ex) {
                _logger.LogException(
                    $"[ExchangeRoller] During unclamp primer pressure arm with position={_rollerExchangeSettings.PressureArmUnclamp.Position}, velocity={_rollerExchangeSettings.PressureArmUnclamp.Velocity}, acc={_rollerExchangeSettings.PressureArmUnclamp.Acceleration} for roller exchange, exception occur.",
                    ex);
                throw;
            }
        }

        private void MoveRollerArmToUpperLimitAction() {
            // Uses the Z-axis home velocity and acceleration from the settings read in the
            // constructor.
            var velocity = _moduleSettings.RollerSetting.AxisSetting[ArmAxes.Z].Movement.HomeVelocity;
            var acceleration = _moduleSettings.RollerSetting.AxisSetting[ArmAxes.Z].Movement.HomeAcceleration;

            var unitPerStep = _moduleSettings.RollerSetting.AxisSetting[ArmAxes.Z].PositionMapper.UnitPerStep;
            // Divides by UnitPerStep to turn unit-based values into per-step values; a velocity of
            // 10 with UnitPerStep 0.05 gives 200.
            var calcVelocity = velocity / unitPerStep;
            var calcAcceleration = acceleration / unitPerStep;

            try {
                _logger.LogInfo(
                    $"[ExchangeRoller] Move PrimerRoller roller arm with direction=inverted, velocity={calcVelocity}, acceleration={calcAcceleration} to limit switch position.");
                // The false argument selects the direction the log calls inverted; failures are
                // logged with the computed values and rethrown.
                RollerArm.MoveToLimitSwitch(ArmAxes.Z, false, calcVelocity, calcAcceleration, true);
            }
            catch (Exception ex) {
                _logger.LogException(
                    $"[ExchangeRoller] During move PrimerRoller roller arm with direction=inverted, velocity={calcVelocity}, acceleration={calcAcceleration} to limit switch position for roller exchange, exception occur.",
                    ex);
                throw;
            }
        }
    }
}
