using Flash.Common.Services.HardwareInfo.Abstractions;
using Flash.Driver;
using Flash.Features.Business.LabwareFiles.Abstractions;
using Flash.Features.Business.Maintenance.Calibration.Abstractions;
using Flash.Features.Business.Maintenance.Calibration.Core.Imager;
using Flash.Features.Business.Maintenance.Common;
using Flash.Features.Business.Maintenance.Common.Maintenance.Operator;
using Flash.Features.Business.Maintenance.ErrorClearing.Abstractions;
using Flash.Features.Business.Maintenance.ErrorClearing.Core;
using Flash.Features.Business.Maintenance.Servicing.Abstractions;
using Flash.Features.Business.Maintenance.Servicing.Core;
using Flash.Features.Business.Maintenance.Servicing.Core.PrimerRoller;
using Flash.Features.Business.Maintenance.Servicing.Core.Thermocycler;
using Flash.Features.Business.SuiteConnectionConfigurator.Registrations;
using Flash.Features.LowLevel.AutoFocus.Registrations;
using Flash.Features.LowLevel.ImagingPosition.Registrations;
using Flash.Features.LowLevel.InstrumentBuilder.Abstractions;
using Flash.Storages.PlateStore.Abstractions;
using Flash.Storages.Registrations;
using Microsoft.Extensions.DependencyInjection;
using Talbetra.Flash.Driver.Sensor;

namespace Flash.UIService.Tests.Maintenance;

/// <summary>
/// The servicing services on the simulated instrument built from the shipped Config, every module initialized
/// and homed. The hand-to-module calibration service and the operator helper, which no servicing route here
/// reaches, are recording doubles.
/// </summary>
internal sealed class ServicingInstrument : IDisposable
{
    public const string Barcode = "Q24000123";

    public ServicingInstrument()
    {
        Provider = SimulatedInstrument.Start(s =>
        {
            s.AddMicroplateStore().AddSuiteConnectionConfigurator().AddImagingPositionFeature().AddAutoFocus();
            s.AddSingleton<IMaintenanceCommandContainer, MaintenanceCommandContainer>();
            s.AddTransient<IMaintenanceCommandEvaluator, MaintenanceCommandEvaluator>();
            s.AddTransient<IPrimerRollerServicingService, PrimerRollerServicingService>();
            s.AddTransient<IThermocyclerServicingService, ThermocyclerServicingService>();
            s.AddTransient<IErrorClearingService, ErrorClearingService>();
            s.AddSingleton<IServiceOperator, ServiceOperator>().AddSingleton<ServicingService>();
            s.AddTransient<IImagerCalibrationService, ImagerCalibrationService>();
            s.AddSingleton(Recorder<IHandToModuleCalibrationService>.Create().Service).AddSingleton(Recorder<IServiceOperatorHelper>.Create().Service);
        });
        Get<IMicroplateReferenceRepositoryUpdater>().UpdateFromFiles();
        Modules.BarcodeScanner.Initialize();
    }

    public ServiceProvider Provider { get; }

    public IInstrumentModules Modules => Get<IInstrumentModules>();

    public T Get<T>() => Provider.GetRequiredService<T>();

    /// <summary>A plate in the drawer's slot, its barcode scanned there.</summary>
    public void PlaceInDrawer(int slot, string barcode = Barcode)
    {
        var drawer = Modules.Drawers[0];
        ((SensorSimulator<bool>)drawer.Slots[slot].PlateSensor.BaseSensor).SetValue(true);
        drawer.Slots[slot].IsPlatePresentInSlot = true;
        ReadSlotBase(slot);
        Get<IBarcodesTracker>().SetPlateBarcodeAt(drawer.ID, slot, barcode);
    }

    /// <summary>
    /// The slot's distance reading taken anew as the base the hand's next pick or place compares with (the
    /// drawer takes it only at eject: a plate picked from a slot cannot be placed back without it).
    /// </summary>
    public void ReadSlotBase(int slot)
    {
        Modules.Drawers[0].Slots[slot].ClearToFSensorValue();
        Modules.Drawers[0].Slots[slot].ReadCurrentToFSensorValue();
    }

    /// <summary>The backend's services this instrument's controllers use, for a test host.</summary>
    public void Share(IServiceCollection services) => services
        .AddSingleton(Get<IServiceOperator>()).AddSingleton(Get<IPrimerRollerServicingService>())
        .AddSingleton(Get<ServicingService>()).AddSingleton(Get<IHardwareInfo>()).AddSingleton(Get<IImagerCalibrationService>());

    public void Dispose()
    {
        Get<IInstrumentFunctionLifecycleService>().Shutdown();
        Provider.Dispose();
    }
}
