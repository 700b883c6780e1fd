using System;
using Flash.Common.ServiceResponse;
using Flash.DataModel.Modules;
using Flash.Features.Business.Maintenance.ExchangeRoller.Abstractions;
using Flash.Features.Business.Maintenance.SelfTesting.Abstractions;
using Flash.Module.Common;
using Flash.Module.Thermocycler.FunctionalFeatures;
using Talbetra.Flash.Driver.Arm;
using Talbetra.Flash.Driver.Sensor;
using Talbetra.Flash.Driver.ThermoController;

namespace Flash.Module.Thermocycler
{
    public interface ITCModule : IModuleWithStatistics<TCModuleState>, IModuleWithHome, IModuleWithClamper,
        IModuleWithSequence, ISelfTestModule, IModuleWithPlate
    {
        event EventHandler RampingStarted;
        event EventHandler ThermoControllerReStarted;
        event EventHandler<CyclerMaintenanceCompletedEventArgs> CyclerMaintenanceCompleted;
        event EventHandler<TCFinalTemperaturesDto> TemperatureReached;
        event EventHandler<ServiceResponseCode> ErrorOccurred;
        event EventHandler<TemperatureLoggingData> UpdateTemperatureLogs;

        Axis1DArm ClamperArm { get; }
        DetectionSensor PlatePresenceSensor { get; }
        IOverUndershootFunction OverUndershootFunction { get; }
        IThermoController ThermoController { get; }
        int MaxUnclampIterations { get; }
        int UnclampIteration { get; }
        float MaxRampingSpeed { get; }
        float MaxTemp { get; }
        float MinAmbientTemp { get; }
        float MinRampingSpeed { get; }
        float MinTemp { get; }
        ServiceResponseCode GenericErrorCode { get; }
        ICommand BookedBy { get; set; }

        void ResetUnclampIterations();
        void IncreaseUnclampIteration();
        void AbortCyclerMaintenance(CyclerMaintenanceType type);
        void StartCyclerMaintenance(CyclerMaintenanceType type);
        void CoolingDown();
        void EnableThermoControl();
        void DisableThermoControl();
        void EnableCalibrationCartridge();
        void DisableCalibrationCartridge();
        void GetThermoCyclerCartridgeTemperatures();
        void GetThermoCyclerTemperatures();
        int GetThermoMaintenanceStatus();
        string GetCartridgeSerialNumber();
        void GetThermoStatus(TimeSpan? timeout = null);
        float GetThermoTemperature();
        void Initialize();
        void PlateStuck();
        void Restart();
        void SetTemperature(float temperature, float rampSpeed);
        void SetGradientTemperature(float[] gradient, float rampSpeed);
        void ShutDown();
        void ShortUnClamp();
        void ClampCartridge();
        void MoveToAvoidPlateCollision();
        void IncrementStickyPlateSituationsCount();
    }
}
