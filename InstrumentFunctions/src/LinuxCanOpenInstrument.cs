/*
 * Exposes the instrument command and event API on top of the shared LibraryManager singleton. Each
 * command method wraps its argument in a command object named after the method and returns the int
 * result of LibraryManager.Execute unchanged, so every status code comes from the command layer.
 * The constructor captures the singleton and subscribes forwarding handlers to its EventManager,
 * so events raised there reappear on this instance's public events. InitLib and DeinitLib hand
 * library start-up and shutdown to the same manager.
 */
using InstrumentFunctions.Command;
using InstrumentFunctions.Logging;
using InstrumentInterface;
using System.ServiceModel;

namespace InstrumentFunctions
{
    /// <summary>
    /// Holds no device state of its own; every call and event passes through libraryManager.
    /// </summary>
    public class LinuxCanOpenInstrument : InstrumentFunction, IFunction
    {
        /// <summary>
        /// Each event starts with an empty delegate. The forwarding handlers can therefore invoke
        /// it without a null check, even when no client has subscribed.
        /// </summary>
        public event GenericError OnDeviceGenericError = delegate { };
        public event DeviceStarted OnDeviceStarted = delegate { };
        public event FirmwareUpdated OnFirmwareUpdated = delegate { };
        public event PlateStatusChanged OnPlateStatusChanged = delegate { };
        public event DigitalPowerOutputError OnDigitalPowerOutputError = delegate { };
        public event DebugEvent OnDebugEvent = delegate { };
        public event MotionStarted OnMotionStarted = delegate { };
        public event MotionCompleted OnMotionCompleted = delegate { };
        public event HomeCompleted OnHomeCompleted = delegate { };
        public event MotorEvent OnMotorEvent = delegate { };
        public event TemperatureRampingStarted OnTemperatureRampingStarted = delegate { };
        public event TemperatureRampingCompleted OnTemperatureRampingCompleted = delegate { };
        public event CyclerError OnCyclerError = delegate { };
        public event CyclerMaintenanceInfo OnCyclerMaintenanceInfo = delegate { };
        public event TemperatureLogging OnTemperatureLogging = delegate { };
        public event LEDError OnLEDError = delegate { };
        public event ButtonPressed OnButtonPressed = delegate { };

        /// <summary>
        /// Refers to the process-wide LibraryManager.m_Instance, so every instance of this class
        /// shares one library and one EventManager.
        /// </summary>
        private readonly LibraryManager libraryManager;

        public LinuxCanOpenInstrument()
        {
            libraryManager = InstrumentFunctions.LibraryManager.m_Instance;
            // Runs on both constructor paths. Each new instance adds its own set of forwarding
            // handlers to the shared EventManager, and nothing here removes them.
            RegisterEventHandlers();
        }

        public LinuxCanOpenInstrument(IInstrumentLogger logger) : this()
        {
            // Runs after this(), so the manager is already captured and the handlers registered
            // before the logger is replaced. SetNewLogger is called on the LibraryManager type,
            // not on this instance.
            LibraryManager.SetNewLogger(logger);
        }

        public int InitLib()
        {
            // Returns the status of InitLibrary unchanged.
            return libraryManager.InitLibrary();
        }

        public int DeinitLib()
        {
            // Returns the status of DeInitLibrary unchanged.
            return libraryManager.DeInitLibrary();
        }

        // ---------------------------------
        // Const Device Commands

        public int GetVersion(ref GetVersionData data)
        {
            // Every command method below follows this pattern: it builds a new command from data
            // and returns the status from Execute. The method adds no checks of its own, so null
            // or invalid data reaches the command as given.
            return libraryManager.Execute(new GetVersionCommand(data));
        }

        public int RestartDevice(ref RestartDeviceData data)
        {
            return libraryManager.Execute(new RestartDeviceCommand(data));
        }

        public int SetSerialNumber(ref SetSerialNumberData data)
        {
            return libraryManager.Execute(new SetSerialNumberCommand(data));
        }

        public int GetSerialNumber(ref GetSerialNumberData data)
        {
            return libraryManager.Execute(new GetSerialNumberCommand(data));
        }

        public int SetDigitalPowerOutput(ref DigitalPowerOutputData data)
        {
            return libraryManager.Execute(new SetDigitalPowerOutputCommand(data));
        }

        public int GetMeasurement(ref MeasurementData data)
        {
            return libraryManager.Execute(new GetMeasurementCommand(data));
        }

        public int GetSurfaceDetectedState(ref SurfaceDetectedStateData data)
        {
            return libraryManager.Execute(new GetSurfaceDetectedStateCommand(data));
        }

        public int GetPresenceStatus(ref PresenceStatusData data)
        {
            return libraryManager.Execute(new GetPresenceStatusCommand(data));
        }

        public int GetRGBSensorValue(ref RGBSensorData data)
        {
            return libraryManager.Execute(new GetRGBSensorValueCommand(data));
        }

        public int StoreParameter(ref StoreParameterData data)
        {
            return libraryManager.Execute(new StoreParameterCommand(data));
        }

        public int ReadParameter(ref ReadParameterData data)
        {
            return libraryManager.Execute(new ReadParameterCommand(data));
        }

        public int GetDistanceMeasurementResult(ref DistanceMeasurementData data)
        {
            return libraryManager.Execute(new GetDistanceMeasurementResultCommand(data));
        }

        public int DebugCommand(ref DebugCommandData data)
        {
            // DebugCommandCommand is the command class paired with DebugCommand. It is built and
            // executed like every other command.
            return libraryManager.Execute(new DebugCommandCommand(data));
        }

        // ---------------------------------
        // Const Motor Commands

        public int GetMotorConfiguration(ref GetMotorConfigurationData data)
        {
            // Reading and writing the motor configuration use different data types,
            // GetMotorConfigurationData and SetMotorConfigurationData, as well as different
            // command classes.
            return libraryManager.Execute(new GetMotorConfigurationCommand(data));
        }

        public int SetMotorConfiguration(ref SetMotorConfigurationData data)
        {
            return libraryManager.Execute(new SetMotorConfigurationCommand(data));
        }

        public int ClearMotorFaults(ref ClearFaultData data)
        {
            // ClearMotorFaults and ClearCyclerFaults take the same ClearFaultData type. Only the
            // command class decides which faults are addressed.
            return libraryManager.Execute(new ClearMotorFaultsCommand(data));
        }

        public int GetMotorStatus(ref MotorStatusData data)
        {
            return libraryManager.Execute(new GetMotorStatusCommand(data));
        }

        public int HomeMotor(ref HomeMotorData data)
        {
            return libraryManager.Execute(new HomeMotorCommand(data));
        }

        public int StartMotorPositionMove(ref StartMotorPositionMoveData data)
        {
            // Each start-move variant has its own data and command type. The kind of move is fixed
            // by the command class, not by a field in shared data.
            return libraryManager.Execute(new StartMotorPositionMoveCommand(data));
        }

        public int AbortMotorMove(ref AbortMotorMoveData data)
        {
            return libraryManager.Execute(new AbortMotorMoveCommand(data));
        }

        public int GetMotorPosition(ref GetMotorPositionData data)
        {
            return libraryManager.Execute(new GetMotorPositionCommand(data));
        }

        public int SetEncoderConfiguration(ref EncoderConfigurationData data)
        {
            return libraryManager.Execute(new SetEncoderConfigurationCommand(data));
        }

        public int WriteDriverRegister(ref DriverRegisterData data)
        {
            // WriteDriverRegister and ReadDriverRegister share DriverRegisterData. The command
            // class alone selects whether the register is written or read.
            return libraryManager.Execute(new WriteDriverRegisterCommand(data));
        }

        public int ReadDriverRegister(ref DriverRegisterData data)
        {
            return libraryManager.Execute(new ReadDriverRegisterCommand(data));
        }

        public int StartMotorForceMove(ref MotorForceMoveData data)
        {
            return libraryManager.Execute(new StartMotorForceMoveCommand(data));
        }

        public int StartMotorUnconditionalMove(ref MotorUnconditionalMoveData data)
        {
            return libraryManager.Execute(new StartMotorUnconditionalMoveCommand(data));
        }

        public int StartMotorLimitswitchMove(ref MotorLimitswitchMoveData data)
        {
            return libraryManager.Execute(new StartMotorLimitswitchMoveCommand(data));
        }

        public int GetHomingClearance(ref GetHomingClearanceData data)
        {
            return libraryManager.Execute(new GetHomingClearanceCommand(data));
        }

        public int StartMotorValidatedMove(ref MotorValidatedMoveData data)
        {
            return libraryManager.Execute(new StartMotorValidatedMoveCommand(data));
        }

        public int StartMotorRotationMove(ref MotorRotationMoveData data)
        {
            return libraryManager.Execute(new StartMotorRotationMoveCommand(data));
        }

        // ---------------------------------
        // Const Cycler Commands

        public int GetCyclerInformation(ref CyclerInformationData data)
        {
            // Cycler commands go through the same Execute path as the motor and device commands
            // above.
            return libraryManager.Execute(new GetCyclerInformationCommand(data));
        }

        public int ClearCyclerFaults(ref ClearFaultData data)
        {
            return libraryManager.Execute(new ClearCyclerFaultsCommand(data));
        }

        public int GetCyclerStatus(ref CyclerStatusData data)
        {
            return libraryManager.Execute(new GetCyclerStatusCommand(data));
        }

        public int SetCyclerPowerState(ref CyclerPowerStateData data)
        {
            return libraryManager.Execute(new SetCyclerPowerStateCommand(data));
        }

        public int SetCyclerTemperature(ref CyclerTemperatureData data)
        {
            return libraryManager.Execute(new SetCyclerTemperatureCommand(data));
        }

        public int SetCyclerGradientTemperature(ref CyclerGradientTemperatureData data)
        {
            return libraryManager.Execute(new SetCyclerGradientTemperatureCommand(data));
        }

        public int SetCyclerMaintenance(ref CyclerMaintenanceData data)
        {
            return libraryManager.Execute(new SetCyclerMaintenanceCommand(data));
        }

        public int GetCyclerCartridgeSerialNumber(ref GetCyclerCartridgeSerialNumberData data)
        {
            return libraryManager.Execute(new GetCyclerCartridgeSerialNumberCommand(data));
        }

        public int GetCyclerMaintenanceStatus(ref GetCyclerMaintenanceStatusData data)
        {
            return libraryManager.Execute(new GetCyclerMaintenanceStatusCommand(data));
        }

        public int GetCyclerTemperatures(ref GetCyclerTemperaturesData data)
        {
            return libraryManager.Execute(new GetCyclerTemperaturesCommand(data));
        }

        public int GetCyclerCartridgeTemperatures(ref GetCyclerCartridgeTemperaturesData data)
        {
            return libraryManager.Execute(new GetCyclerCartridgeTemperaturesCommand(data));
        }

        // ---------------------------------
        // Const LED Commands

        public int GetLEDInformation(ref LEDInformationData data)
        {
            return libraryManager.Execute(new GetLEDInformationCommand(data));
        }

        public int SetLEDCurrent(ref LEDCurrentData data)
        {
            return libraryManager.Execute(new SetLEDCurrentCommand(data));
        }

        public int ClearLEDError(ref ClearLEDErrorData data)
        {
            return libraryManager.Execute(new ClearLEDErrorCommand(data));
        }

        // ---------------------------------
        // Visual Status Information Commands

        public int GetVisualStatusInformation(ref GetVisualStatusInformationData data)
        {
            return libraryManager.Execute(new GetVisualStatusInformationCommand(data));
        }

        public int SetVisualStatusInformation(ref SetVisualStatusInformationData data)
        {
            return libraryManager.Execute(new SetVisualStatusInformationCommand(data));
        }

        // ---------------------------------
        // Firmware Update Commands

        public int DownloadFirmware(ref DownloadFirmwareData data)
        {
            // Firmware update goes through the same Execute path as every other command.
            return libraryManager.Execute(new DownloadFirmwareCommand(data));
        }

        private void RegisterEventHandlers()
        {
            // Uses the EventManager of the shared manager. The handlers are anonymous and no
            // reference to them is kept, so they stay attached as long as that EventManager is in
            // use.
            EventManager eventManager = libraryManager.m_EventManager;
            eventManager.ButtonPressed += delegate (ButtonPressedData data)
            {
                // Each handler passes its argument straight to the matching public event. It runs
                // on whichever thread EventManager raises the event on, because no marshalling
                // happens here.
                OnButtonPressed(data);
            };
            eventManager.CyclerError += delegate (CyclerErrorData data)
            {
                OnCyclerError(data);
            };
            eventManager.CyclerMaintenanceInfo += delegate (CyclerMaintenanceInfoData data)
            {
                OnCyclerMaintenanceInfo(data);
            };
            eventManager.DeviceGenericError += delegate (GenericErrorData data)
            {
                OnDeviceGenericError(data);
            };
            eventManager.DeviceStarted += delegate (DeviceStartedData data)
            {
                OnDeviceStarted(data);
            };
            // DigitalPowerOutputError, MotionStarted and TemperatureRampingStarted carry plain
            // DeviceData instead of a dedicated payload type.
            eventManager.DigitalPowerOutputError += delegate (DeviceData data)
            {
                OnDigitalPowerOutputError(data);
            };
            eventManager.DebugEvent += delegate (DebugEventData data)
            {
                OnDebugEvent(data);
            };
            eventManager.FirmwareUpdated += delegate (FirmwareUpdatedData data)
            {
                OnFirmwareUpdated(data);
            };
            eventManager.HomeCompleted += delegate (HomeCompletedData data)
            {
                OnHomeCompleted(data);
            };
            eventManager.LEDError += delegate (LEDErrorData data)
            {
                OnLEDError(data);
            };
            eventManager.MotionCompleted += delegate (MotionCompletedData data)
            {
                OnMotionCompleted(data);
            };
            eventManager.MotionStarted += delegate (DeviceData data)
            {
                OnMotionStarted(data);
            };
            eventManager.MotorEvent += delegate (MotorEventData data)
            {
                OnMotorEvent(data);
            };
            eventManager.PlateStatusChanged += delegate (PlateData data)
            {
                OnPlateStatusChanged(data);
            };
            eventManager.TemperatureLogging += delegate (TemperatureLoggingData data)
            {
                OnTemperatureLogging(data);
            };
            eventManager.TemperatureRampingCompleted += delegate (TemperatureRampingCompletedData data)
            {
                OnTemperatureRampingCompleted(data);
            };
            eventManager.TemperatureRampingStarted += delegate (DeviceData data)
            {
                OnTemperatureRampingStarted(data);
            };
        }
    }
}
