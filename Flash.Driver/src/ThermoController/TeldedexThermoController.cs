/*
 * Thermocycler on the Teldedex cycler firmware: power, temperature and gradient ramps, temperatures, cartridge
 * and maintenance go through the instrument function; the firmware's ramping, temperature-logging, error and
 * maintenance events are handed on as the IThermoController events. Limits come from ThermoControllerSetting,
 * like the simulator checks them.
 */
using System;
using System.Linq;
using System.Text;
using InstrumentInterface;
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver.Diagnostics;
using Talbetra.Flash.Driver.ThermoController;
using TemperatureLoggingData = Talbetra.Flash.Driver.ThermoController.TemperatureLoggingData;

namespace Flash.Driver.ThermoController;

public class TeldedexThermoController : TeldedexDevice, IThermoController
{
    private readonly ICSWLogger _logger;
    private readonly ThermoControllerSetting _setting;
    private readonly object _maintenanceLock = new();
    private CyclerMaintenanceType? _maintenanceRunning;
    private bool _initialized;
    private bool _enabled;

    public TeldedexThermoController(InstrumentFunction instrumentFunction, ThermoControllerSetting setting, ICSWLogger logger)
        : base(instrumentFunction, setting, new DeviceDiagnosticInfo(), logger, true)
    {
        _setting = setting;
        _logger = logger;
        TCDeviceID = setting.DeviceId;
        CyclerDutyMinutes = setting.TotalDutyMinutes;

        InstrumentFunc.OnTemperatureRampingStarted += OnInstrumentFunctionRampingStarted;
        InstrumentFunc.OnTemperatureRampingCompleted += OnInstrumentFunctionRampingCompleted;
        InstrumentFunc.OnTemperatureLogging += OnInstrumentFunctionTemperatureLogging;
        InstrumentFunc.OnCyclerError += OnInstrumentFunctionCyclerError;
        InstrumentFunc.OnCyclerMaintenanceInfo += OnInstrumentFunctionCyclerMaintenanceInfo;
        InstrumentFunc.OnDeviceGenericError += OnInstrumentFunctionGenericError;
    }

    public event EventHandler RampingStarted;
    public event EventHandler<CyclerMaintenanceCompletedEventArgs> CyclerMaintenanceCompleted;
    public event EventHandler<TCFinalTemperaturesDto> TemperatureReached;
    public event EventHandler<TemperatureLoggingData> TemperatureLogUpdate;
    public event EventHandler<TCErrorCode> DeviceGenericErrorOccurred;
    public event EventHandler DeviceStarted;
    public event EventHandler<TCErrorCode> CyclerErrorOccurred;

    public float MaxRampSpeed => _setting.MaxRampRate;
    public float MaxTemperature => _setting.MaxTemperature;
    public float MinAmbientTemperature => _setting.MinAmbientTemperature;
    public float MinRampSpeed => _setting.MinRampRate;
    public float MinTemperature => _setting.MinTemperature;
    public int EnableTimeout => _setting.EnableTimeout;
    public int RampingTimeoutPercentage => _setting.RampingTimeoutPercentage;
    public string TCDeviceID { get; }
    public uint CyclerDutyMinutes { get; private set; }

    public override string ToString()
    {
        return _setting.Name ?? base.ToString();
    }

    public void Initialize()
    {
        _logger.LogInfo($"{this}, Initialize");
        ResetDevice();
        var information = new CyclerInformationData(DeviceID);
        InstrumentFunctionCall(() => InstrumentFunc.GetCyclerInformation(ref information));
        ThrowCommonDeviceError(information.result, "Unable to get cycler information");
        CyclerDutyMinutes = Math.Max(CyclerDutyMinutes, information.dutyMinutes);
        _initialized = true;
        _logger.LogInfo($"{this}, Initialize OK duty={information.dutyMinutes} min");
    }

    public void Shutdown()
    {
        if (_enabled)
            Disable();
        _initialized = false;
    }

    public void Restart()
    {
        RestartDevice();
    }

    public void ClearFaults()
    {
        var data = new ClearFaultData(DeviceID);
        InstrumentFunctionCall(() => InstrumentFunc.ClearCyclerFaults(ref data));
        ThrowCommonDeviceError(data.result, "Unable to clear cycler faults");
    }

    public void Enable() => SetPowerState(true);

    public void Disable() => SetPowerState(false);

    public bool IsEnabled() => _enabled;

    public bool IsInitialized() => _initialized;

    public void GetStatus()
    {
        var data = new CyclerStatusData(DeviceID);
        InstrumentFunctionCall(() => InstrumentFunc.GetCyclerStatus(ref data));
        ThrowCommonDeviceError(data.ResultCode, "Unable to get cycler status");
        _enabled = data.cyclerStatus.HasFlag(CyclerStatusData.CyclerStatusBit.CYCLER_POWER_ENABLED);
        _logger.LogInfo($"{this}, GetStatus RES status={data.cyclerStatus}");
    }

    /// <summary>
    /// Mean temperature of the six Peltier zones.
    /// </summary>
    public float GetTemperature()
    {
        var data = ReadTemperatures();
        return new[]
        {
            data.PeltierZone1Temperature, data.PeltierZone2Temperature, data.PeltierZone3Temperature,
            data.PeltierZone4Temperature, data.PeltierZone5Temperature, data.PeltierZone6Temperature
        }.Average();
    }

    public void GetCyclerTemperatures()
    {
        var temperatures = new ThermoCyclerTemperaturesData(ReadTemperatures());
        _logger.LogInfo($"{this}, GetCyclerTemperatures RES temperatures: {temperatures}");
    }

    public void GetCyclerCartridgeTemperatures()
    {
        var data = new GetCyclerCartridgeTemperaturesData(DeviceID);
        InstrumentFunctionCall(() => InstrumentFunc.GetCyclerCartridgeTemperatures(ref data));
        ThrowCommonDeviceError(data.ResultCode, "Unable to get cartridge temperatures");
        _logger.LogInfo($"{this}, GetCyclerCartridgeTemperatures RES temperatures: {new ThermoCyclerCartridgeTemperaturesData(data)}");
    }

    public string GetCartridgeSerialNumber()
    {
        var data = new GetCyclerCartridgeSerialNumberData(DeviceID);
        InstrumentFunctionCall(() => InstrumentFunc.GetCyclerCartridgeSerialNumber(ref data));
        ThrowCommonDeviceError(data.ResultCode, "Unable to get cartridge serial number");
        return Encoding.ASCII.GetString((data.CyclerCartridgeSerialNumber ?? Array.Empty<sbyte>()).Select(b => (byte)b).ToArray());
    }

    public byte GetCyclerMaintenanceStatus()
    {
        var data = new GetCyclerMaintenanceStatusData(DeviceID);
        InstrumentFunctionCall(() => InstrumentFunc.GetCyclerMaintenanceStatus(ref data));
        ThrowCommonDeviceError(data.ResultCode, "Unable to get cycler maintenance status");
        return data.MaintenanceProgress;
    }

    public void SetTargetTemperature(float temperaturetarget, float rampRate)
    {
        CheckTarget(new[] { temperaturetarget }, rampRate);
        var data = new CyclerTemperatureData(DeviceID) { temperature_degrees = temperaturetarget, rampRate_degreesPerSec = rampRate };
        _logger.LogInfo($"{this}, SetTargetTemperature REQ target={temperaturetarget} ramp={rampRate}");
        InstrumentFunctionCall(() => InstrumentFunc.SetCyclerTemperature(ref data));
        if (data.ResultCode != CyclerTemperatureData.eCyclerTemperatureResult.SUCCESS)
            throw new ThermocyclerDeviceException($"[{this}, DevID:{TCDeviceID}] [{data.ResultCode}] SetTargetTemperature error");
    }

    public void SetTargetGradientTemperature(float[] targetGradient, float rampRate)
    {
        CheckTarget(targetGradient, rampRate);
        if (targetGradient.Length != 6)
            throw new TemperatureOutOfRangeException($"[{this}, DevID:{TCDeviceID}] a gradient needs 6 zone temperatures, got {targetGradient.Length}");

        var data = new CyclerGradientTemperatureData(DeviceID)
        {
            rampRate_degreesPerSec = rampRate,
            temperatureForZoneL0_degrees = targetGradient[0],
            temperatureForZoneL1_degrees = targetGradient[1],
            temperatureForZoneL2_degrees = targetGradient[2],
            temperatureForZoneR0_degrees = targetGradient[3],
            temperatureForZoneR1_degrees = targetGradient[4],
            temperatureForZoneR2_degrees = targetGradient[5]
        };
        InstrumentFunctionCall(() => InstrumentFunc.SetCyclerGradientTemperature(ref data));
        if (data.ResultCode != CyclerGradientTemperatureData.eCyclerGradientTemperatureResult.SUCCESS)
            throw new ThermocyclerDeviceException($"[{this}, DevID:{TCDeviceID}] [{data.ResultCode}] SetTargetGradientTemperature error");
    }

    public void StartMaintenanceProcess(CyclerMaintenanceType type)
    {
        lock (_maintenanceLock)
        {
            if (_maintenanceRunning is not null)
                throw new ThermocyclerDeviceException($"[{this}, DevID:{TCDeviceID}] [COMMAND_NOT_ALLOWED_IN_CURRENT_STATE] SetCyclerMaintenance error");

            SetMaintenance(StartProcessOf(type));
            _maintenanceRunning = type;
        }
    }

    public void AbortMaintenanceProcess(CyclerMaintenanceType type)
    {
        lock (_maintenanceLock)
        {
            if (_maintenanceRunning != type)
                throw new ThermocyclerDeviceException($"[{this}, DevID:{TCDeviceID}] no {type} maintenance is running");

            SetMaintenance(IsCalibration(type)
                ? CyclerMaintenanceData.eProcessID.ABORT_ONGOING_CALIBRATION_PROCESS
                : CyclerMaintenanceData.eProcessID.ABORT_ONGOING_ADJUSTMENT_PROCESS);
        }
    }

    public CyclerMaintenanceType? OnGoingMaintenance() => _maintenanceRunning;

    public void EnableCalibrationCartridge() => SetMaintenance(CyclerMaintenanceData.eProcessID.ENABLE_CYCLER_CARTRIDGE);

    public void DisableCalibrationCartridge() => SetMaintenance(CyclerMaintenanceData.eProcessID.DISABLE_CYCLER_CARTRIDGE);

    public DiagnosticInfo GetDiagnosticInfo()
    {
        try
        {
            GetStatus();
            return new CyclerDiagnosticInfo { Identifier = ToString(), Status = _enabled ? "OK - enabled" : "OK - disabled" };
        }
        catch (Exception ex)
        {
            return new CyclerDiagnosticInfo { Identifier = ToString(), Status = ex.Message };
        }
    }

    public Version GetVersion() => GetDeviceVersion();

    protected override void OnDeviceStart()
    {
        _enabled = false;
        DeviceStarted?.Invoke(this, EventArgs.Empty);
    }

    private static float SensorValue(CyclerMaintenanceInfoData data, int sensor, string level) =>
        (float)typeof(CyclerMaintenanceInfoData).GetField($"temperatureSensor{sensor}MaintenanceProcessValue{level}").GetValue(data);

    private static bool IsCalibration(CyclerMaintenanceType type) =>
        type is CyclerMaintenanceType.Calibration or CyclerMaintenanceType.MAINTENANCE_TYPE_CALIBRATION;

    private static CyclerMaintenanceData.eProcessID StartProcessOf(CyclerMaintenanceType type) => type switch
    {
        CyclerMaintenanceType.Calibration or CyclerMaintenanceType.MAINTENANCE_TYPE_CALIBRATION => CyclerMaintenanceData.eProcessID.START_CALIBRATION_PROCESS,
        CyclerMaintenanceType.ReadOutAdjustment => CyclerMaintenanceData.eProcessID.START_READOUT_ACTUAL_ADJUSTMENT_VALUES,
        _ => CyclerMaintenanceData.eProcessID.START_ADJUSTMENT_PROCESS
    };

    private void CheckTarget(float[] targets, float rampRate)
    {
        if (!_initialized)
            throw new ThermocyclerDeviceException($"[{this}, DevID:{TCDeviceID}] [CYCLER_NOT_INITIALIZED] SetTargetTemperature error");
        if (!_enabled)
            throw new ThermocyclerDeviceException($"[{this}, DevID:{TCDeviceID}] [CYCLER_IS_DISABLED] SetTargetTemperature error");
        if (targets.Any(t => t < MinTemperature || t > MaxTemperature))
            throw new TemperatureOutOfRangeException($"[{this}, DevID:{TCDeviceID}] [INVALID_TEMPERATURE] SetTargetTemperature error");
        if (rampRate < MinRampSpeed || rampRate > MaxRampSpeed)
            throw new TemperatureOutOfRangeException($"[{this}, DevID:{TCDeviceID}] [INVALID_RAMP_RATE] SetTargetTemperature error");
    }

    private void SetPowerState(bool enable)
    {
        var data = new CyclerPowerStateData(DeviceID)
        {
            powerState = enable ? CyclerPowerStateData.eCyclerPowerState.ENABLE : CyclerPowerStateData.eCyclerPowerState.DISABLE
        };
        InstrumentFunctionCall(() => InstrumentFunc.SetCyclerPowerState(ref data));
        ThrowCommonDeviceError(data.result, enable ? "Unable to enable cycler" : "Unable to disable cycler");
        _enabled = enable;
    }

    private void SetMaintenance(CyclerMaintenanceData.eProcessID processId)
    {
        var data = new CyclerMaintenanceData(DeviceID) { processID = processId };
        InstrumentFunctionCall(() => InstrumentFunc.SetCyclerMaintenance(ref data));
        if (data.ResultCode != CyclerMaintenanceData.eCyclerMaintenanceResult.SUCCESS)
            throw new ThermocyclerDeviceException($"[{this}, DevID:{TCDeviceID}] [{data.ResultCode}] SetCyclerMaintenance error");
    }

    private GetCyclerTemperaturesData ReadTemperatures()
    {
        var data = new GetCyclerTemperaturesData(DeviceID);
        InstrumentFunctionCall(() => InstrumentFunc.GetCyclerTemperatures(ref data));
        ThrowCommonDeviceError(data.ResultCode, "Unable to get cycler temperatures");
        return data;
    }

    private void OnInstrumentFunctionRampingStarted(DeviceData data)
    {
        if (data.deviceID == DeviceID)
            RampingStarted?.Invoke(this, EventArgs.Empty);
    }

    private void OnInstrumentFunctionRampingCompleted(TemperatureRampingCompletedData data)
    {
        if (data.deviceID == DeviceID)
            TemperatureReached?.Invoke(this, (TCFinalTemperaturesDto)data);
    }

    private void OnInstrumentFunctionTemperatureLogging(InstrumentInterface.TemperatureLoggingData data)
    {
        if (data.deviceID != DeviceID)
            return;

        CyclerDutyMinutes = Math.Max(CyclerDutyMinutes, data.dutyMinutes);
        TemperatureLogUpdate?.Invoke(this, new TemperatureLoggingData
        {
            Device = TCDeviceID,
            DutyCounter = data.dutyCounter,
            DutyMinutes = data.dutyMinutes,
            TemperatureL0 = data.temperatureL0,
            TemperatureL1 = data.temperatureL1,
            TemperatureL2 = data.temperatureL2,
            TemperatureR0 = data.temperatureR0,
            TemperatureR1 = data.temperatureR1,
            TemperatureR2 = data.temperatureR2,
            TemperatureAmbient = data.temperatureAmbient,
            TemperatureHeatsink = data.temperatureHeatsink
        });
    }

    private void OnInstrumentFunctionCyclerError(CyclerErrorData data)
    {
        if (data.deviceID != DeviceID)
            return;

        _logger.LogWarn($"{this}, OnCyclerError EVT error={data.ErrorBit}");
        CyclerErrorOccurred?.Invoke(this, TCErrorCode.TemperatureUnstable);
    }

    private void OnInstrumentFunctionGenericError(GenericErrorData data)
    {
        if (data.deviceID == DeviceID)
            DeviceGenericErrorOccurred?.Invoke(this, TCErrorCode.TemperatureUnstable);
    }

    private void OnInstrumentFunctionCyclerMaintenanceInfo(CyclerMaintenanceInfoData data)
    {
        if (data.deviceID != DeviceID)
            return;

        CyclerMaintenanceType type;
        lock (_maintenanceLock)
        {
            if (_maintenanceRunning is null)
                return;
            type = _maintenanceRunning.Value;
            _maintenanceRunning = null;
        }

        // the twelve cartridge sensors, each measured at the low, medium and high calibration temperature
        var zones = Enumerable.Range(1, 12).Select(sensor => new CyclerMaintenanceResult(
            SensorValue(data, sensor, "LOW"), SensorValue(data, sensor, "MEDIUM"), SensorValue(data, sensor, "HIGH"))).ToArray();
        var calibration = new CyclerMaintenanceResult(data.nominalCalibrationTemperatureLOW, data.nominalCalibrationTemperatureMEDIUM, data.nominalCalibrationTemperatureHIGH);
        CyclerMaintenanceCompleted?.Invoke(this, new CyclerMaintenanceCompletedEventArgs(type, calibration, zones, data.processID));
    }
}
