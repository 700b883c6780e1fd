/*
 * Runs one drawer: a two-state arm that ejects and retracts, plus a list of slots, each with a
 * plate sensor, a sealing sensor and an HMI LED. Eject, Retract and Initialize go through the base
 * state machine, with preconditions on the current DrawerModuleState. Retract and homing re-read
 * every slot's time-of-flight value and then run plate recognition. Any change in plate presence
 * is written to a persisted slot-status object through the config saver. Initialize must run
 * first, because it attaches the arm and slot event handlers that turn hardware requests into the
 * public events. PerformShutdown detaches those handlers again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Flash.Common.ServiceResponse;
using Flash.Configuration;
using Flash.DataModel;
using Flash.DataModel.Modules;
using Flash.Driver.TwoStateArm;
using Flash.Features.Business.Maintenance.SelfTesting.Abstractions;
using Flash.Module.Common;
using Flash.Module.Drawer.Interfaces;
using Flash.Storages.Cache.Abstractions;
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver.Diagnostics;
using Talbetra.Flash.Driver.Illuminator;

namespace Flash.Module.Drawer
{
    public partial class DrawerModule : ModuleBase<DrawerModuleState>, IDrawerModule
    {
        /// <summary>
        /// Persisted snapshot of plate presence, indexed by slot index;
        /// UpdateDrawerPlatesStatusFile overwrites it and saves it.
        /// </summary>
        private readonly DrawerSlotsStatus _drawerSlotsStatuses;
        private readonly IConfigFileSaver _configFileSaver;
        /// <summary>
        /// HMI LED colours, parsed from hex strings once at construction so that SetHmiLed needs
        /// only a lookup.
        /// </summary>
        private readonly IDictionary<HmiLedEvent, LedColor> _hmiLedEventMap;
        /// <summary>
        /// Guards _lastRequestEvent and _spamRequestCounter, which the arm's change-state callback
        /// reads and writes.
        /// </summary>
        private readonly object _syncRoot = new object();
        /// <summary>
        /// Starts at MinValue so that the first push request always counts as slow and resets the
        /// counter to 0.
        /// </summary>
        private DateTime _lastRequestEvent = DateTime.MinValue;
        private int _spamRequestCounter = 0;

        public event EventHandler<DrawerButtonPressedEventArgs>? DrawerButtonPressed;
        public event EventHandler<DrawerPlateDetectionChangedEventArgs>? DrawerSlotPlateDetectionChanged;
        public event EventHandler<DrawerPushedEventArgs>? DrawerPushed;
        public event EventHandler<DrawerSlotStatusChanged>? DrawerSlotStatusChanged;

        public DrawerModule(int id, Axis1DTwoStateArm drawerArm, List<IDrawerSlot> slots,
            IDictionary<HmiLedEvent, string> hmiLedEventMap, DrawerSlotsStatus drawerSlotsStatuses, ICSWLogger logger,
            IConfigFileSaver configFileSaver) : base(ModuleType.Drawer, id, logger)
        {
            Slots = slots;
            _configFileSaver = configFileSaver;
            _hmiLedEventMap = hmiLedEventMap.ToDictionary(item => item.Key,
                item => LedColor.FromHexColor(item.Value));
            _drawerSlotsStatuses = drawerSlotsStatuses;
            DrawerArm = drawerArm;
        }

        public Axis1DTwoStateArm DrawerArm { get; }

        public List<IDrawerSlot> Slots { get; }

        public IEnumerable<ServiceResponseCode> SlotsErrorCode => Slots.Select(x => x.Status);

        public int SlotCount => Slots.Count;

        public override ServiceResponseCode GenericErrorCode => ServiceResponseCode.DrawerModuleError;

        protected override DrawerModuleState StateAfterClearFault => DrawerModuleState.Ready;
        protected override DrawerModuleState StateOnFault => DrawerModuleState.Fault;

        /// <summary>
        /// Only the arm actuator's faults are cleared here; per-slot error statuses are reset
        /// separately by ClearErrorsForAllSlots.
        /// </summary>
        protected override void ClearDeviceFaults()
        {
            _logger.LogInfo($"Module, {Name}, Clearing {Name} devices.");
            DrawerArm.Actuator.BaseActuator.ClearFaults();
            _logger.LogInfo($"Module, {Name}, Faults cleared.");
        }

        /// <summary>
        /// The lambdas pass version and serial reads to DeviceBasicInfo.Create without calling them
        /// here; the arm actuator is the only device listed.
        /// </summary>
        protected override IEnumerable<DeviceBasicInfo> GetDeviceBasicInfo() =>
            new[]
            {
                DeviceBasicInfo.Create(DrawerArm.Actuator.Name, () => DrawerArm.Actuator.GetVersion(),
                    () => DrawerArm.Actuator.GetSerialNumber(), () => DrawerArm.Actuator.GetHardwareVersion(), _logger),
            };

        /// <summary>
        /// Combines the arm diagnostics with one plate-sensor entry per slot, keyed by SlotIndex
        /// rather than by list position.
        /// </summary>
        protected override DiagnosticInfo GetDiagnosticInfo()
        {
            var drawerModuleDiagnostic = new DrawerModuleDiagnosticInfo
            {
                Identifier = this.Name,
                DrawerArm = DrawerArm.GetDiagnosticInfo(),
                PlateDetectionSensors = new Dictionary<int, SensorDiagnosticInfo>()
            };

            foreach (var slot in Slots)
                drawerModuleDiagnostic.PlateDetectionSensors[slot.SlotIndex] = slot.PlateSensor.GetDiagnosticInfo();
            
            return drawerModuleDiagnostic;
        }

        protected override IList<MotorDiagnosticInfo> GetMotorDiagnostics() => 
            DrawerArm.GetDiagnosticInfo().MotorDiagnostics.ToList();

        /// <summary>
        /// Homes the drawer, then reports five diagnostic lines for each arm motor.
        /// </summary>
        protected override void 
            SelfTestExtended(IProgress<InstrumentTestReport> progressReport, CancellationToken cancellationToken)
        {
            try
            {
                Home();
            }
            finally
            {
                // Runs in finally, so the motor home data is reported even when Home throws; the
                // exception still propagates after the reports.
                ArmDiagnosticInfo armDiagnosticInfo = DrawerArm.GetDiagnosticInfo();

                foreach (MotorDiagnosticInfo motorDiagnosticInfo in
                    armDiagnosticInfo.MotorDiagnostics)
                {
                    string[] messages = new[]
                    {
                        motorDiagnosticInfo.Identifier + ": homeStatus=" +
                        motorDiagnosticInfo.HomeStatus,

                        $"{motorDiagnosticInfo.Identifier}: homeFlag={motorDiagnosticInfo.HomeFlagPosition}",

                        $"{motorDiagnosticInfo.Identifier}: homePos={motorDiagnosticInfo.HomePosition}",

                        $"{motorDiagnosticInfo.Identifier}: posAfterHome={motorDiagnosticInfo.PositionAfterHome}",

                        $"{motorDiagnosticInfo.Identifier}: encoderPos" +
                        $"={motorDiagnosticInfo.EncoderPositionAfterHome}"
                    };

                    foreach (var message in messages)
                    {
                        progressReport.Report(InstrumentTestReport.Success(message));
                    }
                }
            }
        }

        /// <summary>
        /// For each slot, reports the sealing sensor's RGB reading and the cached plate-presence
        /// flag.
        /// </summary>
        protected override void SelfTestPlateSensorCheck(IProgress<InstrumentTestReport> progressReport, CancellationToken cancellationToken)
        {
            foreach (var slot in Slots)
            {
                string platePresenceIdentifier = 
                    slot.PlateSensor.GetDiagnosticInfo().Identifier;

                // This is the stored flag from the last recognition, not a new sensor read.
                bool plateDetected = slot.IsPlatePresentInSlot;
                _logger.LogInfo($"checking slot {slot.SlotIndex}");

                // A failing sealing sensor is only logged, with no report, so the remaining slots
                // and the plate-presence report still run.
                try
                {
                    SensorDiagnosticInfo sealingPresenceDiagnostic = slot.SealingSensor.GetDiagnosticInfo();
                    _logger.LogInfo($"Identifier: {sealingPresenceDiagnostic.Identifier}, Sealing sensor returned rgb value: {sealingPresenceDiagnostic.PlateRgb}");
                    progressReport.Report(InstrumentTestReport.Success($"{sealingPresenceDiagnostic.Identifier}: " +
                        $"Rgb: {sealingPresenceDiagnostic.PlateRgb}"));
                }
                catch (Exception ex)
                {
                    _logger.LogError("Error Sealing sensor returned rgb value --- ", ex);
                }

                // plate presence diagnostic data
                progressReport.Report(InstrumentTestReport.Success($"{platePresenceIdentifier}: " +
                    $"detectPlate={plateDetected}"));
            }
        }
        
        /// <summary>
        /// Bare state transition without validation
        /// </summary>
        public void Eject() =>
            StateTransition.Prerequisite
                .Any(DrawerModuleState.Homed, DrawerModuleState.NotHomed)
                .Begin(DrawerModuleState.Activating)
                .End(DrawerModuleState.Ejected)
                .Execute(() =>
                {
                    try
                    {
                        // ToF values are cleared and read again before the arm moves, so the
                        // readings reflect the drawer while it is still retracted.
                        ReadCurrentToFSensorsValues(clear: true);
                        DrawerArm.Activate();
                    }
                    catch (Exception ex)
                    {
                        // Any driver failure reaches callers as DrawerDriverError, with the
                        // original exception kept as the inner one.
                        throw new ServiceResponseException($"Error occurred when ejecting drawer{ID} module",
                            ServiceResponseCode.DrawerDriverError, ex);
                    }
                });

        public ServiceResponseCode GetSlotStatus(int slot) =>
            Slots[slot].Status;

        /// <summary>
        /// Accepted only from NotInitialized; events are subscribed after DrawerArm.Initialize
        /// succeeds, so a failed initialization leaves no handlers attached.
        /// </summary>
        public void Initialize() =>
            StateTransition.Prerequisite
                .Any(DrawerModuleState.NotInitialized)
                .Begin(DrawerModuleState.Ready)
                .Execute(() =>
                {
                    try
                    {
                        DrawerArm.Initialize();
                        
                        SubscribeEvents();
                    }
                    catch (Exception ex)
                    {
                        _logger.LogException("Error occurred when initializing drawer module", ex);
                        throw new ServiceResponseException("Error occurred when initializing drawer module",
                            ServiceResponseCode.DrawerInitializationError, ex);
                    }
                });

        /// <summary>
        /// Returns the slot's cached presence flag; an index outside Slots throws from the list
        /// indexer.
        /// </summary>
        public bool IsPlateExist(int slotIndex) =>
            Slots[slotIndex].IsPlatePresentInSlot;

        public bool IsPlateExist(int slotIndex, out ServiceResponseCode errorCode)
        {
            errorCode = Slots[slotIndex].Status;
            return Slots[slotIndex].IsPlatePresentInSlot;
        }

        /// <summary>
        /// Unlike IsPlateExist, this reads the sealing sensor live, and it returns null when the
        /// read fails.
        /// </summary>
        public bool? IsTopSealExist(int slotIndex, out ServiceResponseCode errorCode) =>
            GetDetectionSensorValue(Slots[slotIndex].SealingSensor, slotIndex, out errorCode);

        /// <summary>
        /// Merges externally supplied presence values into the slots, but it can only set a slot to
        /// present, never clear one.
        /// </summary>
        public void SetPlateRecognitionInSlots(IReadOnlyCollection<bool?> platePresence)
        {
            // A collection of the wrong size is logged and ignored whole, so no slot is partly
            // updated.
            if (platePresence.Count != Slots.Count)
            {
                _logger.LogWarn($"Module {Name}, plate presence count mismatch, " +
                    $"expected: {Slots.Count}, actual: {platePresence.Count}");
                return;
            }

            var isFileUpdatingRequire = false;
            for (var slotIndex = 0; slotIndex < Slots.Count; slotIndex++)
            {
                // Both null and false entries are skipped, so they leave the slot's current flag
                // unchanged.
                if (!platePresence.ElementAt(slotIndex).GetValueOrDefault())
                    continue;

                // Flags a save only when a slot goes from absent to present. Example: input [true,
                // null, false] with slot 0 already present saves nothing.
                isFileUpdatingRequire = !Slots[slotIndex].IsPlatePresentInSlot || isFileUpdatingRequire;

                Slots[slotIndex].IsPlatePresentInSlot = true;
            }

            if (isFileUpdatingRequire)
                UpdateDrawerPlatesStatusFile();
        }

        /// <summary>
        /// Runs each slot's own plate check; one save follows if any slot returned true.
        /// </summary>
        public void PerformPlateRecognitionInSlots()
        {
            var isFileUpdatingRequire = false;
            foreach (var slot in Slots)
            {
                var result = 
                    slot.PerformPlateInSlotCheck();

                // A null result, meaning no usable distance reading, is logged, and that slot does
                // not trigger a save.
                if (result is null)
                {
                    _logger.LogWarn($"Module {Name}, Null value for plate distance measurement in drawer {ID} on slot {slot.SlotIndex}");
                    continue;
                }

                isFileUpdatingRequire = 
                    isFileUpdatingRequire || result.Value;
            }

            if (isFileUpdatingRequire)
                UpdateDrawerPlatesStatusFile();
        }

        /// <summary>
        /// With clear set, each slot drops its stored ToF value before the new read; Eject uses
        /// this, while Retract and homing do not.
        /// </summary>
        public void ReadCurrentToFSensorsValues(bool clear = false)
        {
            foreach (var slot in Slots)
            {
                if (clear)
                    slot.ClearToFSensorValue();
                slot.ReadCurrentToFSensorValue();
            }
        }

        /// <summary>
        /// Bare state transition without validation
        /// </summary>
        public void Retract() =>
            StateTransition.Prerequisite
                .Any(DrawerModuleState.Ejected, DrawerModuleState.NotHomed)
                .Begin(DrawerModuleState.Activating)
                .End(DrawerModuleState.Homed)
                .Execute(() =>
                {
                    try
                    {
                        // The drawer must be retracted before the ToF reads, so that recognition
                        // measures the slots in the closed position.
                        DrawerArm.Deactivate();
                        ReadCurrentToFSensorsValues();
                        PerformPlateRecognitionInSlots();
                    }
                    catch (Exception ex)
                    {
                        throw new ServiceResponseException($"Error occurred when retracting drawer{ID} module",
                            ServiceResponseCode.DrawerDriverError, ex);
                    }
                });

        /// <summary>
        /// Homing follows the same order as Retract: move the arm, read the ToF values, then
        /// recognize plates; failures become DrawerHomingError.
        /// </summary>
        private void PerformHome()
        {
            try
            {
                DrawerArm.Home();
                ReadCurrentToFSensorsValues();
                PerformPlateRecognitionInSlots();
            }
            catch (Exception ex)
            {
                throw new ServiceResponseException($"Error occurred when homing drawer{ID} module",
                    ServiceResponseCode.DrawerHomingError, ex);
            }
        }

        /// <summary>
        /// An event with no configured colour throws from the dictionary lookup before any LED is
        /// touched.
        /// </summary>
        public void SetHmiLed(int slot, HmiLedEvent ledEvent)
        {
            var ledColor = _hmiLedEventMap[ledEvent];
            SetHmiLed(slot, ledColor.R, ledColor.G, ledColor.B);
        }

        /// <summary>
        /// Copies every slot's presence flag into the shared status object and then persists all of
        /// it.
        /// </summary>
        public void UpdateDrawerPlatesStatusFile()
        {
            foreach (var slot in Slots)
            {
                _drawerSlotsStatuses.SlotsStatus[slot.SlotIndex] = slot.IsPlatePresentInSlot;
            }

            // Module ID 0 saves under the plates-drawer key; every other ID saves under the
            // caps-drawer key.
            _configFileSaver.Save(_drawerSlotsStatuses,
                ID == 0 ? ConfigCacheKey.PlatesDrawerSlotsStatus : ConfigCacheKey.CapsDrawerSlotsStatus);
        }

        /// <summary>
        /// Only slots whose status is not already Success get SetStatus called.
        /// </summary>
        public void ClearErrorsForAllSlots()
        {
            var slotsErrors = Slots.Where(s => s.Status != ServiceResponseCode.Success).ToArray();
            foreach (var slot in slotsErrors)
            {
                slot.SetStatus(ServiceResponseCode.Success);
            }
        }

        /// <summary>
        /// Handles the arm's change-state requests. Eject requests are ignored; push requests are
        /// rate-limited, then move Ejected to NotHomed and raise DrawerPushed.
        /// </summary>
        private void DrawerArmOnChangeStateRequested(bool isRequestToEject)
        {
            if (isRequestToEject)
                return;

            lock (_syncRoot)
            {
                var now = DateTime.UtcNow;
                // Requests less than 200 ms apart raise the counter; a slower one resets it to 0.
                // Seven rapid requests in a row bring it to 6, which exceeds 5.
                _spamRequestCounter = (now - _lastRequestEvent).TotalMilliseconds < 200
                    ? ++_spamRequestCounter
                    : 0;
                _lastRequestEvent = now;

                // A blocked request sets the DrawerOperationLocked fault and returns before any
                // state change or DrawerPushed event.
                if (_spamRequestCounter > 5)
                {
                    _logger.LogWarn($"Module {Name}, excessive request detected, blocking the request..");
                    SetFault(ServiceResponseCode.DrawerOperationLocked);
                    return;
                }
            }

            // A pushed-in drawer is no longer known to be at home, so Ejected becomes NotHomed;
            // other states are left unchanged.
            if (CurrentState == DrawerModuleState.Ejected)
                ChangeState(DrawerModuleState.NotHomed);

            DrawerPushed?.Invoke(this, new DrawerPushedEventArgs(this));
        }

        /// <summary>
        /// Re-raises the arm's toggle request as DrawerButtonPressed, with this module as both
        /// sender and payload.
        /// </summary>
        private void DrawerArmOnToggleStateRequested(object sender) =>
            DrawerButtonPressed?.Invoke(this, new DrawerButtonPressedEventArgs(this));

        /// <summary>
        /// Only ServiceResponseException is caught, giving null plus that exception's code; other
        /// exception types propagate to the caller.
        /// </summary>
        private bool? GetDetectionSensorValue(DrawerSlotSensor sensor, int slotIndex, out ServiceResponseCode errorCode)
        {
            errorCode = ServiceResponseCode.Success;
            bool? isDetected = null;
            try
            {
                isDetected = sensor.IsDetected();
            }
            catch (ServiceResponseException ex)
            {
                errorCode = ex.ResponseCode;
                _logger.LogException($"Error occurred while getting sensor value at slot {slotIndex}.", ex);
            }

            return isDetected;
        }

        /// <summary>
        /// Re-raises the slot event with this module as sender, so subscribers do not need to
        /// attach to each slot.
        /// </summary>
        private void OnDrawerSlotStatusChanged(object? sender, DrawerSlotStatusChanged e)
        {
            DrawerSlotStatusChanged?.Invoke(this, e);
        }

        private void OnSlotPlateDetectionChanged(object? sender, DrawerPlateDetectionChangedEventArgs e)
        {
            _logger.LogInfo($"Module, {Name}, {e}");
            DrawerSlotPlateDetectionChanged?.Invoke(this, e);
        }

        private void SetHmiLed(int slotIndex, byte red, byte green, byte blue)
        {
            DrawerLEDIndicator drawerLedIndicator = Slots[slotIndex].HmiLed;
            drawerLedIndicator.SetColor(red, green, blue);
        }

        /// <summary>
        /// Attaches the arm and per-slot handlers; UnsubscribeEvents must detach exactly the same
        /// set.
        /// </summary>
        private void SubscribeEvents()
        {
            DrawerArm.ToggleStateRequested += DrawerArmOnToggleStateRequested;
            DrawerArm.ChangeStateRequested += DrawerArmOnChangeStateRequested;
            foreach (IDrawerSlot slot in Slots)
            {
                slot.PlatePresenceChanged += OnSlotPlateDetectionChanged;
                slot.DrawerSlotStatusChanged += OnDrawerSlotStatusChanged;
            }
            
        }
        
        private void UnsubscribeEvents()
        {
            DrawerArm.ToggleStateRequested -= DrawerArmOnToggleStateRequested;
            DrawerArm.ChangeStateRequested -= DrawerArmOnChangeStateRequested;
            foreach (IDrawerSlot slot in Slots)
            {
                slot.PlatePresenceChanged -= OnSlotPlateDetectionChanged;
                slot.DrawerSlotStatusChanged -= OnDrawerSlotStatusChanged;
            }
        }

        /// <summary>
        /// Detaches the handlers before shutting down the arm, then switches off every slot LED.
        /// </summary>
        private void PerformShutdown()
        {
            UnsubscribeEvents();
            DrawerArm.Shutdown();
            foreach (IDrawerSlot slot in Slots)
            {
                slot.HmiLed.Shutdown();
            }
        }
    }
}
