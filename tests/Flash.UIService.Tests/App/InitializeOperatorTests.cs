using Flash.Common.ServiceResponse;
using Flash.Common.Services.HardwareInfo.Abstractions;
using Flash.Driver;
using Flash.Features.LowLevel.ApplicationLifecycle.Core;
using Flash.Features.LowLevel.ApplicationLifecycle.Core.Interfaces;
using Flash.Module.Drawer;
using Flash.Module.Hand;
using Flash.Module.Imager;
using Flash.Module.PrimerRoller;
using Flash.Module.Thermocycler;
using log4net;
using Talbetra.Flash.Common.Logger;
using Xunit;

namespace Flash.UIService.Tests.App;

/// <summary>
/// Start-up rules of the initialize operator: module order, latched initialization errors, no start without the bus.
/// </summary>
public class InitializeOperatorTests
{
    private readonly List<string> _log = new();

    private sealed class Step(string name, List<string> log, ServiceResponseCode failure = ServiceResponseCode.None)
        : IBarcodeScannerInitializer, IPrimerRollerInitializer, IImagerInitializer, IHandInitializer,
          IDrawerInitializer, IThermoCyclerInitializer, IPlateReturn, IInstrumentFunctionLifecycleService, IFirmwareCompatibilityChecker
    {
        IPrimerRollerModule IPrimerRollerInitializer.Module => null;
        IImagerModule IImagerInitializer.Module => null;
        IHandModule IHandInitializer.Module => null;
        IDrawerModule[] IDrawerInitializer.Modules => Array.Empty<IDrawerModule>();
        ITCModule[] IThermoCyclerInitializer.Modules => Array.Empty<ITCModule>();

        public void PerformInitialization()
        {
            log.Add(name);
            if (failure != ServiceResponseCode.None)
                throw new ServiceResponseException(name + " failed", failure);
        }

        public void PerformInitialization(IDrawerModule drawer) { }
        public void PerformInitialization(ITCModule thermoCycler) { }
        public void SetInitializationError() => log.Add(name + " error");
        public void UpdateDrawerLight() => log.Add("lights");
        public ServiceResponseCode ReturnAbandonedPlatesToStorage() { log.Add("return plates"); return ServiceResponseCode.Success; }
        public ServiceResponseCode ReturnPlatesToStorage() => ServiceResponseCode.Success;
        public bool Initialize() => failure == ServiceResponseCode.None;
        public void Shutdown() { }
        public bool IsCompatible(string path, out FirmwareCompatibilityCheckFailureCode code) { code = default; return true; }
    }

    private InitializeOperator Operator(Step bus, Step imager) => new(
        new CSWLogger(LogManager.GetLogger(typeof(InitializeOperatorTests))), bus, bus,
        new Step("Drawers", _log), new Step("Scanner", _log), new Step("Cyclers", _log), new Step("PrimerRoller", _log),
        imager, new Step("Hand", _log), new Step("Plates", _log));

    [Fact]
    public async Task FailingModuleLatchesItsErrorAndTheOthersStillInitialize()
    {
        var result = await Operator(new Step("Bus", _log), new Step("Imager", _log, ServiceResponseCode.ImagerNotInitialized)).Initialize();

        Assert.Equal(ServiceResponseCode.ImagerNotInitialized, result.ServiceResponseCode);
        Assert.Equal(new[] { "Scanner", "PrimerRoller", "Imager", "Imager error", "Hand", "return plates", "lights" }, _log);
    }

    [Fact]
    public async Task WithoutTheBusEveryModuleGetsItsInitializationError()
    {
        var result = await Operator(new Step("Bus", _log, ServiceResponseCode.ModuleInitializationFailed), new Step("Imager", _log)).Initialize();

        Assert.Equal(ServiceResponseCode.ModuleInitializationFailed, result.ServiceResponseCode);
        Assert.Equal(new[] { "Drawers error", "Cyclers error", "PrimerRoller error", "Imager error", "Hand error" }, _log);
    }
}
