/*
 * Defines the vocabulary shared between instrument callers and the driver layer. It covers result
 * codes, device identifiers, per-subsystem error and status bit sets, a motion parameter struct,
 * the WCF request contract IFunction and the event-raising InstrumentFunction. Each IFunction
 * operation takes one data object by ref and returns an int, so inputs go out and results come
 * back in the same object. Notifications flow the other way through the delegates declared here,
 * each carrying one data object. Many enums add driver-side alias names that share values with the
 * primary names, so both spellings compare equal.
 */
using System;
using System.Linq;
using System.ServiceModel;
using log4net;

namespace InstrumentInterface
{
    /// <summary>
    /// Each delegate below types one InstrumentFunction event and matches the parameter of the same
    /// notification in IFunctionEvents. GenericError backs OnDeviceGenericError here and pairs with
    /// OnGenericError there.
    /// </summary>
    public delegate void GenericError(GenericErrorData data);

    public delegate void DeviceStarted(DeviceStartedData data);

    public delegate void FirmwareUpdated(FirmwareUpdatedData data);

    public delegate void PlateStatusChanged(PlateData data);

    /// <summary>
    /// DigitalPowerOutputError, MotionStarted and TemperatureRampingStarted all carry plain
    /// DeviceData, so handlers tell them apart only by which event fired.
    /// </summary>
    public delegate void DigitalPowerOutputError(DeviceData data);

    public delegate void DebugEvent(DebugEventData data);

    public delegate void MotionStarted(DeviceData data);

    public delegate void MotionCompleted(MotionCompletedData data);

    public delegate void HomeCompleted(HomeCompletedData data);

    public delegate void MotorEvent(MotorEventData data);

    public delegate void TemperatureRampingStarted(DeviceData data);

    public delegate void TemperatureRampingCompleted(TemperatureRampingCompletedData data);

    public delegate void CyclerError(CyclerErrorData data);

    public delegate void CyclerMaintenanceInfo(CyclerMaintenanceInfoData data);

    public delegate void TemperatureLogging(TemperatureLoggingData data);

    public delegate void LEDError(LEDErrorData data);

    public delegate void ButtonPressed(ButtonPressedData data);

    /// <summary>
    /// Primary codes are 0 to 7 plus 101 and 200, and the driver names below are aliases, so eOK ==
    /// ESUCCESS. Because aliased members share one number, ToString may print either name; for
    /// example, 2 can appear as ETIMEOUT or eERR_COM_NOT_RESPONDING.
    /// </summary>
    public enum eRETURN_VALUES
    {
        ESUCCESS = 0,
        EDEVICE_BUSY = 1,
        ETIMEOUT = 2,
        INVALIDDATA = 3,
        HARDWAREERROR = 4,
        UNABLETOSEND = 5,
        NOTINITIALIZED = 6,
        TERMINATED = 7,
        EINIT = 101,
        EFAIL = 200,

        // names of the return values used by the drivers
        IF_NO_ERROR = ESUCCESS,
        eOK = ESUCCESS,
        eERR_BUSY = EDEVICE_BUSY,
        eERR_COM_NOT_RESPONDING = ETIMEOUT,
        eERR_DATA = INVALIDDATA,
        eERR_COM_ER = HARDWAREERROR,
        eERR_SENDQUEUE_NOT_READY = UNABLETOSEND,
        eERR_INVALID_LIB_SETUP = NOTINITIALIZED,
        /// <summary>
        /// The only driver name with a value of its own; 100 lies between TERMINATED (7) and EINIT
        /// (101), so range checks on codes must allow for it.
        /// </summary>
        IF_WARN_ALREADY_INITIALIZED = 100,
    };

    /// <summary>
    /// Device identifiers held as 16-bit values. No member has a value from 0x15 to 0x1F, and 0x10
    /// to 0x13 are named only as reserved. The two driver names alias the drawers, so
    /// dId_LoadLockDrawer1 is 0x0001.
    /// </summary>
    public enum eDevice : ushort
    {
        Drawer1 = 0x0001,
        Drawer2 = 0x0002,
        HandX = 0x0003,
        HandY = 0x0004,
        HandZ = 0x0005,
        HandGripper = 0x0006,
        Fill = 0x0007,
        PrimingZ = 0x0008,
        PrimingY = 0x0009,
        Cycler1 = 0x000A,
        Cycler2 = 0x000B,
        Clamping1 = 0x000C,
        Clamping2 = 0x000D,
        LedDisk = 0x000E,
        CamDisk = 0x000F,
        Reserved_0x10 = 0x0010,
        Reserved_0x11 = 0x0011,
        Reserved_0x12 = 0x0012,
        Reserved_0x13 = 0x0013,
        LedDriver = 0x0014,
        InstrumentControl = 0x0020,

        // names used by the drivers
        dId_LoadLockDrawer1 = Drawer1,
        dId_LoadLockDrawer2 = Drawer2,
    };

    /// <summary>
    /// Cycler fault bits, one per power of two up to 0x00040000, combined with bitwise OR, with
    /// SUCCESS as the empty set. Example: 0x0000000C decodes as CYCLER_SUPPLY_ERROR |
    /// CYCLER_FAN_ERROR. A new member needs an unused power of two, such as 0x00080000, so that
    /// existing combinations keep their meaning.
    /// </summary>
    [Flags]
    public enum eCyclerError : uint
    {
        SUCCESS = 0x00000000,
        CYCLER_OVERTEMPERATURE_AMBIENT = 0x00000001u,
        CYCLER_UNDERTEMPERATURE_AMBIENT = 0x00000002u,
        CYCLER_SUPPLY_ERROR = 0x00000004u,
        CYCLER_FAN_ERROR = 0x00000008u,
        CYCLER_PELTIER_ZONE_FAILURE = 0x00000010u,
        CALIBRATION_CARTRIDGE_ERROR = 0x00000020u,
        CYCLER_NOT_ADJUSTED = 0x00000040u,
        CYCLER_ADJUSTMENT_ERROR = 0x00000080u,
        RESERVED = 0x00000100u,
        CYCLER_CALIBRATION_ERROR = 0x00000200u,
        CALIBRATION_CARTRIDGE_COMMUNICATION_ERROR = 0x00000400u,
        CYCLER_TEMP_SENSOR_SHORT_CIRCUIT = 0x00000800u,
        CYCLER_TEMP_SENSOR_OPEN_CIRCUIT = 0x00001000u,
        CYCLER_PERSISTENT_STORAGE_ERROR = 0x00002000u,
        CYCLER_COMMUNICATION_ERROR = 0x00004000u,
        OVERCURRENT_PELTIER_ZONES = 0x00008000u,
        CYCLER_OVERTEMPERATURE_HARDWARE = 0x00010000u,
        CYCLER_OVERTEMPERATURE_PELTIER = 0x00020000u,
        /// <summary>
        /// 0x40000u is the same value as 0x00040000u, the bit just above
        /// CYCLER_OVERTEMPERATURE_PELTIER.
        /// </summary>
        PERIODIC_STATUS_MONITORING_SIGNAL_TIMEOUT_EXCEEDED = 0x40000u,
    }

    /// <summary>
    /// Not a flags set: the two values are exclusive, and NoErrorPlatePresent is another name for
    /// PLATE_PRESENT (1).
    /// </summary>
    public enum eDetectionStatus : byte
    {
        PLATE_NOT_PRESENT = 0x00,
        PLATE_PRESENT = 0x01,

        // names used by the drivers
        NoErrorPlatePresent = PLATE_PRESENT,
    }

    /// <summary>
    /// On/off state with aliases for 0 and 1, so eDigitalPowerOutputStatus_ON equals
    /// DIGITAL_POWER_OUTPUT_ACTIVE.
    /// </summary>
    [Flags]
    public enum eDigitalPowerOutputStatus : byte
    {
        DIGITAL_POWER_OUTPUT_INACTIVE = 0x00,
        DIGITAL_POWER_OUTPUT_ACTIVE = 0x01,

        // names used by the drivers
        eDigitalPowerOutputStatus_Off = DIGITAL_POWER_OUTPUT_INACTIVE,
        eDigitalPowerOutputStatus_ON = DIGITAL_POWER_OUTPUT_ACTIVE,
    }

    /// <summary>
    /// LED fault bits from 0x0001 to 0x1000. No member is zero, so an empty value prints as 0
    /// rather than a name, while 0x0003 prints as COMMUNICATION_ERROR_WITH_LED_CONTROLLER,
    /// LED_OVERCURRENT.
    /// </summary>
    [Flags]
    public enum eLEDErrorCode : ushort
    {
        COMMUNICATION_ERROR_WITH_LED_CONTROLLER = 0x0001,
        LED_OVERCURRENT = 0x0002,
        LED_OVERVOLTAGE_OR_SHORTED_OUTPUT = 0x0004,
        LED_OVERTEMPERATURE_THRESHOLD_REACHED = 0x0008,
        LED_CURRENT_OUT_OF_TOLERANCE = 0x0010,
        LED_TEMP_SENSOR_NOT_CONNECTED = 0x0020,
        LED_DIFFERENTIAL_UNDERVOLTAGE = 0x0040,
        LED_DIFFERENTIAL_OVERVOLTAGE = 0x0080,
        DIGITAL_POWER_OUTPUT_ERROR = 0x0100,
        BOARD_OVERTEMPERATURE_THRESHOLD_REACHED = 0x0200,
        BOARD_TEMPERATURE_SENSOR_COMMUNICATION_ERROR = 0x0400,
        LED_TEMPERATURE_SENSOR_SHORT_CIRCUIT = 0x0800,
        ADC_CONVERSION_ERROR = 0x1000,
    }

    /// <summary>
    /// Motor fault bits from 0x00000001 to 0x00020000, with eMOTOR_ERROR_NO_ERROR naming the empty
    /// set. Example: 0x00000006 means both RAN_INTO_LOWER_LIMIT and RAN_INTO_UPPER_LIMIT. The
    /// driver aliases cover every bit except 0x2000, 0x4000, 0x8000 and 0x20000, which exist only
    /// under their primary names.
    /// </summary>
    [Flags]
    public enum eMotorError : uint
    {
        GENERIC_ERROR = 0x00000001,
        RAN_INTO_LOWER_LIMIT = 0x00000002,
        RAN_INTO_UPPER_LIMIT = 0x00000004,
        TRACKING_ERROR_WHILE_IDLE = 0x00000008,
        TRACKING_ERROR_WHILE_MOVING = 0x00000010,
        SENSING_DEVICE_ERROR = 0x00000020,
        NOT_INITIALIZED = 0x00000040,
        MOTOR_TEMPERATURE_ERROR = 0x00000080,
        MOTOR_STALL_ERROR = 0x00000100,
        MOTOR_DRIVER_COMMUNICATION_ERROR = 0x00000200,
        MOVEMENT_TIMEOUT = 0x00000400,
        TARGET_FORCE_NOT_REACHED = 0x00000800,
        LIMIT_SWITCH_NOT_ACTIVATED_ON_TARGET_POSITION = 0x00001000,
        MOTOR_SHORT_CIRCUIT = 0x00002000,
        MOTOR_CONNECTION_ERROR = 0x00004000,
        MOTOR_DRIVER_INCOMPATIBLE_WITH_FIRMWARE = 0x00008000,
        FORCE_VALUE_EXCEEDED_THRESHOLD_IN_APPROACH_PHASE_OF_MOTOR_FORCE_MOVE = 0x00010000,
        LIMITSWITCH_STATE_INVALID = 0x00020000,

        // names used by the drivers
        eMOTOR_ERROR_NO_ERROR = 0x00000000,
        eMOTOR_ERROR_GENERAL = GENERIC_ERROR,
        eMOTOR_ERROR_LIMIT_NEG = RAN_INTO_LOWER_LIMIT,
        eMOTOR_ERROR_LIMIT_POS = RAN_INTO_UPPER_LIMIT,
        eMOTOR_ERROR_EXCEEDING_TRACKING_LIMIT_IDLE = TRACKING_ERROR_WHILE_IDLE,
        eMOTOR_ERROR_EXCEEDING_TRACKING_LIMIT_MOVING = TRACKING_ERROR_WHILE_MOVING,
        eMOTOR_ERROR_ENCODER_LOST = SENSING_DEVICE_ERROR,
        eMOTOR_ERROR_NOT_INIT = NOT_INITIALIZED,
        eMOTOR_ERROR_TEMPERATURE_TOO_HIGH = MOTOR_TEMPERATURE_ERROR,
        eMOTOR_ERROR_PERSISTENT_STALL = MOTOR_STALL_ERROR,
        eMOTOR_ERROR_DRIVER_COMMUNICATION_TIMEOUT = MOTOR_DRIVER_COMMUNICATION_ERROR,
        eMOTOR_ERROR_TIMEOUT = MOVEMENT_TIMEOUT,
        eMOTOR_ERROR_FORCE_NOT_REACHED = TARGET_FORCE_NOT_REACHED,
        eMOTOR_ERROR_LIMIT_NOT_REACHED = LIMIT_SWITCH_NOT_ACTIVATED_ON_TARGET_POSITION,
        eMOTOR_ERROR_THRESHOLD_REACHED = FORCE_VALUE_EXCEEDED_THRESHOLD_IN_APPROACH_PHASE_OF_MOTOR_FORCE_MOVE,
    }

    /// <summary>
    /// Homing outcome as one byte, not a flags set. Values 0x00 to 0x04 have the same names and
    /// numbers as in eResultCode, while 0x30 to 0x32 and 0xFF are named only on the driver side.
    /// </summary>
    public enum eMotorHomeResult : byte
    {
        SUCCESS = 0x00,
        GENERIC_ERROR = 0x01,
        INVALID_COMMAND_FOR_DEVICE = 0x02,
        COMMAND_NOT_ALLOWED_IN_CURRENT_STATE = 0x03,
        DEVICE_BUSY = 0x04,
        OTHER_MOVEMENT_COMMAND_ALREADY_IN_PROGRESS = 0x10,
        INVALID_VELOCITY = 0x11,
        INVALID_ACCELERATION = 0x12,
        RESERVED = 0x13,
        INVALID_HOMING_RUNNING_CURRENT = 0x14,
        INVALID_LIMITSWITCH_STATE = 0x15,

        // names used by the drivers
        eMOTOR_HOME_RESULT_SUCCESS = SUCCESS,
        eMOTOR_HOME_RESULT_MOVE_IN_PROGRESS = OTHER_MOVEMENT_COMMAND_ALREADY_IN_PROGRESS,
        eSuccess = SUCCESS,
        eGenericError = GENERIC_ERROR,
        eInvalidCommand = INVALID_COMMAND_FOR_DEVICE,
        eCommandNotAllowed = COMMAND_NOT_ALLOWED_IN_CURRENT_STATE,
        eBusy = DEVICE_BUSY,
        eInvalidRunningCurrent = INVALID_HOMING_RUNNING_CURRENT,
        eUnableToPerformFindHomeHomingProcedure = 0x30,
        eUnableToPerformBack2HomeHomingProcedure = 0x31,
        eUnableToPerformHomeUsingLimitSwitchHomingProcedure = 0x32,
        eUnknown = 0xFF,
    }

    /// <summary>
    /// Motor status bits, read by testing each flag; for example, 0x0101 is HOMING_IS_VALID |
    /// INIT_DONE. Most driver names alias primary bits, but 0x0800 and 0x1000 exist only as driver
    /// names.
    /// </summary>
    [Flags]
    public enum eMotorStatus : ushort
    {
        HOMING_IS_VALID = 0x0001,
        OPERATION_HOME_ACTIVE = 0x0002,
        OPERATION_POSITIONMOVE_ACTIVE = 0x0004,
        OPERATION_FORCEMOVE_ACTIVE = 0x0008,
        OPERATION_UNCONDITIONALMOVE_ACTIVE = 0x0010,
        ERROR_NEED_HOMING = 0x0020,
        LOWER_LIMIT_SWITCH_ACTIVATED = 0x0040,
        UPPER_LIMIT_SWITCH_ACTIVATED = 0x0080,
        INIT_DONE = 0x0100,
        MOTOR_TEMPERATURE_WARNING = 0x0200,
        MOTOR_HAS_LOST_STEPS = 0x0400,

        // names used by the drivers
        eMOTOR_STATUS_MOVE_IN_PROGRESS = OPERATION_POSITIONMOVE_ACTIVE,
        eMOTOR_STATUS_REFERENCING_RUN_SLOW_RUNNIG = OPERATION_HOME_ACTIVE,
        eMOTOR_STATUS_REFERENCING_RUN_BEFORE_SWTICH_RUNNING = 0x0800,
        /// <summary>
        /// Obsolete turns any use of this name into a compiler warning. Its stated replacement,
        /// eMOTOR_STATUS_MOVE_IN_PROGRESS, is 0x0004 rather than 0x1000, so the two names test
        /// different bits.
        /// </summary>
        [Obsolete("Used only for production tester compatibility, replaced by eMOTOR_STATUS_MOVE_IN_PROGRESS")]
        eMOTOR_STATUS_MOTOR_MOVE_ACTIVE = 0x1000,
        eMOTOR_STATUS_TEMPERATURE_WARNING = MOTOR_TEMPERATURE_WARNING,
        DM_HD_OVERTEMP = MOTOR_TEMPERATURE_WARNING,
        /// <summary>
        /// This name shares bit 0x0020 with ERROR_NEED_HOMING, so setting or testing either one
        /// affects the other.
        /// </summary>
        eMOTOR_STATUS_TO_POSITIVE_SIDE = ERROR_NEED_HOMING,
    }

    /// <summary>
    /// Generic command result byte with 0x00 to 0x04 as primary values. The many driver names are
    /// aliases, so eResultOk, DONE, NOERROR and LED_ERROR_CLEARED all equal SUCCESS (0). Only
    /// eResultInParamNotSupported (0x10) adds a new value.
    /// </summary>
    public enum eResultCode : byte
    {
        SUCCESS = 0x00,
        GENERIC_ERROR = 0x01,
        INVALID_COMMAND_FOR_DEVICE = 0x02,
        COMMAND_NOT_ALLOWED_IN_CURRENT_STATE = 0x03,
        DEVICE_BUSY = 0x04,

        // names used by the drivers
        eSuccess = SUCCESS,
        eRESULT_CODE_SUCCESS = SUCCESS,
        eResultOk = SUCCESS,
        DONE = SUCCESS,
        No_Error = SUCCESS,
        NOERROR = SUCCESS,
        LED_ERROR_CLEARED = SUCCESS,
        eGenericError = GENERIC_ERROR,
        eResultGenError = GENERIC_ERROR,
        eInvalidCommand = INVALID_COMMAND_FOR_DEVICE,
        eCommandNotAllowed = COMMAND_NOT_ALLOWED_IN_CURRENT_STATE,
        eRESULT_CODE_NOT_ALLOWED = COMMAND_NOT_ALLOWED_IN_CURRENT_STATE,
        eResultInInvalidState = COMMAND_NOT_ALLOWED_IN_CURRENT_STATE,
        eBusy = DEVICE_BUSY,
        eResultInBusy = DEVICE_BUSY,
        eResultInParamNotSupported = 0x10,
    }

    /// <summary>
    /// Target, speed and acceleration for one move, all counted in steps. Being a struct, it is
    /// copied on assignment and when passed as a parameter unless passed by ref.
    /// </summary>
    public struct MotorPositionData
    {
        /// <summary>
        /// Final steps to reach from current position (forward or backward)
        /// </summary>
        public float endPos_stp;

        /// <summary>
        /// Velocity [steps/second]. Sign is independent from motion direction
        /// </summary>
        public float velocity_stpsec;

        /// <summary>
        /// acceleration [steps/second²]. Sign is independent from motion direction
        /// </summary>
        public float acceleration_stp_per_squareSec;
    }

    /// <summary>
    /// WCF request contract. Each operation is two-way, so the caller waits for the int result, and
    /// each data argument is passed by ref so that the service's changes to it travel back to the
    /// caller.
    /// </summary>
    [ServiceContract]
    public interface IFunction
    {
        /// <summary>
        /// InitLib and DeinitLib are the only operations without a data object.
        /// </summary>
        [OperationContract]
        int InitLib();

        [OperationContract]
        int DeinitLib();

        /// <summary>
        /// Getters also pass their data by ref, so the caller hands in a variable that the reply
        /// overwrites with the values read.
        /// </summary>
        [OperationContract]
        int GetVersion(ref GetVersionData data);

        [OperationContract]
        int RestartDevice(ref RestartDeviceData data);

        [OperationContract]
        int SetSerialNumber(ref SetSerialNumberData data);

        [OperationContract]
        int GetSerialNumber(ref GetSerialNumberData data);

        [OperationContract]
        int SetDigitalPowerOutput(ref DigitalPowerOutputData data);

        [OperationContract]
        int GetMeasurement(ref MeasurementData data);

        [OperationContract]
        int GetSurfaceDetectedState(ref SurfaceDetectedStateData data);

        [OperationContract]
        int GetPresenceStatus(ref PresenceStatusData data);

        [OperationContract]
        int GetRGBSensorValue(ref RGBSensorData data);

        [OperationContract]
        int StoreParameter(ref StoreParameterData data);

        [OperationContract]
        int ReadParameter(ref ReadParameterData data);

        [OperationContract]
        int GetDistanceMeasurementResult(ref DistanceMeasurementData data);

        [OperationContract]
        int DebugCommand(ref DebugCommandData data);

        [OperationContract]
        int GetMotorConfiguration(ref GetMotorConfigurationData data);

        [OperationContract]
        int SetMotorConfiguration(ref SetMotorConfigurationData data);

        [OperationContract]
        int ClearMotorFaults(ref ClearFaultData data);

        [OperationContract]
        int GetMotorStatus(ref MotorStatusData data);

        [OperationContract]
        int HomeMotor(ref HomeMotorData data);

        [OperationContract]
        int StartMotorPositionMove(ref StartMotorPositionMoveData data);

        [OperationContract]
        int AbortMotorMove(ref AbortMotorMoveData data);

        [OperationContract]
        int GetMotorPosition(ref GetMotorPositionData data);

        [OperationContract]
        int SetEncoderConfiguration(ref EncoderConfigurationData data);

        /// <summary>
        /// WriteDriverRegister and ReadDriverRegister share DriverRegisterData, as the two
        /// fault-clearing operations share ClearFaultData, so one type serves both directions.
        /// </summary>
        [OperationContract]
        int WriteDriverRegister(ref DriverRegisterData data);

        [OperationContract]
        int ReadDriverRegister(ref DriverRegisterData data);

        [OperationContract]
        int StartMotorForceMove(ref MotorForceMoveData data);

        [OperationContract]
        int StartMotorUnconditionalMove(ref MotorUnconditionalMoveData data);

        [OperationContract]
        int StartMotorLimitswitchMove(ref MotorLimitswitchMoveData data);

        [OperationContract]
        int GetHomingClearance(ref GetHomingClearanceData data);

        [OperationContract]
        int StartMotorValidatedMove(ref MotorValidatedMoveData data);

        [OperationContract]
        int StartMotorRotationMove(ref MotorRotationMoveData data);

        [OperationContract]
        int GetCyclerInformation(ref CyclerInformationData data);

        [OperationContract]
        int ClearCyclerFaults(ref ClearFaultData data);

        [OperationContract]
        int GetCyclerStatus(ref CyclerStatusData data);

        [OperationContract]
        int SetCyclerPowerState(ref CyclerPowerStateData data);

        [OperationContract]
        int SetCyclerTemperature(ref CyclerTemperatureData data);

        [OperationContract]
        int SetCyclerGradientTemperature(ref CyclerGradientTemperatureData data);

        [OperationContract]
        int SetCyclerMaintenance(ref CyclerMaintenanceData data);

        [OperationContract]
        int GetCyclerCartridgeSerialNumber(ref GetCyclerCartridgeSerialNumberData data);

        [OperationContract]
        int GetCyclerMaintenanceStatus(ref GetCyclerMaintenanceStatusData data);

        [OperationContract]
        int GetCyclerTemperatures(ref GetCyclerTemperaturesData data);

        [OperationContract]
        int GetCyclerCartridgeTemperatures(ref GetCyclerCartridgeTemperaturesData data);

        [OperationContract]
        int GetLEDInformation(ref LEDInformationData data);

        [OperationContract]
        int SetLEDCurrent(ref LEDCurrentData data);

        [OperationContract]
        int ClearLEDError(ref ClearLEDErrorData data);

        [OperationContract]
        int GetVisualStatusInformation(ref GetVisualStatusInformationData data);

        [OperationContract]
        int SetVisualStatusInformation(ref SetVisualStatusInformationData data);

        [OperationContract]
        int DownloadFirmware(ref DownloadFirmwareData data);
    }

    /// <summary>
    /// Adds the notifications to IFunction as .NET events, one per IFunctionEvents method. Events
    /// carry no OperationContract, so they reach only code that holds the implementing object,
    /// while IFunctionEvents declares the same notifications as one-way operations.
    /// </summary>
    public interface InstrumentFunction : IFunction
    {
        event GenericError OnDeviceGenericError;
        event DeviceStarted OnDeviceStarted;
        event FirmwareUpdated OnFirmwareUpdated;
        event PlateStatusChanged OnPlateStatusChanged;
        event DigitalPowerOutputError OnDigitalPowerOutputError;
        event DebugEvent OnDebugEvent;
        event MotionStarted OnMotionStarted;
        event MotionCompleted OnMotionCompleted;
        event HomeCompleted OnHomeCompleted;
        /// <summary>
        /// Named OnMotorEvent here but OnMotorError in IFunctionEvents; both carry MotorEventData.
        /// </summary>
        event MotorEvent OnMotorEvent;
        event TemperatureRampingStarted OnTemperatureRampingStarted;
        event TemperatureRampingCompleted OnTemperatureRampingCompleted;
        event CyclerError OnCyclerError;
        event CyclerMaintenanceInfo OnCyclerMaintenanceInfo;
        event TemperatureLogging OnTemperatureLogging;
        event LEDError OnLEDError;
        event ButtonPressed OnButtonPressed;
    }
}
