using InstrumentInterface;
using log4net;
using System;

namespace InstrumentFunctions
{
    // *******************************************************************
    public enum IF_RETURN_VALUE : int {
        SUCCESS = 0,
        ALREADY_INITIALIZED = 100,
        LIB_LOCKED = 101,
        GENERIC_ERROR = 200
    };

    // *******************************************************************
    /// <summary>
    /// Interface for a logger that helps to log from outside the library.
    /// </summary>
    public interface IInstrumentLogger {
        void LogError(string message);
        void LogWarn(string message);
        void LogInfo(string message);
        void LogVerbose(string message);
        void LogException(Exception exception);
    };

    // *******************************************************************
    /// <summary>
    /// Levels of the log output.
    /// </summary>
    public enum LOG_LEVEL : byte {
        FATAL = 1 /*!< Outputs only log messages with log level FATAL */,
        ERROR /*!< Outputs only log messages with log levels less severe than or equal to FATAL (1) and greater severe than or equal to ERROR (2) */,
        WARNING /*!< Outputs only log messages with log levels less severe than or equal to ERROR (2) and greater severe than or equal to WARNING (3) */,
        INFO /*!< Outputs only log messages with log levels less severe than or equal to WARNING (3) and greater severe than or equal to INFO (4) */,
        DEBUG /*!< Outputs only log messages with log levels less severe than or equal to INFO (4) and greater severe than or equal to DEBUG (5) */,
        DETAILED_CANOPEN_LOG /*!< Outputs only log messages with log levels less severe than or equal to DEBUG (5) and greater severe than or equal to DETAILED_CANOPEN_LOG (6) */,
        PYTHON /*!< Outputs only log messages with log levels less severe than or equal to DETAILED_CANOPEN_LOG (6) and greater severe than or equal to PYTHON (7) */
    };

    // *******************************************************************
    internal enum MessageLength : byte {

        // Support
        GetVersionRequest = 3,
        RestartDeviceRequest = 4,
        SetSerialNumberRequest = 32,
        GetSerialNumberRequest = 3,
        SetDigitalPowerOutputRequest = 4,
        GetMeasurementRequest = 4,
        GetSurfaceDetectedStateRequest = 3,
        GetPresenceStatusRequest = 3,
        GetRGBSensorValueRequest = 4,
        StoreParameterRequest = 9,
        ReadParameterRequest = 5,
        GetDistanceMeasurementResultRequest = 4,
        DebugCommandRequest = 73,


        //Motion
        GetMotorConfigurationRequest = 3,
        SetMotorConfigurationRequest = 24,
        ClearMotorFaultsRequest = 3,
        GetMotorStatusRequest = 3,
        HomeMotorRequest = 19,
        StartMotorPositionMoveRequest = 64,
        AbortMotorMoveRequest = 3,
        GetMotorPositionRequest = 4,
        SetEncoderConfigurationRequest = 8,

        WriteDriverRegisterRequest = 8,
        ReadDriverRegisterRequest = 4,

        StartMotorForceMoveRequest = 31,
        StartMotorUnconditionalMoveRequest = 15,
        StartMotorLimitswitchMoveRequest = 12,
        GetHomingClearanceRequest = 3,
        StartMotorValidatedMoveRequest = 17,
        StartMotorRotationMoveRequest = 15,


        // Cycler
        GetCyclerInformationRequest = 3,
        ClearCyclerFaultsRequest = 3,
        GetCyclerStatusRequest = 3,
        SetCyclerPowerStateRequest = 4,
        SetCyclerTemperatureRequest = 11,
        SetCyclerGradientTemperatureRequest = 31,
        SetCyclerMaintenanceRequest = 4,
        GetCyclerCartridgeSerialNumberRequest = 3,
        GetCyclerMaintenanceStatusRequest = 3,
        GetCyclerTemperatures = 3,
        GetCyclerCartridgeTemperatures = 3,

        // LED
        GetLED_InformationRequest = 3,
        SetLEDCurrentRequest = 7,
        ClearLEDErrorRequest = 3,
        GetVisualStatusInformationRequest = 4,
        SetVisualStatusInformationRequest = 7,


        // Update
        DownloadFirmwareRequest = 64,

        // *******************************************************************
        // Response
        GetVersionResponse = 9,
        ErrorResponse = 6,

        // Support
        RestartDeviceResponse = 4,
        SetSerialNumberResponse = 4,
        GetSerialNumberResponse = 33,
        SetDigitalPowerOutputResponse = 4,
        GetMeasurementResponse = 8,
        GetSurfaceDetectedStateResponse = 5,
        GetPresenceStatusResponse = 5,
        GetRGBSensorValueResponse = 12,
        StoreParameterResponse = 4,
        ReadParameterResponse = 8,
        GetDistanceMeasurementResultResponse = 8,
        DebugCommandResponse = 74,


        // Motion
        GetMotorConfigurationResponse = 25,
        SetMotorConfigurationResponse = 4,
        ClearMotorFaultsResponse = 4,
        GetMotorStatusResponse = 10,
        HomeMotorResponse = 4,
        StartMotorPositionMoveResponse = 4,
        AbortMotorMoveResponse = 4,
        GetMotorPositionResponse = 8,
        SetEncoderConfigurationResponse = 4,

        WriteDriverRegisterResponse = 4,
        ReadDriverRegisterResponse = 8,

        StartMotorForceMoveResponse = 4,
        StartMotorUnconditionalMoveResponse = 4,
        StartMotorLimitswitchMoveResponse = 4,
        GetHomingClearanceResponse = 5,
        StartMotorValidatedMoveResponse = 4,
        StartMotorRotationMoveResponse = 4,


        // Cycler
        GetCyclerInformationResponse = 36,
        ClearCyclerFaultsResponse = 4,
        GetCyclerStatusResponse = 5,
        SetCyclerPowerStateResponse = 4,
        SetCyclerTemperatureResponse = 4,
        SetCyclerGradientTemperatureResponse = 4,
        SetCyclerMaintenanceResponse = 4,
        GetCyclerCartridgeSerialNumberResponse = 18,
        GetCyclerMaintenanceStatusResponse = 5,
        GetCyclerTemperaturesResponse = 36,
        GetCyclerCartridgeTemperaturesResponse = 52,

        // LED
        GetLED_InformationResponse = 11,
        SetLEDCurrentResponse = 4,
        ClearLEDErrorResponse = 4,
        GetVisualStatusInformationResponse = 7,
        SetVisualStatusInformationResponse = 4,

        // Update
        DownloadFirmwareResponse = 3,


        // *******************************************************************
        // Async
        OnDeviceGenericError = 9,
        OnDeviceStarted = 4,
        OnFirmwareUpdated = 4,
        OnPlateStatusChanged = 3,
        OnDigitalPowerOutputError = 2,
        OnDebugEvent = 72,

        // Temperature logging
        OnTemperatureLogging = 23,

        // LED
        OnLEDError = 6,

        // User Interface
        OnButtonPressed = 3,

        // Motion
        OnMotionStarted = 2,
        OnMotionCompleted = 8,
        OnHomeCompleted = 12,
        OnMotorEvent = 8,


        // Cycler
        OnTemperatureRampingStarted = 2,
        OnTemperatureRampingCompleted = 27,
        OnCyclerError = 6,
        OnCyclerMaintenanceInfo = 81

    };
    // *******************************************************************
}
