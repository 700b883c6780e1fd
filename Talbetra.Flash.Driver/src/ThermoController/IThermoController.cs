using System;
using Talbetra.Flash.Driver.Diagnostics;

namespace Talbetra.Flash.Driver.ThermoController;

/// <summary>
/// Temperature control of a thermocycler: the Teldedex cycler firmware or its simulator.
/// </summary>
public interface IThermoController : IDevice, IBasicDevice
{
    event EventHandler RampingStarted;

    event EventHandler<CyclerMaintenanceCompletedEventArgs> CyclerMaintenanceCompleted;

    event EventHandler<TCFinalTemperaturesDto> TemperatureReached;

    event EventHandler<TemperatureLoggingData> TemperatureLogUpdate;

    event EventHandler<TCErrorCode> DeviceGenericErrorOccurred;

    event EventHandler DeviceStarted;

    event EventHandler<TCErrorCode> CyclerErrorOccurred;

    float MaxRampSpeed { get; }

    float MaxTemperature { get; }

    float MinAmbientTemperature { get; }

    float MinRampSpeed { get; }

    float MinTemperature { get; }

    int EnableTimeout { get; }

    int RampingTimeoutPercentage { get; }

    string TCDeviceID { get; }

    uint CyclerDutyMinutes { get; }

    void AbortMaintenanceProcess(CyclerMaintenanceType type);

    void ClearFaults();

    void Disable();

    void Enable();

    void EnableCalibrationCartridge();

    void DisableCalibrationCartridge();

    string GetCartridgeSerialNumber();

    void GetCyclerCartridgeTemperatures();

    byte GetCyclerMaintenanceStatus();

    void GetCyclerTemperatures();

    DiagnosticInfo GetDiagnosticInfo();

    void GetStatus();

    float GetTemperature();

    bool IsEnabled();

    bool IsInitialized();

    CyclerMaintenanceType? OnGoingMaintenance();

    void Restart();

    void SetTargetTemperature(float temperaturetarget, float rampRate);

    void SetTargetGradientTemperature(float[] targetGradient, float rampRate);

    void StartMaintenanceProcess(CyclerMaintenanceType type);
}
