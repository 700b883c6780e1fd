/*
 * Stand-in for the CANopen bus and its firmware nodes (the native CO_LIB.so behind LinuxCanOpenInstrument),
 * chosen by InstrumentInterfaceType.FakeInstrumentFunction. It answers every operation of the instrument
 * function with state it keeps per device: versions (protocol version 10), serial numbers, motor configuration,
 * position and homing, LEDs, digital power outputs, EEPROM parameters, plate sensors and thermocyclers. Moves,
 * homing, restarts, temperature ramps and firmware downloads complete on a background task and raise the events
 * the firmware raises (OnMotionStarted/OnMotionCompleted, OnHomeCompleted, OnDeviceStarted, ...), so the Teldedex
 * drivers run their real code path on it. A move takes the time of a trapezoid profile with the commanded
 * velocity and acceleration; a position move outside the configured travel limits is refused.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using InstrumentInterface;

namespace Flash.Driver.DeviceDependency;

public class FakeInstrumentFunction : InstrumentFunction
{
    public const ushort ProtocolVersion = 10;
    private const int EventDelayMilliseconds = 20;

    private readonly ConcurrentDictionary<eDevice, FakeDevice> _devices = new();
    private readonly object _libLock = new();
    private bool _initialized;

    public event GenericError OnDeviceGenericError;
    public event DeviceStarted OnDeviceStarted;
    public event FirmwareUpdated OnFirmwareUpdated;
    public event PlateStatusChanged OnPlateStatusChanged;
    public event DigitalPowerOutputError OnDigitalPowerOutputError;
    public event DebugEvent OnDebugEvent;
    public event MotionStarted OnMotionStarted;
    public event MotionCompleted OnMotionCompleted;
    public event HomeCompleted OnHomeCompleted;
    public event MotorEvent OnMotorEvent;
    public event TemperatureRampingStarted OnTemperatureRampingStarted;
    public event TemperatureRampingCompleted OnTemperatureRampingCompleted;
    public event CyclerError OnCyclerError;
    public event CyclerMaintenanceInfo OnCyclerMaintenanceInfo;
    public event TemperatureLogging OnTemperatureLogging;
    public event LEDError OnLEDError;
    public event ButtonPressed OnButtonPressed;

    #region stand-in controls (what a person or a plate does to the instrument)

    /// <summary>
    /// Puts a plate on (or takes it from) the presence sensor of <paramref name="device"/>; raises OnPlateStatusChanged.
    /// </summary>
    public void SetPlatePresence(eDevice device, bool present)
    {
        var state = Device(device);
        state.PlatePresent = present;
        RaiseLater(() => OnPlateStatusChanged?.Invoke(new PlateData(device)
        {
            plateDetectionStatus = present ? eDetectionStatus.PLATE_PRESENT : eDetectionStatus.PLATE_NOT_PRESENT
        }));
    }

    /// <summary>
    /// Presses the button of <paramref name="device"/> (e.g. a drawer button).
    /// </summary>
    public void PressButton(eDevice device, ButtonPressedData.eButtonID button)
    {
        RaiseLater(() => OnButtonPressed?.Invoke(new ButtonPressedData(device) { buttonID = button }));
    }

    #endregion

    #region library

    public int InitLib()
    {
        lock (_libLock)
        {
            if (_initialized)
                return (int)eRETURN_VALUES.IF_WARN_ALREADY_INITIALIZED;

            _initialized = true;
            return (int)eRETURN_VALUES.IF_NO_ERROR;
        }
    }

    public int DeinitLib()
    {
        lock (_libLock)
        {
            if (!_initialized)
                return (int)eRETURN_VALUES.EFAIL;

            _initialized = false;
            foreach (var device in _devices.Values)
                device.CancelOperation();
            return (int)eRETURN_VALUES.IF_NO_ERROR;
        }
    }

    #endregion

    #region device basics

    public int GetVersion(ref GetVersionData data)
    {
        var code = Check(data);
        if (code != 0) return code;

        data.result = eResultCode.SUCCESS;
        data.firmwareMajorVer = 1;
        data.firmwareMinorVer = 0;
        data.firmwarePatchVer = 0;
        data.implProtocolVer = ProtocolVersion;
        return Ok;
    }

    /// <summary>
    /// Restarts the node: stops what it does, forgets homing and configuration, and raises OnDeviceStarted. With
    /// option 1 (firmware update on restart) the node comes up in the bootloader waiting for new firmware.
    /// </summary>
    public int RestartDevice(ref RestartDeviceData data)
    {
        var code = Check(data);
        if (code != 0) return code;

        var device = data.deviceID;
        var state = Device(device);
        state.CancelOperation();
        state.Restart();
        data.result = eResultCode.SUCCESS;

        // bit 0: needs new firmware, bit 2: sent by the bootloader
        var optionsBit = (byte)(data.options == 1 ? 0x05 : 0x00);
        RaiseLater(() => OnDeviceStarted?.Invoke(new DeviceStartedData(device) { OptionsBit = optionsBit, BootloaderVersion = 1 }));
        return Ok;
    }

    public int SetSerialNumber(ref SetSerialNumberData data)
    {
        var code = Check(data);
        if (code != 0) return code;

        var bytes = (data.serialNumber ?? Array.Empty<sbyte>()).Select(b => (byte)b).TakeWhile(b => b != 0).ToArray();
        if (bytes.Any(b => b < 0x20 || b > 0x7E))
        {
            data.ResultCode = SetSerialNumberData.eSetSerialNumberResult.INVALID_CHARACTERS;
            return Ok;
        }

        Device(data.deviceID).SerialNumber = Encoding.ASCII.GetString(bytes);
        data.ResultCode = SetSerialNumberData.eSetSerialNumberResult.SUCCESS;
        return Ok;
    }

    public int GetSerialNumber(ref GetSerialNumberData data)
    {
        var code = Check(data);
        if (code != 0) return code;

        data.serialNumber = ToSbytes(Device(data.deviceID).SerialNumber);
        data.ResultCode = GetSerialNumberData.eGetSerialNumberResultCode.SUCCESS;
        return Ok;
    }

    public int SetDigitalPowerOutput(ref DigitalPowerOutputData data)
    {
        var code = Check(data);
        if (code != 0) return code;

        Device(data.deviceID).PowerOutput = data.digitalPowerOutputState;
        data.ResultCode = DigitalPowerOutputData.eSetDigitalPowerOutputResultCode.SUCCESS;
        return Ok;
    }

    public int GetMeasurement(ref MeasurementData data)
    {
        var code = Check(data);
        if (code != 0) return code;

        var state = Device(data.deviceID);
        data.result = eResultCode.SUCCESS;
        data.actualMeasurementValue = data.requestedValue switch
        {
            MeasurementData.ERequestedValue.BOARD_TEMPERATURE => 30f,
            MeasurementData.ERequestedValue.HIGH_POWER_LED_CURRENT => state.LedCurrent,
            MeasurementData.ERequestedValue.HIGH_POWER_LED_TEMPERATURE => 30f + 5f * state.LedCurrent,
            MeasurementData.ERequestedValue.HIGH_POWER_LED_VOLTAGE => state.LedCurrent > 0 ? 3.2f : 0f,
            MeasurementData.ERequestedValue.PRESENCE_SENSOR_VOLTAGE => state.PlatePresent ? 3.3f : 0f,
            _ => 0f
        };
        return Ok;
    }

    public int DebugCommand(ref DebugCommandData data)
    {
        var code = Check(data);
        if (code != 0) return code;

        data.ResultCode = DebugCommandData.eDebugResultCode.SUCCESS;
        return Ok;
    }

    #endregion

    #region sensors and parameters

    public int GetSurfaceDetectedState(ref SurfaceDetectedStateData data)
    {
        var code = Check(data);
        if (code != 0) return code;

        data.surfaceDetected = Device(data.deviceID).PlatePresent
            ? SurfaceDetectedStateData.eSurfaceDetectedState.TRUE
            : SurfaceDetectedStateData.eSurfaceDetectedState.FALSE;
        return Ok;
    }

    public int GetPresenceStatus(ref PresenceStatusData data)
    {
        var code = Check(data);
        if (code != 0) return code;

        data.PlateDetectionStatus = Device(data.deviceID).PlatePresent ? eDetectionStatus.PLATE_PRESENT : eDetectionStatus.PLATE_NOT_PRESENT;
        return Ok;
    }

    public int GetRGBSensorValue(ref RGBSensorData data)
    {
        var code = Check(data);
        if (code != 0) return code;

        // a seal (plate present) reflects much more light than the empty slot
        var level = (ushort)(Device(data.deviceID).PlatePresent ? 4000 : 200);
        data.RedValue = level;
        data.GreenValue = level;
        data.BlueValue = level;
        data.ClearValue = (ushort)(3 * level);
        data.ResultCode = RGBSensorData.eRGBSensorResultCode.SUCCESS;
        return Ok;
    }

    public int GetDistanceMeasurementResult(ref DistanceMeasurementData data)
    {
        var code = Check(data);
        if (code != 0) return code;

        // time-of-flight distance in mm: short when a plate lies in the slot
        data.MeasuredDistance = Device(data.deviceID).PlatePresent ? 20u : 120u;
        data.ResultCode = DistanceMeasurementData.eDistanceMeasurementResultCode.SUCCESS;
        return Ok;
    }

    public int StoreParameter(ref StoreParameterData data)
    {
        var code = Check(data);
        if (code != 0) return code;

        Device(data.deviceID).Parameters[data.ParameterIndex] = data.ParameterValue;
        data.ResultCode = StoreParameterData.eStoreParameterResultCode.SUCCESS;
        return Ok;
    }

    public int ReadParameter(ref ReadParameterData data)
    {
        var code = Check(data);
        if (code != 0) return code;

        data.ParameterValue = Device(data.deviceID).Parameters.TryGetValue(data.ParameterIndex, out var value) ? value : 0u;
        data.ResultCode = ReadParameterData.eReadParameterResultCode.SUCCESS;
        return Ok;
    }

    #endregion

    #region motors

    public int GetMotorConfiguration(ref GetMotorConfigurationData data)
    {
        var code = Check(data);
        if (code != 0) return code;

        var config = Device(data.deviceID).Configuration;
        if (config == null)
        {
            data.ResultCode = GetMotorConfigurationData.eMotorConfigResultCode.MOTOR_NOT_INITIALIZED;
            return Ok;
        }

        data.lowerMotLimit_stp = config.lowerMotLimit_stp;
        data.upperMotLimit_stp = config.upperMotLimit_stp;
        data.travelCurrent_A = config.travelCurrent_A;
        data.holdCurrent_A = config.holdCurrent_A;
        data.motorFlags = config.motorFlags;
        data.microStepPerStep = config.microStepPerStep;
        data.homeOffset_stp = config.homeOffset_stp;
        data.lowerVelocityThrs_stpsec = config.lowerVelocityThrs_stpsec;
        data.upperVelocityThrs_stpsec = config.upperVelocityThrs_stpsec;
        data.sgThrs = config.sgThrs;
        data.ResultCode = GetMotorConfigurationData.eMotorConfigResultCode.SUCCESS;
        return Ok;
    }

    public int SetMotorConfiguration(ref SetMotorConfigurationData data)
    {
        var code = Check(data);
        if (code != 0) return code;

        if (data.lowerMotLimit_stp >= data.upperMotLimit_stp)
        {
            data.ResultCode = SetMotorConfigurationData.eMotorConfigResultCode.INVALID_LIMITS;
            return Ok;
        }

        if (data.travelCurrent_A < 0 || data.holdCurrent_A < 0)
        {
            data.ResultCode = data.travelCurrent_A < 0
                ? SetMotorConfigurationData.eMotorConfigResultCode.INVALID_TRAVEL_CURRENT
                : SetMotorConfigurationData.eMotorConfigResultCode.INVALID_HOLD_CURRENT;
            return Ok;
        }

        Device(data.deviceID).Configuration = data;
        data.ResultCode = SetMotorConfigurationData.eMotorConfigResultCode.SUCCESS;
        return Ok;
    }

    public int SetEncoderConfiguration(ref EncoderConfigurationData data)
    {
        var code = Check(data);
        if (code != 0) return code;

        data.ResultCode = data.EncoderCountsPerStep > 0
            ? EncoderConfigurationData.eEncoderConfigResultCode.SUCCESS
            : EncoderConfigurationData.eEncoderConfigResultCode.INVALID_PARAMETERS;
        return Ok;
    }

    public int ClearMotorFaults(ref ClearFaultData data)
    {
        var code = Check(data);
        if (code != 0) return code;

        Device(data.deviceID).MotorError = 0;
        data.result = eResultCode.SUCCESS;
        return Ok;
    }

    public int GetMotorStatus(ref MotorStatusData data)
    {
        var code = Check(data);
        if (code != 0) return code;

        var state = Device(data.deviceID);
        eMotorStatus status = 0;
        if (state.Configuration != null) status |= eMotorStatus.INIT_DONE;
        if (state.Homed) status |= eMotorStatus.HOMING_IS_VALID;
        if (state.IsMoving) status |= state.IsHoming ? eMotorStatus.OPERATION_HOME_ACTIVE : eMotorStatus.OPERATION_POSITIONMOVE_ACTIVE;

        data.motorStatus = status;
        data.motorError = state.MotorError;
        data.ResultCode = eResultCode.SUCCESS;
        return Ok;
    }

    public int GetHomingClearance(ref GetHomingClearanceData data)
    {
        var code = Check(data);
        if (code != 0) return code;

        data.ClearanceStatus = GetHomingClearanceData.eClearanceStatus.CLEAR_TO_HOME;
        data.ResultCode = eResultCode.SUCCESS;
        return Ok;
    }

    public int GetMotorPosition(ref GetMotorPositionData data)
    {
        var code = Check(data);
        if (code != 0) return code;

        data.ActPos_stp = (float)Device(data.deviceID).CurrentPosition;
        data.ResultCode = GetMotorPositionData.eGetMotorPositionResultCode.SUCCESS;
        return Ok;
    }

    public int WriteDriverRegister(ref DriverRegisterData data)
    {
        var code = Check(data);
        if (code != 0) return code;

        Device(data.deviceID).DriverRegisters[data.registerAddress] = data.registerValue;
        data.ResultCode = eResultCode.SUCCESS;
        return Ok;
    }

    public int ReadDriverRegister(ref DriverRegisterData data)
    {
        var code = Check(data);
        if (code != 0) return code;

        data.registerValue = Device(data.deviceID).DriverRegisters.TryGetValue(data.registerAddress, out var value) ? value : 0u;
        data.ResultCode = eResultCode.SUCCESS;
        return Ok;
    }

    /// <summary>
    /// Moves to the home position (step 0) and raises OnHomeCompleted there.
    /// </summary>
    public int HomeMotor(ref HomeMotorData data)
    {
        var code = Check(data);
        if (code != 0) return code;

        var state = Device(data.deviceID);
        if (state.Configuration == null)
        {
            data.ResultCode = eMotorHomeResult.COMMAND_NOT_ALLOWED_IN_CURRENT_STATE;
            return Ok;
        }

        if (!(data.velocity_stpsec > 0))
        {
            data.ResultCode = eMotorHomeResult.INVALID_VELOCITY;
            return Ok;
        }

        if (state.IsMoving)
        {
            data.ResultCode = eMotorHomeResult.OTHER_MOVEMENT_COMMAND_ALREADY_IN_PROGRESS;
            return Ok;
        }

        state.Homed = false;
        StartMotion(data.deviceID, state, 0, data.velocity_stpsec, data.acceleration_stp_per_squareSec, homing: true);
        data.ResultCode = eMotorHomeResult.SUCCESS;
        return Ok;
    }

    public int StartMotorPositionMove(ref StartMotorPositionMoveData data)
    {
        var code = Check(data);
        if (code != 0) return code;

        var state = Device(data.deviceID);
        var wayPoints = new[] { data.WayPoint1, data.WayPoint2, data.WayPoint3, data.WayPoint4, data.WayPoint5 }
            .Take(data.NumberOfValidWaypoints).ToArray();

        data.ResultCode = CheckMove(state, wayPoints.Length > 0 && wayPoints.Length <= 5, wayPoints.Select(w => (double)w.endPos_stp).ToArray(),
            wayPoints.All(w => w.velocity_stpsec != 0),
            StartMotorPositionMoveData.eMotorPositionMoveResult.INVALID_NUMBER_OF_WAYPOINTS,
            StartMotorPositionMoveData.eMotorPositionMoveResult.INVALID_TARGET_POSITION,
            StartMotorPositionMoveData.eMotorPositionMoveResult.INVALID_VELOCITY,
            StartMotorPositionMoveData.eMotorPositionMoveResult.OTHER_MOVEMENT_COMMAND_ALREADY_IN_PROGRESS,
            StartMotorPositionMoveData.eMotorPositionMoveResult.COMMAND_NOT_ALLOWED_IN_CURRENT_STATE,
            StartMotorPositionMoveData.eMotorPositionMoveResult.SUCCESS);

        if (data.ResultCode == StartMotorPositionMoveData.eMotorPositionMoveResult.SUCCESS)
            StartMotion(data.deviceID, state, wayPoints.Select(w => new Segment(w.endPos_stp, Math.Abs(w.velocity_stpsec), Math.Abs(w.acceleration_stp_per_squareSec))).ToArray());

        return Ok;
    }

    public int StartMotorUnconditionalMove(ref MotorUnconditionalMoveData data)
    {
        var code = Check(data);
        if (code != 0) return code;

        var state = Device(data.deviceID);
        data.ResultCode = CheckMove(state, true, null, data.velocity_stpsec != 0,
            MotorUnconditionalMoveData.eMotorUnconditionalMoveResult.INVALID_STEPS_TO_MOVE,
            MotorUnconditionalMoveData.eMotorUnconditionalMoveResult.INVALID_STEPS_TO_MOVE,
            MotorUnconditionalMoveData.eMotorUnconditionalMoveResult.INVALID_VELOCITY,
            MotorUnconditionalMoveData.eMotorUnconditionalMoveResult.OTHER_MOVEMENT_COMMAND_ALREADY_IN_PROGRESS,
            MotorUnconditionalMoveData.eMotorUnconditionalMoveResult.COMMAND_NOT_ALLOWED_IN_CURRENT_STATE,
            MotorUnconditionalMoveData.eMotorUnconditionalMoveResult.SUCCESS);

        if (data.ResultCode == MotorUnconditionalMoveData.eMotorUnconditionalMoveResult.SUCCESS)
            StartMotion(data.deviceID, state, state.CurrentPosition + data.stepsToMove, data.velocity_stpsec, data.acceleration_stp_per_squareSec);

        return Ok;
    }

    public int StartMotorLimitswitchMove(ref MotorLimitswitchMoveData data)
    {
        var code = Check(data);
        if (code != 0) return code;

        var state = Device(data.deviceID);
        data.ResultCode = CheckMove(state, true, null, data.velocity_stpsec != 0,
            MotorLimitswitchMoveData.eMotorLimitsMoveResult.INVALID_MOVEMENT_TARGET,
            MotorLimitswitchMoveData.eMotorLimitsMoveResult.INVALID_MOVEMENT_TARGET,
            MotorLimitswitchMoveData.eMotorLimitsMoveResult.INVALID_VELOCITY,
            MotorLimitswitchMoveData.eMotorLimitsMoveResult.OTHER_MOVEMENT_COMMAND_ALREADY_IN_PROGRESS,
            MotorLimitswitchMoveData.eMotorLimitsMoveResult.COMMAND_NOT_ALLOWED_IN_CURRENT_STATE,
            MotorLimitswitchMoveData.eMotorLimitsMoveResult.SUCCESS);

        if (data.ResultCode == MotorLimitswitchMoveData.eMotorLimitsMoveResult.SUCCESS)
            StartMotion(data.deviceID, state, LimitOf(state, data.movementTarget), data.velocity_stpsec, data.acceleration_stp_per_squareSec);

        return Ok;
    }

    public int StartMotorValidatedMove(ref MotorValidatedMoveData data)
    {
        var code = Check(data);
        if (code != 0) return code;

        var state = Device(data.deviceID);
        data.ResultCode = CheckMove(state, true, new double[] { data.endPosition_stps }, data.velocity_stpsPerSec != 0,
            MotorValidatedMoveData.eMotorValidateMoveResultCode.INVALID_MOVEMENT_TARGET,
            MotorValidatedMoveData.eMotorValidateMoveResultCode.INVALID_MOVEMENT_TARGET,
            MotorValidatedMoveData.eMotorValidateMoveResultCode.INVALID_VELOCITY,
            MotorValidatedMoveData.eMotorValidateMoveResultCode.OTHER_MOVEMENT_COMMAND_ALREADY_IN_PROGRESS,
            MotorValidatedMoveData.eMotorValidateMoveResultCode.COMMAND_NOT_ALLOWED_IN_CURRENT_STATE,
            MotorValidatedMoveData.eMotorValidateMoveResultCode.SUCCESS);

        if (data.ResultCode == MotorValidatedMoveData.eMotorValidateMoveResultCode.SUCCESS)
            StartMotion(data.deviceID, state, data.endPosition_stps, data.velocity_stpsPerSec, data.acceleration_stpsPerSquareSec);

        return Ok;
    }

    public int StartMotorRotationMove(ref MotorRotationMoveData data)
    {
        var code = Check(data);
        if (code != 0) return code;

        var state = Device(data.deviceID);
        data.ResultCode = CheckMove(state, true, null, data.Velocity_stpsPerSec != 0,
            MotorRotationMoveData.eMotorRotationMoveResultCode.INVALID_MOVEMENT_TARGET,
            MotorRotationMoveData.eMotorRotationMoveResultCode.INVALID_MOVEMENT_TARGET,
            MotorRotationMoveData.eMotorRotationMoveResultCode.INVALID_VELOCITY,
            MotorRotationMoveData.eMotorRotationMoveResultCode.OTHER_MOVEMENT_COMMAND_ALREADY_IN_PROGRESS,
            MotorRotationMoveData.eMotorRotationMoveResultCode.COMMAND_NOT_ALLOWED_IN_CURRENT_STATE,
            MotorRotationMoveData.eMotorRotationMoveResultCode.SUCCESS);

        if (data.ResultCode == MotorRotationMoveData.eMotorRotationMoveResultCode.SUCCESS)
            StartMotion(data.deviceID, state, data.Endposition_stps, data.Velocity_stpsPerSec, data.Acceleration_stpsPerSquareSec);

        return Ok;
    }

    /// <summary>
    /// Presses towards the standard-direction limit; without a force sensor the press ends there.
    /// </summary>
    public int StartMotorForceMove(ref MotorForceMoveData data)
    {
        var code = Check(data);
        if (code != 0) return code;

        var state = Device(data.deviceID);
        data.ResultCode = CheckMove(state, true, null, data.forceControlVelocity_stpsPerSec != 0 || data.approachVelocity != 0,
            MotorForceMoveData.eMotorForceMoveResult.INVALID_TARGET_FORCE,
            MotorForceMoveData.eMotorForceMoveResult.INVALID_TARGET_FORCE,
            MotorForceMoveData.eMotorForceMoveResult.INVALID_VELOCITY,
            MotorForceMoveData.eMotorForceMoveResult.OTHER_MOVEMENT_COMMAND_ALREADY_IN_PROGRESS,
            MotorForceMoveData.eMotorForceMoveResult.COMMAND_NOT_ALLOWED_IN_CURRENT_STATE,
            MotorForceMoveData.eMotorForceMoveResult.SUCCESS);

        if (data.ResultCode == MotorForceMoveData.eMotorForceMoveResult.SUCCESS)
        {
            var velocity = Math.Max(Math.Abs(data.approachVelocity), Math.Abs(data.forceControlVelocity_stpsPerSec));
            StartMotion(data.deviceID, state, state.Configuration.upperMotLimit_stp, velocity, data.acceleration_stpsPerSquareSec);
        }

        return Ok;
    }

    public int AbortMotorMove(ref AbortMotorMoveData data)
    {
        var code = Check(data);
        if (code != 0) return code;

        var state = Device(data.deviceID);
        if (!state.IsMoving)
        {
            data.ResultCode = AbortMotorMoveData.eAbortMotorMove.NO_MOVEMENT_COMMAND_ACTIVE;
            return Ok;
        }

        state.CancelOperation();
        data.ResultCode = AbortMotorMoveData.eAbortMotorMove.SUCCESS;
        return Ok;
    }

    #endregion

    #region thermocycler

    public int GetCyclerInformation(ref CyclerInformationData data)
    {
        var code = Check(data);
        if (code != 0) return code;

        var state = Device(data.deviceID);
        data.result = eResultCode.SUCCESS;
        data.cyclerBlockType = 1;
        data.firmwareMajorVer = 1;
        data.firmwareMinorVer = 0;
        data.serialNumber = ToSbytes(state.SerialNumber);
        data.dutyMinutes = state.CyclerDutyMinutes;
        data.temperatureChanges = state.TemperatureChanges;
        return Ok;
    }

    public int ClearCyclerFaults(ref ClearFaultData data)
    {
        var code = Check(data);
        if (code != 0) return code;

        data.result = eResultCode.SUCCESS;
        return Ok;
    }

    public int GetCyclerStatus(ref CyclerStatusData data)
    {
        var code = Check(data);
        if (code != 0) return code;

        var state = Device(data.deviceID);
        var status = CyclerStatusData.CyclerStatusBit.CYCLER_HARDWARE_INITIALIZED;
        if (state.CyclerEnabled) status |= CyclerStatusData.CyclerStatusBit.CYCLER_POWER_ENABLED;
        if (state.MaintenanceRunning) status |= CyclerStatusData.CyclerStatusBit.INTERNAL_CYCLER_MAINTENANCE_RUNING;

        data.cyclerStatus = status;
        data.ResultCode = eResultCode.SUCCESS;
        return Ok;
    }

    public int SetCyclerPowerState(ref CyclerPowerStateData data)
    {
        var code = Check(data);
        if (code != 0) return code;

        var state = Device(data.deviceID);
        state.CyclerEnabled = data.powerState == CyclerPowerStateData.eCyclerPowerState.ENABLE;
        if (!state.CyclerEnabled)
            state.CancelOperation();
        data.result = eResultCode.SUCCESS;
        return Ok;
    }

    /// <summary>
    /// Ramps every zone to the temperature with the ramp rate (°C/s) and raises the ramping events.
    /// </summary>
    public int SetCyclerTemperature(ref CyclerTemperatureData data)
    {
        var code = Check(data);
        if (code != 0) return code;

        var state = Device(data.deviceID);
        data.ResultCode = !state.CyclerEnabled ? CyclerTemperatureData.eCyclerTemperatureResult.CYCLER_IS_DISABLED
            : data.temperature_degrees < 0 || data.temperature_degrees > 120 ? CyclerTemperatureData.eCyclerTemperatureResult.INVALID_TEMPERATURE
            : !(data.rampRate_degreesPerSec > 0) ? CyclerTemperatureData.eCyclerTemperatureResult.INVALID_RAMP_RATE
            : CyclerTemperatureData.eCyclerTemperatureResult.SUCCESS;

        if (data.ResultCode == CyclerTemperatureData.eCyclerTemperatureResult.SUCCESS)
            StartRamp(data.deviceID, state, Enumerable.Repeat(data.temperature_degrees, 6).ToArray(), data.rampRate_degreesPerSec);

        return Ok;
    }

    public int SetCyclerGradientTemperature(ref CyclerGradientTemperatureData data)
    {
        var code = Check(data);
        if (code != 0) return code;

        var state = Device(data.deviceID);
        var targets = new[]
        {
            data.temperatureForZoneL0_degrees, data.temperatureForZoneL1_degrees, data.temperatureForZoneL2_degrees,
            data.temperatureForZoneR0_degrees, data.temperatureForZoneR1_degrees, data.temperatureForZoneR2_degrees
        };

        data.ResultCode = !state.CyclerEnabled || !(data.rampRate_degreesPerSec > 0) || targets.Any(t => t < 0 || t > 120)
            ? CyclerGradientTemperatureData.eCyclerGradientTemperatureResult.GENERIC_ERROR
            : CyclerGradientTemperatureData.eCyclerGradientTemperatureResult.SUCCESS;

        if (data.ResultCode == CyclerGradientTemperatureData.eCyclerGradientTemperatureResult.SUCCESS)
            StartRamp(data.deviceID, state, targets, data.rampRate_degreesPerSec);

        return Ok;
    }

    public int SetCyclerMaintenance(ref CyclerMaintenanceData data)
    {
        var code = Check(data);
        if (code != 0) return code;

        var device = data.deviceID;
        var state = Device(device);
        var processId = data.processID;
        data.ResultCode = CyclerMaintenanceData.eCyclerMaintenanceResult.SUCCESS;

        switch (processId)
        {
            case CyclerMaintenanceData.eProcessID.ABORT_ONGOING_ADJUSTMENT_PROCESS:
            case CyclerMaintenanceData.eProcessID.ABORT_ONGOING_CALIBRATION_PROCESS:
                state.MaintenanceRunning = false;
                RaiseLater(() => OnCyclerMaintenanceInfo?.Invoke(new CyclerMaintenanceInfoData(device)
                {
                    processID = processId == CyclerMaintenanceData.eProcessID.ABORT_ONGOING_ADJUSTMENT_PROCESS
                        ? CyclerMaintenanceInfoData.eCyclerMaintenanceInfoProcessID.ADJUSTMENT_PROCESS_ABORTED
                        : CyclerMaintenanceInfoData.eCyclerMaintenanceInfoProcessID.CALIBRATION_PROCESS_ABORTED
                }));
                break;
            default:
                state.MaintenanceRunning = true;
                RaiseLater(() =>
                {
                    state.MaintenanceRunning = false;
                    OnCyclerMaintenanceInfo?.Invoke(new CyclerMaintenanceInfoData(device) { processID = (CyclerMaintenanceInfoData.eCyclerMaintenanceInfoProcessID)(byte)processId });
                }, 200);
                break;
        }

        return Ok;
    }

    public int GetCyclerCartridgeSerialNumber(ref GetCyclerCartridgeSerialNumberData data)
    {
        var code = Check(data);
        if (code != 0) return code;

        data.CyclerCartridgeSerialNumber = ToSbytes($"CART-{(ushort)data.deviceID:D4}");
        return Ok;
    }

    public int GetCyclerMaintenanceStatus(ref GetCyclerMaintenanceStatusData data)
    {
        var code = Check(data);
        if (code != 0) return code;

        data.ResultCode = eResultCode.SUCCESS;
        data.MaintenanceProgress = (byte)(Device(data.deviceID).MaintenanceRunning ? 50 : 100);
        return Ok;
    }

    public int GetCyclerTemperatures(ref GetCyclerTemperaturesData data)
    {
        var code = Check(data);
        if (code != 0) return code;

        var zones = Device(data.deviceID).ZoneTemperatures;
        data.ResultCode = eResultCode.SUCCESS;
        data.PeltierZone1Temperature = zones[0];
        data.PeltierZone2Temperature = zones[1];
        data.PeltierZone3Temperature = zones[2];
        data.PeltierZone4Temperature = zones[3];
        data.PeltierZone5Temperature = zones[4];
        data.PeltierZone6Temperature = zones[5];
        data.CyclerAmbientTemperature = FakeDevice.AmbientTemperature;
        data.CyclerHeatsinkTemperature = FakeDevice.AmbientTemperature + 5;
        return Ok;
    }

    public int GetCyclerCartridgeTemperatures(ref GetCyclerCartridgeTemperaturesData data)
    {
        var code = Check(data);
        if (code != 0) return code;

        var zones = Device(data.deviceID).ZoneTemperatures;
        data.ResultCode = eResultCode.SUCCESS;
        data.CartridgeSensor1Temperature = zones[0];
        data.CartridgeSensor2Temperature = zones[0];
        data.CartridgeSensor3Temperature = zones[1];
        data.CartridgeSensor4Temperature = zones[1];
        data.CartridgeSensor5Temperature = zones[2];
        data.CartridgeSensor6Temperature = zones[2];
        data.CartridgeSensor7Temperature = zones[3];
        data.CartridgeSensor8Temperature = zones[3];
        data.CartridgeSensor9Temperature = zones[4];
        data.CartridgeSensor10Temperature = zones[4];
        data.CartridgeSensor11Temperature = zones[5];
        data.CartridgeSensor12Temperature = zones[5];
        return Ok;
    }

    #endregion

    #region LEDs

    public int GetLEDInformation(ref LEDInformationData data)
    {
        var code = Check(data);
        if (code != 0) return code;

        var state = Device(data.deviceID);
        data.ResultCode = eResultCode.SUCCESS;
        data.ActualLEDCurrentValue = state.LedCurrent;
        data.DigitalPowerOutputStatus = state.PowerOutput;
        return Ok;
    }

    public int SetLEDCurrent(ref LEDCurrentData data)
    {
        var code = Check(data);
        if (code != 0) return code;

        if (data.targetLEDCurrentValue < 0 || float.IsNaN(data.targetLEDCurrentValue))
        {
            data.ResultCode = LEDCurrentData.eLedCurrentResult.INVALID_CURRENT_VALUE;
            return Ok;
        }

        Device(data.deviceID).LedCurrent = data.targetLEDCurrentValue;
        data.ResultCode = LEDCurrentData.eLedCurrentResult.SUCCESS;
        return Ok;
    }

    public int ClearLEDError(ref ClearLEDErrorData data)
    {
        var code = Check(data);
        if (code != 0) return code;

        data.ResultCode = eResultCode.SUCCESS;
        return Ok;
    }

    public int GetVisualStatusInformation(ref GetVisualStatusInformationData data)
    {
        var code = Check(data);
        if (code != 0) return code;

        var rgb = Device(data.deviceID).VisualStatus.TryGetValue(data.GroupID, out var value) ? value : ((byte)0, (byte)0, (byte)0);
        data.intensityValueRed = rgb.Item1;
        data.intensityValueGreen = rgb.Item2;
        data.intensityValueBlue = rgb.Item3;
        data.ResultCode = GetVisualStatusInformationData.VisualStatusInformationResult.SUCCESS;
        return Ok;
    }

    public int SetVisualStatusInformation(ref SetVisualStatusInformationData data)
    {
        var code = Check(data);
        if (code != 0) return code;

        Device(data.deviceID).VisualStatus[data.GroupID] = (data.intensityValueRed, data.intensityValueGreen, data.intensityValueBlue);
        data.ResultCode = GetVisualStatusInformationData.VisualStatusInformationResult.SUCCESS;
        return Ok;
    }

    #endregion

    #region firmware

    /// <summary>
    /// Takes the firmware file (it must exist), raises OnFirmwareUpdated and then starts the new firmware
    /// (OnDeviceStarted from the firmware).
    /// </summary>
    public int DownloadFirmware(ref DownloadFirmwareData data)
    {
        var code = Check(data);
        if (code != 0) return code;

        var device = data.deviceID;
        var result = File.Exists(data.pathToFile)
            ? FirmwareUpdatedData.eFirmwareUpdateResult.SUCCESS
            : FirmwareUpdatedData.eFirmwareUpdateResult.COMMUNICATION_ERROR;

        RaiseLater(() =>
        {
            OnFirmwareUpdated?.Invoke(new FirmwareUpdatedData(device) { ResultCode = result });
            if (result == FirmwareUpdatedData.eFirmwareUpdateResult.SUCCESS)
            {
                Device(device).Restart();
                OnDeviceStarted?.Invoke(new DeviceStartedData(device) { OptionsBit = 0, BootloaderVersion = 1 });
            }
        });

        return Ok;
    }

    #endregion

    #region simulation

    private static int Ok => (int)eRETURN_VALUES.ESUCCESS;

    private FakeDevice Device(eDevice device) => _devices.GetOrAdd(device, d => new FakeDevice(d));

    /// <summary>
    /// The checks of the library before a command reaches a node: initialized, and an existing device.
    /// </summary>
    private int Check(DeviceData data)
    {
        if (!_initialized)
            return (int)eRETURN_VALUES.NOTINITIALIZED;

        if (!Enum.IsDefined(typeof(eDevice), data.deviceID) || data.deviceID == eDevice.InstrumentControl)
            return (int)eRETURN_VALUES.UNABLETOSEND;

        return Ok;
    }

    private static TResult CheckMove<TResult>(FakeDevice state, bool argumentsValid, double[] targets, bool velocityValid,
        TResult invalidArguments, TResult invalidTarget, TResult invalidVelocity, TResult busy, TResult notAllowed, TResult success)
    {
        if (state.Configuration == null)
            return notAllowed;
        if (state.IsMoving)
            return busy;
        if (!argumentsValid)
            return invalidArguments;
        if (!velocityValid)
            return invalidVelocity;
        if (targets != null && targets.Any(t => t < state.Configuration.lowerMotLimit_stp || t > state.Configuration.upperMotLimit_stp))
            return invalidTarget;
        return success;
    }

    private static double LimitOf(FakeDevice state, MotorLimitswitchMoveData.MotorLimitswitchMovementTarget target)
    {
        return target == MotorLimitswitchMoveData.MotorLimitswitchMovementTarget.LIMIT_SWITCH_AT_END_OF_STANDARD_DIRECTION_OF_THE_AXIS
            ? state.Configuration.upperMotLimit_stp
            : state.Configuration.lowerMotLimit_stp;
    }

    /// <summary>
    /// The sign of a velocity is no direction (the target is), so the magnitudes count.
    /// </summary>
    private void StartMotion(eDevice device, FakeDevice state, double target, double velocity, double acceleration, bool homing = false)
    {
        StartMotion(device, state, new[] { new Segment(target, Math.Abs(velocity), Math.Abs(acceleration)) }, homing);
    }

    private void StartMotion(eDevice device, FakeDevice state, Segment[] segments, bool homing = false)
    {
        var token = state.BeginOperation(homing);

        Task.Run(async () =>
        {
            await Task.Delay(EventDelayMilliseconds);
            OnMotionStarted?.Invoke(new DeviceData(device));

            var aborted = false;
            foreach (var segment in segments)
            {
                if (!await state.MoveAsync(segment, token))
                {
                    aborted = true;
                    break;
                }
            }

            var position = state.EndOperation();
            if (homing && !aborted)
            {
                state.Homed = true;
                OnHomeCompleted?.Invoke(new HomeCompletedData(device)
                {
                    motorStatus = eMotorStatus.HOMING_IS_VALID | eMotorStatus.INIT_DONE,
                    flagPosition = 0,
                    motorPostition = (float)position
                });
                return;
            }

            var status = eMotorStatus.INIT_DONE | (state.Homed ? eMotorStatus.HOMING_IS_VALID : 0);
            OnMotionCompleted?.Invoke(new MotionCompletedData(device) { motorStatus = status, FinalPosition = (float)position });
        });
    }

    private void StartRamp(eDevice device, FakeDevice state, float[] targets, float rampRate)
    {
        var token = state.BeginOperation(false);
        state.TemperatureChanges++;

        Task.Run(async () =>
        {
            await Task.Delay(EventDelayMilliseconds);
            OnTemperatureRampingStarted?.Invoke(new DeviceData(device));

            var completed = await state.RampAsync(targets, rampRate, token);
            state.EndOperation();
            if (!completed)
                return;

            var zones = state.ZoneTemperatures;
            OnTemperatureRampingCompleted?.Invoke(new TemperatureRampingCompletedData(device)
            {
                Status = CyclerStatusData.CyclerStatusBit.CYCLER_HARDWARE_INITIALIZED | CyclerStatusData.CyclerStatusBit.CYCLER_POWER_ENABLED,
                FinalTemperatureForZoneL0 = zones[0],
                FinalTemperatureForZoneL1 = zones[1],
                FinalTemperatureForZoneL2 = zones[2],
                FinalTemperatureForZoneR0 = zones[3],
                FinalTemperatureForZoneR1 = zones[4],
                FinalTemperatureForZoneR2 = zones[5]
            });
        });
    }

    private static void RaiseLater(Action raise, int delayMilliseconds = EventDelayMilliseconds)
    {
        Task.Run(async () =>
        {
            await Task.Delay(delayMilliseconds);
            raise();
        });
    }

    private static sbyte[] ToSbytes(string text)
    {
        return Encoding.ASCII.GetBytes(text ?? string.Empty).Select(b => (sbyte)b).ToArray();
    }

    #endregion
}
