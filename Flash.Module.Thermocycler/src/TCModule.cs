/*
 * Drives one thermocycler station made of a single-axis clamper arm, a thermo controller and a
 * plate presence sensor, and exposes them as one module with a tracked state. Each public
 * operation is wrapped in a StateTransition chain that lists the states it may start from and the
 * states passed to Begin and End, then calls the driver and turns any failure into a logged
 * ServiceResponseException with an operation-specific code. Clamper movements are not coded
 * inline: named TCSequence entries are run by RunSequence, which performs waits in place and
 * collects motor moves as tasks to wait on at the end. Controller events are forwarded as this
 * module's events only while subscribed: Initialize subscribes, Restart unsubscribes around the
 * device restart, and ShutDown unsubscribes. UnclampIteration is shared state between the caller's
 * retry loop and RunSequence, where it picks the wait period of iterative wait steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Flash.Configuration.Sequence;
using Flash.Driver;
using Flash.Common.ServiceResponse;
using Flash.DataModel;
using Flash.DataModel.Microplate;
using Flash.Features.Business.HardwareStatistics.Abstractions;
using Flash.Module.Common;
using Flash.Module.Thermocycler.FunctionalFeatures;
using Flash.DataModel.Modules;
using Flash.Features.Business.Maintenance.SelfTesting.Abstractions;
using Flash.Utils.Time;
using Talbetra.Flash.Driver;
using Talbetra.Flash.Driver.Arm;
using Talbetra.Flash.Driver.Diagnostics;
using Talbetra.Flash.Driver.Motor;
using Talbetra.Flash.Driver.Sensor;
using Talbetra.Flash.Driver.ThermoController;
using Flash.Storages.Cache.Abstractions;
using Talbetra.Flash.Common.Logger;

namespace Flash.Module.Thermocycler
{
    /// <summary>
    /// Holds the module's devices, the statistics service and the unclamp retry counter; state
    /// checks and fault handling come from ModuleWithSequence through StateTransition, SetFault and
    /// the two state overrides below.
    /// </summary>
    public class TCModule : ModuleWithSequence<TCSequence, TCModuleState>, ITCModule
    {
        /// <summary>
        /// These public events are raised only from the private handlers further down, which are
        /// attached to the controller by SubscribeThermoEvent, so none of them fire before
        /// Initialize or while Restart has them detached.
        /// </summary>
        public event EventHandler RampingStarted;

        public event EventHandler ThermoControllerReStarted;

        public event EventHandler<CyclerMaintenanceCompletedEventArgs> CyclerMaintenanceCompleted;

        public event EventHandler<TCFinalTemperaturesDto> TemperatureReached;

        public event EventHandler<ServiceResponseCode> ErrorOccurred;

        public event EventHandler<TemperatureLoggingData> UpdateTemperatureLogs;

        public Axis1DArm ClamperArm { get; }

        public DetectionSensor PlatePresenceSensor { get; }

        public IOverUndershootFunction OverUndershootFunction { get; }

        /// <summary>
        /// 7,200,000 ms is 7,200 s, i.e. 120 minutes, the wait used by GetThermoStatus when the
        /// caller passes no timeout.
        /// </summary>
        private const long DEFAULT_THERMO_STATUS_TIMEOUT = 7200000; // Duration in miliseconds

        /// <summary>
        /// Set in the constructor to Idle and Initialized; UnClamp, ShortUnClamp,
        /// MoveToAvoidPlateCollision and IsReadyToUnclamp all test against this one array, so
        /// changing it changes all four together.
        /// </summary>
        private readonly TCModuleState[] _unclampPrerequisite;

        public IThermoController ThermoController { get; }

        public int MaxUnclampIterations { get; }

        /// <summary>
        /// One-based: RunSequence reads Periods[UnclampIteration - 1], so the value 1 selects the
        /// first period.
        /// </summary>
        public int UnclampIteration { get; private set; }

        /// <summary>
        /// These limits are read live from the controller on every access; the module stores no
        /// copy.
        /// </summary>
        public float MaxRampingSpeed => ThermoController.MaxRampSpeed;

        public float MaxTemp => ThermoController.MaxTemperature;

        public float MinAmbientTemp => ThermoController.MinAmbientTemperature;

        public float MinRampingSpeed => ThermoController.MinRampSpeed;

        public float MinTemp => ThermoController.MinTemperature;

        public override ServiceResponseCode GenericErrorCode => ServiceResponseCode.TCModuleError;

        protected override TCModuleState StateAfterClearFault => TCModuleState.Initialized;

        protected override TCModuleState StateOnFault => TCModuleState.Faulted;

        private readonly IThermocyclerStatisticsService _statisticsService;

        private readonly IDelayer _delayer;

        public TCModule(int id, Axis1DArm clamperArm, IThermoController thermoController, DetectionSensor platePresenceSensor,
            IOverUndershootFunction overUndershootFunction, int maxUnclampIterations,
            IThermocyclerStatisticsService statisticsService, IDelayer delayer, ICSWLogger logger, ICacheService cacheService)
            : base(ModuleType.Cycler, id, logger, cacheService)
        {
            ClamperArm = clamperArm;
            ThermoController = thermoController;
            PlatePresenceSensor = platePresenceSensor;
            // Attached in the constructor, unlike the controller events, so a sensor error faults
            // the module even before Initialize has run.
            PlatePresenceSensor.ErrorOccurred += PlatePresenceSensorErrorOccurred;
            OverUndershootFunction = overUndershootFunction;
            MaxUnclampIterations = maxUnclampIterations;
            // Starts at 1 because the iterative wait step subtracts one to index its period list.
            UnclampIteration = 1;
            _statisticsService = statisticsService;
            _delayer = delayer;
            _unclampPrerequisite = new[] { TCModuleState.Idle, TCModuleState.Initialized };
        }

        /// <summary>
        /// Clears the clamper before the controller; if the clamper call throws, the controller's
        /// faults are left uncleared and the second log line is not written.
        /// </summary>
        protected override void ClearDeviceFaults()
        {
            _logger.LogInfo($"Module, {Name}, Clearing {Name} devices.");
            ClamperArm.ClearFaults();
            _logger.LogInfo($"Module, {Name}, Faults cleared.");
            ThermoController.ClearFaults();
            _logger.LogInfo($"Module, {Name}, Faults cleared.");
        }

        /// <summary>
        /// Yields a single entry built from the clamper's motors only; the controller and sensor
        /// contribute no motor names.
        /// </summary>
        protected override IEnumerable<DeviceBasicInfo> GetDeviceBasicInfo()
        {
            yield return new DeviceBasicInfo
            {
                NumberOfMotors = ClamperArm.Motors.Count,
                Type = DeviceType.Module | DeviceType.TC,
                MotorNameList = ClamperArm.Motors.ToList().Select(m => m.Value.Name).ToList()
            };
        }

        protected override DiagnosticInfo GetDiagnosticInfo()
        {
            // The controller's diagnostic result is cast to CyclerDiagnosticInfo, so a controller
            // returning another DiagnosticInfo type makes this throw InvalidCastException.
            return new TCModuleDiagnosticInfo
            {
                Identifier = Name,
                Clamper = ClamperArm.GetDiagnosticInfo(),
                PlateDetectionSensor = PlatePresenceSensor.GetDiagnosticInfo(),
                Cycler = (CyclerDiagnosticInfo)ThermoController.GetDiagnosticInfo()
            };
        }

        /// <summary>
        /// Only the clamper has motors, so its motor list is the module's whole motor diagnostic
        /// set.
        /// </summary>
        protected override IList<MotorDiagnosticInfo> GetMotorDiagnostics()
        {
            var clamperDiag = ClamperArm.GetDiagnosticInfo();

            return clamperDiag.MotorDiagnostics.ToList();
        }

        /// <summary>
        /// Steps run in file order on the calling thread; wait steps block before the next step
        /// starts, while home and move steps are only started and collected, so several motor moves
        /// can overlap until the final WaitAll.
        /// </summary>
        protected override void RunSequence(ModuleSequence moduleSequence, CancellationToken cancellationToken, Roller roller = null)
        {
            var pendingTasks = new List<Task>();
            foreach (var sequence in moduleSequence.Sequences)
            {
                // Each step is logged before the cancellation check, so the step at which an abort
                // happened still appears in the inner log.
                AddInnerLog($"{moduleSequence.SequenceFileName} :: {sequence.GetType().Name} :: {sequence}");

                // Cancellation is only checked between steps; motor tasks already started are not
                // stopped and are still waited on at the end.
                if (cancellationToken.IsCancellationRequested) break; // abort

                LogSequence(sequence);

                // Declared inside the loop body so each lambda below captures this iteration's arm
                // and axis rather than the values of a later step.
                ISupportSequenceArm? selectedArm = null;
                ArmAxes? selectedAxis = null;

                switch (sequence)
                {
                    case SequenceWait sequenceWait:
                        HandleWaitSequence(sequenceWait, cancellationToken);
                        break;
                    case SequenceIterativeWait sequenceIterativeWait:
                        try
                        {
                            // Example: with Periods {2000, 5000} the first iteration waits 2000
                            // ms, the second 5000 ms, and the third indexes position 2, which is
                            // past the end and lands in the handler below.
                            var p = sequenceIterativeWait.Periods[UnclampIteration - 1];
                            // Waiting with the token makes a cancellation end the delay early; the
                            // resulting OperationCanceledException is caught below so the loop
                            // goes on to its own cancellation check and stops there.
                            _delayer.DelayAsync(TimeSpan.FromMilliseconds(p), cancellationToken).Wait(cancellationToken);
                        }
                        catch (IndexOutOfRangeException)
                        {
                            // iteration is out of range of givens periods, just wait for the last period
                            if (sequenceIterativeWait.Periods.Any())
                            {
                                // Past the last configured period the final value is reused, so
                                // with {2000, 5000} every later iteration waits 5000 ms. A
                                // cancellation during this wait is not caught by the
                                // OperationCanceledException clause, because sibling catch clauses
                                // do not cover exceptions thrown inside each other, so it leaves
                                // RunSequence.
                                _delayer.DelayAsync(TimeSpan.FromMilliseconds(sequenceIterativeWait.Periods.Last()), cancellationToken).Wait(cancellationToken);
                            }
                            else
                            {
                                // With no periods configured at all, a fixed five minutes is
                                // waited instead.
                                _delayer.DelayAsync(TimeSpan.FromMinutes(5), cancellationToken).Wait(cancellationToken);
                            }
                        }
                        catch (OperationCanceledException) { }

                        break;
                    case SequenceMotorHome sequenceMotorHome:
                    {
                        selectedArm = ClamperArm;
                        // The axis comes from the motor name in the step; if the lookup yields
                        // null, the cast inside the lambda throws InvalidOperationException when
                        // the step runs.
                        selectedAxis = selectedArm.GetAxisByMotorName(sequenceMotorHome.MotorName);

                        // The step's Execute is given the arm call as a delegate and returns a
                        // task that is collected here rather than awaited, so the next step starts
                        // at once.
                        var t = sequenceMotorHome.Execute(() => selectedArm.Home((ArmAxes)selectedAxis));
                        pendingTasks.Add(t);
                        break;
                    }
                    case SequenceMotorMove sequenceMotorMove:
                    {
                        selectedArm = ClamperArm;
                        selectedAxis = selectedArm.GetAxisByMotorName(sequenceMotorMove.MotorName);

                        // Position, velocity and acceleration are passed straight from the step;
                        // the module applies no limits of its own.
                        var t = sequenceMotorMove.Execute(() =>
                            selectedArm.MoveAbsolute((ArmAxes)selectedAxis, sequenceMotorMove.Position, sequenceMotorMove.Velocity, sequenceMotorMove.Acceleration));
                        pendingTasks.Add(t);
                        break;
                    }
                    default:
                        // An unsupported step type throws at once, before any motor tasks started
                        // earlier in this run are waited on.
                        throw new NotSupportedException($"{GetType()} does not support sequence of type {sequence.GetType()}");
                }
            }

            // Any motor task failure surfaces here as an AggregateException; every public caller
            // of RunSequence catches Exception and rewraps it with its own response code.
            Task.WaitAll(pendingTasks.ToArray());
        }

        /// <summary>
        /// Runs the base checks first, then a single communication check: one GetStatus call whose
        /// result is ignored, only whether it throws matters.
        /// </summary>
        protected override void SelfTest(IProgress<InstrumentTestReport> progressReport, CancellationToken cancellationToken)
        {
            base.SelfTest(progressReport, cancellationToken);

            progressReport.Report(InstrumentTestReport.PreProcess("# Cycler board COMM check"));

            string errorString = "";
            try
            {
                ThermoController.GetStatus();
                errorString = "SUCCESS";
            }
            catch (TeldedexDeviceException ex)
            {
                // Device errors report their result code in the text; only the unknown-exception
                // branch also writes to the log.
                errorString = $"ERR {ex.ResultCode}";
            }
            catch (Exception ex)
            {
                errorString = $"ERR (UNKNOWN)";
                _logger.LogException("SelfTest Cycler GetStatus Error", ex);
            }
            finally
            {
                // Reported through Success in every case, from the finally block, so pass or fail
                // is carried only by the text, which ends in SUCCESS or an ERR string.
                var result = InstrumentTestReport.Success($"{ThermoController.TCDeviceID}: {errorString}");
                progressReport.Report(result);
            }
        }

        /// <summary>
        /// Homes the clamper through Home, so this test needs the module in Cooling, Initialized or
        /// Error; the finally block reports five lines per clamper motor even when homing throws,
        /// after which the exception still propagates.
        /// </summary>
        protected override void SelfTestExtended(IProgress<InstrumentTestReport> progressReport, CancellationToken cancelToken)
        {
            try
            {
                Home();
            }
            finally
            {
                var clamperDiag = ClamperArm.GetDiagnosticInfo();
                foreach (var motorDiag in clamperDiag.MotorDiagnostics)
                {
                    var messages = new[]
                    {
                        $"{motorDiag.Identifier}: homeStatus=" + motorDiag.HomeStatus,
                        $"{motorDiag.Identifier}: homeFlag={motorDiag.HomeFlagPosition}",
                        $"{motorDiag.Identifier}: homePos={motorDiag.HomePosition}",
                        $"{motorDiag.Identifier}: posAfterHome={motorDiag.PositionAfterHome}",
                        $"{motorDiag.Identifier}: encoderPos={motorDiag.EncoderPositionAfterHome}",
                    };
                    foreach (string s in messages) progressReport.Report(InstrumentTestReport.Success(s));
                }
            }
        }

        /// <summary>
        /// Reads the sensor's diagnostic snapshot once and reports whether it currently sees a
        /// plate.
        /// </summary>
        protected override void SelfTestPlateSensorCheck(IProgress<InstrumentTestReport> progressReport, CancellationToken cancellationToken)
        {
            var diag = PlatePresenceSensor.GetDiagnosticInfo();
            progressReport.Report(InstrumentTestReport.Success($"{diag.Identifier}: detects plate {diag.PlateDetected}"));
        }

        public void ResetUnclampIterations()
        {
            // Returns the counter to its one-based start so the next unclamp attempt uses the
            // first iterative wait period.
            UnclampIteration = 1;
        }

        public void IncreaseUnclampIteration()
        {
            // The check runs before the increment, so the counter can reach MaxUnclampIterations +
            // 1. Example with a maximum of 3: calls move it 1→2→3→4, and only the call made at 4
            // throws.
            if (UnclampIteration > MaxUnclampIterations)
            {
                throw new InvalidOperationException("Cannot increase iteration over max value.");
            }

            UnclampIteration++;
        }

        /// <summary>
        /// Allowed only from Idle and declares no state change; the controller call is expected to
        /// stop a process begun with StartCyclerMaintenance.
        /// </summary>
        public void AbortCyclerMaintenance(CyclerMaintenanceType type)
        {
            StateTransition.Prerequisite.Any(TCModuleState.Idle)
                .Execute(() =>
                {
                    try
                    {
                        ThermoController.AbortMaintenanceProcess(type);
                    }
                    catch (Exception ex)
                    {
                        var message = $"Error occurred when aborting maintenance process of TCModule{ID}";
                        _logger.LogException(message, ex);
                        throw new ServiceResponseException(message, ServiceResponseCode.TCAbortFailed, ex);
                    }
                });
        }

        /// <summary>
        /// Allowed only from Idle; the module is Cooling while the CoolingDown sequence runs and
        /// Idle after it, and failures carry TCModuleCoolDownFailed.
        /// </summary>
        public void CoolingDown()
        {
            StateTransition.Prerequisite.Any(TCModuleState.Idle)
                .Begin(TCModuleState.Cooling)
                .End(TCModuleState.Idle)
                .Execute(() =>
                {
                    try
                    {
                        RunSequence(TCSequence.CoolingDown);
                    }
                    catch (Exception ex)
                    {
                        var message = $"Error occurred while cooling down TCModule{ID}";
                        _logger.LogException(message, ex);
                        throw new ServiceResponseException(message, ServiceResponseCode.TCModuleCoolDownFailed, ex);
                    }
                });
        }

        /// <summary>
        /// Only valid from Enabled, the state EnableThermoControl leaves behind, and ends in Idle;
        /// failures carry TCModuleCoolDownFailed.
        /// </summary>
        public void DisableThermoControl()
        {
            StateTransition.Prerequisite.Any(TCModuleState.Enabled)
                .Begin(TCModuleState.Error)
                .End(TCModuleState.Idle)
                .Execute(() =>
                {
                    try
                    {
                        ThermoController.Disable();
                    }
                    catch (Exception ex)
                    {
                        var message = $"Error occurred when disabling TCModule{ID}";
                        _logger.LogException(message, ex);
                        throw new ServiceResponseException(message, ServiceResponseCode.TCModuleCoolDownFailed, ex);
                    }
                });
        }

        /// <summary>
        /// Allowed only from Idle with no declared state change; failures are reported with
        /// TCAbortFailed, as for the maintenance calls.
        /// </summary>
        public void EnableCalibrationCartridge()
        {
            StateTransition.Prerequisite.Any(TCModuleState.Idle)
                .Execute(() =>
                {
                    try
                    {
                        ThermoController.EnableCalibrationCartridge();
                    }
                    catch (Exception ex)
                    {
                        var message = $"Error occurred when enabling cartridge process of TCModule{ID}";
                        _logger.LogException(message, ex);
                        throw new ServiceResponseException(message, ServiceResponseCode.TCAbortFailed, ex);
                    }
                });
        }

        /// <summary>
        /// Mirror of EnableCalibrationCartridge with the same Idle prerequisite and response code.
        /// </summary>
        public void DisableCalibrationCartridge()
        {
            StateTransition.Prerequisite.Any(TCModuleState.Idle)
                .Execute(() =>
                {
                    try
                    {
                        ThermoController.DisableCalibrationCartridge();
                    }
                    catch (Exception ex)
                    {
                        var message = $"Error occurred when disabling cartridge process of TCModule{ID}";
                        _logger.LogException(message, ex);
                        throw new ServiceResponseException(message, ServiceResponseCode.TCAbortFailed, ex);
                    }
                });
        }

        /// <summary>
        /// Moves Idle to Enabled; SetTemperature and SetGradientTemperature require Enabled, so
        /// this call must come first for any temperature setting to be accepted.
        /// </summary>
        public void EnableThermoControl()
        {
            StateTransition.Prerequisite.Any(TCModuleState.Idle)
                .Begin(TCModuleState.Error)
                .End(TCModuleState.Enabled)
                .Execute(() =>
                {
                    try
                    {
                        ThermoController.Enable();
                    }
                    catch (Exception ex)
                    {
                        var message = $"Error occurred when enabling TCModule{ID}";
                        _logger.LogException(message, ex);
                        throw new ServiceResponseException(message, ServiceResponseCode.TCModuleHeatUpFailed, ex);
                    }
                });
        }

        /// <summary>
        /// Only triggers the controller call; nothing is returned to the caller from this method.
        /// </summary>
        public void GetThermoCyclerCartridgeTemperatures()
        {
            StateTransition.Prerequisite.Except(TCModuleState.NotInitialized)
                .Execute(() =>
                {
                    try
                    {
                        ThermoController.GetCyclerCartridgeTemperatures();
                    }
                    catch (Exception ex)
                    {
                        var message = $"Error occurred when Getting TCModule{ID} cycler cartridge temperatures";
                        _logger.LogException(message, ex);
                        throw new ServiceResponseException(message, ServiceResponseCode.TCModuleError, ex);
                    }
                });
        }

        public void GetThermoCyclerTemperatures()
        {
            StateTransition.Prerequisite.Except(TCModuleState.NotInitialized)
                .Execute(() =>
                {
                    try
                    {
                        ThermoController.GetCyclerTemperatures();
                    }
                    catch (Exception ex)
                    {
                        var message = $"Error occurred when Getting TCModule{ID} cycler temperatures";
                        _logger.LogException(message, ex);
                        throw new ServiceResponseException(message, ServiceResponseCode.TCModuleError, ex);
                    }
                });
        }

        /// <summary>
        /// Returns the controller's maintenance status value unchanged, in any state except
        /// NotInitialized.
        /// </summary>
        public int GetThermoMaintenanceStatus()
        {
            return StateTransition.Prerequisite.Except(TCModuleState.NotInitialized)
                .Execute(() =>
                {
                    try
                    {
                        return ThermoController.GetCyclerMaintenanceStatus();
                    }
                    catch (Exception ex)
                    {
                        var message = $"Error occurred when Getting TCModule{ID} status";
                        _logger.LogException(message, ex);
                        throw new ServiceResponseException(message, ServiceResponseCode.TCModuleError, ex);
                    }
                });
        }

        /// <summary>
        /// Reads the serial number in any state except NotInitialized; failures use the same log
        /// message as the status calls.
        /// </summary>
        public string GetCartridgeSerialNumber()
        {
            return StateTransition.Prerequisite.Except(TCModuleState.NotInitialized)
                .Execute(() =>
                {
                    try
                    {
                        return ThermoController.GetCartridgeSerialNumber();
                    }
                    catch (Exception ex)
                    {
                        var message = $"Error occurred when Getting TCModule{ID} status";
                        _logger.LogException(message, ex);
                        throw new ServiceResponseException(message, ServiceResponseCode.TCModuleError, ex);
                    }
                });
        }

        /// <summary>
        /// Uses RunWithTimeout so a status request that hangs returns control after the timeout,
        /// 120 minutes by default, instead of blocking forever; a timeout is only logged, not
        /// treated as an error.
        /// </summary>
        public void GetThermoStatus(TimeSpan? timeout = null)
        {
            StateTransition.Prerequisite.Except(TCModuleState.NotInitialized)
                .Execute(() =>
                {
                    try
                    {
                        RunWithTimeout(
                            action: () =>
                            {
                                ThermoController.GetStatus();
                            },
                            timeout: timeout ?? TimeSpan.FromMilliseconds(DEFAULT_THERMO_STATUS_TIMEOUT)
                        );
                    }
                    catch (Exception ex)
                    {
                        var message = $"Error occurred when Getting TCModule{ID} status";
                        _logger.LogException(message, ex);
                        throw new ServiceResponseException(message, ServiceResponseCode.TCModuleError, ex);
                    }
                });
        }

        /// <summary>
        /// Returns the controller's temperature reading as is, in any state except NotInitialized.
        /// </summary>
        public float GetThermoTemperature()
        {
            return StateTransition.Prerequisite.Except(TCModuleState.NotInitialized)
                .Execute(() =>
                {
                    try
                    {
                        return ThermoController.GetTemperature();
                    }
                    catch (Exception ex)
                    {
                        var message = $"Error occurred when Getting TCModule{ID} temperature";
                        _logger.LogException(message, ex);
                        throw new ServiceResponseException(message, ServiceResponseCode.TCModuleError, ex);
                    }
                });
        }

        /// <summary>
        /// Has no try block, so a sensor exception passes to the caller unwrapped after the state
        /// check.
        /// </summary>
        public bool HasPlate()
        {
            return StateTransition.Prerequisite.Except(TCModuleState.NotInitialized)
                .Execute(() =>
                {
                    return PlatePresenceSensor.IsDetected();
                });
        }

        /// <summary>
        /// Skips the state check and never throws ServiceResponseException: on such an error it
        /// returns null and hands the exception's code back through resultCode, while other
        /// exception types still propagate.
        /// </summary>
        public bool? HasPlate(out ServiceResponseCode resultCode)
        {
            _logger.LogDebug($"Module, {Name} REQ ");

            resultCode = ServiceResponseCode.Ok;

            bool? plateExists = null;

            try
            {
                plateExists = PlatePresenceSensor.IsDetected();
            }
            catch (ServiceResponseException ex)
            {
                resultCode = ex.ResponseCode;
                _logger.LogException("Error occurred while getting plate sensor value", ex);
            }

            _logger.LogDebug($"Module, {Name} RES value={plateExists}, code={resultCode}");

            return plateExists;
        }

        /// <summary>
        /// Allowed only from NotInitialized, so the handlers cannot be attached twice by a second
        /// call. The controller is initialized before the clamper, events are subscribed only after
        /// both succeed, and the uptime statistic is then recorded from the controller's duty
        /// minutes.
        /// </summary>
        public void Initialize()
        {
            StateTransition.Prerequisite.Any(TCModuleState.NotInitialized)
                .Begin(TCModuleState.Error)
                .End(TCModuleState.Initialized)
                .Execute(() =>
                {
                    try
                    {
                        ThermoController.Initialize();
                        ClamperArm.Initialize();
                        SubscribeThermoEvent();
                        _statisticsService.UpdateControllerUpTime(ThermoController.CyclerDutyMinutes);
                    }
                    catch (Exception ex)
                    {
                        _logger.LogException("Error occurred when initializing the TCModule", ex);
                        throw new ServiceResponseException("Error occurred when initializing the TCModule",
                            ServiceResponseCode.ModuleInitializationFailed, ex);
                    }
                });
        }

        /// <summary>
        /// True only in Idle or Initialized, the same states UnClamp accepts, so callers can test
        /// before trying rather than catch a refused transition.
        /// </summary>
        public bool IsReadyToUnclamp()
        {
            return _unclampPrerequisite.Any(e => e == CurrentState);
        }

        /// <summary>
        /// Moves the clamper clear first, which needs Idle or Initialized, and then sets the
        /// plate-stuck fault; if the move throws, SetFault is not reached.
        /// </summary>
        public void PlateStuck()
        {
            MoveToAvoidPlateCollision();

            SetFault(ServiceResponseCode.TCModulePlateStuck);
        }

        /// <summary>
        /// Events are detached before the device restart so nothing the controller raises during it
        /// is forwarded, and the finally block re-attaches them even when the restart fails. Only
        /// TeldedexDeviceUnableToSendException is rewrapped; other exceptions leave unchanged.
        /// </summary>
        public void Restart()
        {
            StateTransition.Prerequisite.Except(TCModuleState.NotInitialized)
                .Execute(() =>
                {
                    try
                    {
                        UnsubscribeThermoEvent();
                        try
                        {
                            ThermoController.Restart();
                        }
                        finally
                        {
                            SubscribeThermoEvent();
                        }
                    }
                    catch (TeldedexDeviceUnableToSendException ex)
                    {
                        var message = $"Error occurred when restarting TCModule{ID}";
                        _logger.LogException(message, ex);
                        throw new ServiceResponseException(message, ServiceResponseCode.TCAbortFailed, ex);
                    }
                });
        }

        /// <summary>
        /// Runs the action on the thread pool and waits up to the timeout. On timeout it logs and
        /// returns normally while the action keeps running in the background; if the action fails
        /// within the timeout, its first inner exception is rethrown in place of the
        /// AggregateException.
        /// </summary>
        public void RunWithTimeout(Action action, TimeSpan timeout)
        {
            var task = Task.Run(action);
            try
            {
                bool isCompleted = task.Wait(timeout);
                if (!isCompleted)
                    _logger.LogInfo($"On Module {Name} during GetThermoStatus - request timeout out");
            }
            catch (AggregateException ae)
            {
                if (ae.InnerException != null)
                    throw ae.InnerException;
            }
        }

        /// <summary>
        /// Requires Enabled and leaves the state unchanged, so repeated set points can be sent
        /// while enabled.
        /// </summary>
        public void SetTemperature(float temperature, float rampSpeed)
        {
            StateTransition.Prerequisite.Any(TCModuleState.Enabled)
                .Execute(() =>
                {
                    try
                    {
                        ThermoController.SetTargetTemperature(temperature, rampSpeed);
                    }
                    catch (Exception ex)
                    {
                        var message = $"Error occurred when Setting Temperature TCModule{ID}";
                        _logger.LogException(message, ex);
                        throw new ServiceResponseException(message, ServiceResponseCode.TCModuleSetTemperatureFailed, ex);
                    }
                });
        }

        /// <summary>
        /// The gradient array goes to the controller as given; no length or range check is made
        /// here.
        /// </summary>
        public void SetGradientTemperature(float[] gradient, float rampSpeed)
        {
            StateTransition.Prerequisite.Any(TCModuleState.Enabled)
                .Execute(() =>
                {
                    try
                    {
                        ThermoController.SetTargetGradientTemperature(gradient, rampSpeed);
                    }
                    catch (Exception ex)
                    {
                        var message = $"Error occurred when Setting Temperature TCModule{ID}";
                        _logger.LogException(message, ex);
                        throw new ServiceResponseException(message, ServiceResponseCode.TCModuleSetTemperatureFailed, ex);
                    }
                });
        }

        /// <summary>
        /// Statistics are saved before the state check, so they are written even if the transition
        /// is then refused. Events are detached first, then the clamper and controller are shut
        /// down in that order; an UnableToSend error is logged and not rethrown, though if it comes
        /// from the clamper the controller shutdown call is skipped.
        /// </summary>
        public void ShutDown()
        {
            _statisticsService.SaveStatistics();
            StateTransition.Prerequisite.Except(TCModuleState.NotInitialized)
                .Begin(TCModuleState.Error)
                .End(TCModuleState.NotInitialized)
                .Execute(() =>
                {
                    try
                    {
                        UnsubscribeThermoEvent();
                        ClamperArm.Shutdown();
                        ThermoController.Shutdown();
                    }
                    catch (TeldedexDeviceUnableToSendException ex)
                    {
                        _logger.LogException("TCModule.ShutDown: ", ex);
                    }
                });
        }

        /// <summary>
        /// Allowed only from Idle; completion is reported later through the
        /// CyclerMaintenanceCompleted event forwarded by OnCyclerMaintenanceCompleted.
        /// </summary>
        public void StartCyclerMaintenance(CyclerMaintenanceType type)
        {
            StateTransition.Prerequisite.Any(TCModuleState.Idle)
                .Execute(() =>
                {
                    try
                    {
                        ThermoController.StartMaintenanceProcess(type);
                    }
                    catch (Exception ex)
                    {
                        var message = $"Error occurred when starting maintenance process of TCModule{ID}";
                        _logger.LogException(message, ex);
                        throw new ServiceResponseException(message, ServiceResponseCode.TCAbortFailed, ex);
                    }
                });
        }

        /// <summary>
        /// Runs the UnClamp sequence from Idle or Initialized and ends in UnClamped; any iterative
        /// wait step in it uses the current UnclampIteration.
        /// </summary>
        public void UnClamp()
        {
            StateTransition.Prerequisite.Any(_unclampPrerequisite)
                .Begin(TCModuleState.Error)
                .End(TCModuleState.UnClamped)
                .Execute(() =>
                {
                    try
                    {
                        RunSequence(TCSequence.UnClamp);
                    }
                    catch (Exception ex)
                    {
                        var message = $"Error occurred while unclamping TCModule{ID} - sequence used {TCSequence.UnClamp}";
                        _logger.LogException(message, ex);
                        throw new ServiceResponseException(message, ServiceResponseCode.TCModuleUnclampFailed, ex);
                    }
                });
        }

        /// <summary>
        /// Same prerequisites, states and error code as UnClamp; only the sequence run differs.
        /// </summary>
        public void ShortUnClamp()
        {
            StateTransition.Prerequisite.Any(_unclampPrerequisite)
                .Begin(TCModuleState.Error)
                .End(TCModuleState.UnClamped)
                .Execute(() =>
                {
                    try
                    {
                        RunSequence(TCSequence.ShortUnClamp);
                    }
                    catch (Exception ex)
                    {
                        var message = $"Error occurred while unclamping TCModule{ID} - sequence used {TCSequence.ShortUnClamp}";
                        _logger.LogException(message, ex);
                        throw new ServiceResponseException(message, ServiceResponseCode.TCModuleUnclampFailed, ex);
                    }
                });
        }

        public void SaveStatistics() => _statisticsService.SaveStatistics();

        public void UpdateCalibrationDate() => _statisticsService.UpdateCalibrationDate();

        public void IncrementStickyPlateSituationsCount()
        {
            _statisticsService.IncrementStickyPlateSituationsCount();
        }

        /// <summary>
        /// Reads CyclerDutyMinutes once for each statistic, so both updates take the controller's
        /// duty value at call time, and the usage count is then raised by one.
        /// </summary>
        public void IncrementModuleUsageCount()
        {
            _statisticsService.UpdateControllerUpTime(ThermoController.CyclerDutyMinutes);
            _statisticsService.UpdateTotalDutyMinutes(ThermoController.CyclerDutyMinutes);
            _statisticsService.IncrementModuleUsageCount();
        }

        /// <summary>
        /// Five controller codes map to TCAbortFailed and every other code maps to TCModuleError;
        /// e.g. HeatUpTimeout gives TCAbortFailed.
        /// </summary>
        private void OnCyclerErrorOccurred(object sender, TCErrorCode e)
        {
            ServiceResponseCode response = e switch
            {
                TCErrorCode.HeatingOrCoolingRateExceeded or TCErrorCode.OvershootingErrorOccurred
                    or TCErrorCode.HeatUpTimeout or TCErrorCode.BoardWaterDensityLowError
                    or TCErrorCode.TemperatureUnstable => ServiceResponseCode.TCAbortFailed,
                _ => ServiceResponseCode.TCModuleError
            };

            // The fault is recorded before subscribers are notified, and the controller, not this
            // module, is passed on as sender.
            SetFault(response);

            ErrorOccurred?.Invoke(sender, response);
        }

        private void OnCyclerMaintenanceCompleted(object sender, CyclerMaintenanceCompletedEventArgs e)
        {
            CyclerMaintenanceCompleted?.Invoke(this, e);
        }

        /// <summary>
        /// Generic device errors ignore the controller code: each one becomes TCModuleError.
        /// </summary>
        private void OnErrorOccurred(object? sender, TCErrorCode e)
        {
            SetFault(ServiceResponseCode.TCModuleError);
            ErrorOccurred?.Invoke(sender, ServiceResponseCode.TCModuleError);
        }

        /// <summary>
        /// Forwards each temperature log update and writes one info log entry per update.
        /// </summary>
        private void OnTemperatureLogUpdate(object? sender, TemperatureLoggingData e)
        {
            UpdateTemperatureLogs?.Invoke(sender, e);
            _logger.LogInfo($"Module, {Name}, Overshooting invoked");
        }

        private void OnTemperatureReached(object sender, TCFinalTemperaturesDto e)
        {
            TemperatureReached?.Invoke(sender, e);
        }

        /// <summary>
        /// Re-raised with this module as sender, unlike the ramping and temperature events, which
        /// pass the controller's sender through.
        /// </summary>
        private void OnThermoControllerDeviceStarted(object sender, EventArgs e)
        {
            ThermoControllerReStarted?.Invoke(this, e);
        }

        private void OnThermoControllerRampingStarted(object? sender, EventArgs e)
        {
            RampingStarted?.Invoke(sender, e);
        }

        /// <summary>
        /// Sensor errors fault the module with the sensor's own response code.
        /// </summary>
        private void PlatePresenceSensorErrorOccurred(object sender, ServiceResponseCode e)
        {
            SetFault(e);
        }

        /// <summary>
        /// Each call adds one more handler per event, so calls must stay paired with
        /// UnsubscribeThermoEvent; Initialize and the finally block in Restart are the only
        /// callers.
        /// </summary>
        private void SubscribeThermoEvent()
        {
            ThermoController.TemperatureLogUpdate += OnTemperatureLogUpdate;
            ThermoController.DeviceGenericErrorOccurred += OnErrorOccurred;
            ThermoController.RampingStarted += OnThermoControllerRampingStarted;
            ThermoController.TemperatureReached += OnTemperatureReached;
            ThermoController.DeviceStarted += OnThermoControllerDeviceStarted;
            ThermoController.CyclerErrorOccurred += OnCyclerErrorOccurred;
            ThermoController.CyclerMaintenanceCompleted += OnCyclerMaintenanceCompleted;
        }

        /// <summary>
        /// Allowed only from Initialized; the module is Clamping during the Clamp sequence and
        /// Clamped after it, and failures carry TCModuleUnclampFailed, the code the unclamp
        /// operations use.
        /// </summary>
        public void Clamp() => StateTransition.Prerequisite.Any(TCModuleState.Initialized).Begin(TCModuleState.Clamping).End(TCModuleState.Clamped).Execute(() =>
        {
            try
            {
                RunSequence(TCSequence.Clamp);
            }
            catch (Exception ex)
            {
                var message = $"Error occurred when clamping TCModule{ID}";
                _logger.LogException(message, ex);
                throw new ServiceResponseException(message, ServiceResponseCode.TCModuleUnclampFailed, ex);
            }
        });

        /// <summary>
        /// Same states and error code as Clamp, running the ClampCartridge sequence instead.
        /// </summary>
        public void ClampCartridge() => StateTransition.Prerequisite.Any(TCModuleState.Initialized).Begin(TCModuleState.Clamping).End(TCModuleState.Clamped).Execute(() =>
            {
                try
                {
                    RunSequence(TCSequence.ClampCartridge);
                }
                catch (Exception ex)
                {
                    var message = $"Error occurred when clamping cartridge TCModule{ID}";
                    _logger.LogException(message, ex);
                    throw new ServiceResponseException(message, ServiceResponseCode.TCModuleUnclampFailed, ex);
                }
            });

        /// <summary>
        /// Accepts Cooling, Initialized or Error, so it also serves as a way out of Error; the
        /// module is Servicing while the Home sequence runs and Initialized afterwards.
        /// </summary>
        public void Home() => StateTransition.Prerequisite.Any(TCModuleState.Cooling, TCModuleState.Initialized, TCModuleState.Error).Begin(TCModuleState.Servicing).End(TCModuleState.Initialized).Execute(
            () =>
            {
                try
                {
                    RunSequence(TCSequence.Home);
                }
                catch (Exception ex)
                {
                    var message = $"Error occurred when homing clamper TCModule{ID}";
                    _logger.LogException(message, ex);
                    throw new ServiceResponseException(message, ServiceResponseCode.ModuleHomingFailure, ex);
                }
            });

        /// <summary>
        /// Shares the unclamp prerequisite and ends in UnClamped, but uses CanChangeStateTo(Error)
        /// rather than Begin; PlateStuck calls it before raising its fault.
        /// </summary>
        public void MoveToAvoidPlateCollision() => StateTransition.Prerequisite.Any(_unclampPrerequisite)
            .CanChangeStateTo(TCModuleState.Error).End(TCModuleState.UnClamped).Execute(() =>
            {
                try
                {
                    RunSequence(TCSequence.MoveToAvoidPlateCollision);
                }
                catch (Exception ex)
                {
                    var message = $"Error occurred when moving clamper to avoid plate collision TCModule{ID}";
                    _logger.LogException(message, ex);
                    throw new ServiceResponseException(message, ServiceResponseCode.TCModuleUnclampFailed, ex);
                }
            });

        /// <summary>
        /// Removes the same seven handlers SubscribeThermoEvent adds; Restart and ShutDown call it
        /// before touching the controller.
        /// </summary>
        private void UnsubscribeThermoEvent()
        {
            ThermoController.TemperatureLogUpdate -= OnTemperatureLogUpdate;
            ThermoController.DeviceGenericErrorOccurred -= OnErrorOccurred;
            ThermoController.RampingStarted -= OnThermoControllerRampingStarted;
            ThermoController.TemperatureReached -= OnTemperatureReached;
            ThermoController.DeviceStarted -= OnThermoControllerDeviceStarted;
            ThermoController.CyclerErrorOccurred -= OnCyclerErrorOccurred;
            ThermoController.CyclerMaintenanceCompleted -= OnCyclerMaintenanceCompleted;
        }
    }
}
