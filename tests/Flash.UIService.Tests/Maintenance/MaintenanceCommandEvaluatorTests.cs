using Flash.Common.ServiceResponse;
using Flash.DataModel.Plates;
using Flash.Features.Business.Maintenance.Common;
using Xunit;

namespace Flash.UIService.Tests.Maintenance;

[Collection("Config")]
public class MaintenanceCommandEvaluatorTests
{
    [Fact]
    public void RefusesWithTheFirstFailingChecksCodeAndStartsNothing()
    {
        using var instrument = new ServicingInstrument();
        var evaluator = instrument.Get<IMaintenanceCommandEvaluator>();
        var modules = instrument.Modules;
        ServiceResponseCode Check(Func<IMaintenanceCommandEvaluator, IMaintenanceCommandEvaluator> checks)
        {
            var started = checks(evaluator).CheckAndProceed(() => true, out var code);
            Assert.Equal(code == ServiceResponseCode.Success, started);
            return code;
        }

        instrument.PlaceInDrawer(0);
        Assert.Equal(ServiceResponseCode.Success, Check(e => e.IsHandReady().IsDrawerWithPlateReady(ServicingInstrument.Barcode)
            .IsMicroplateDefinitionKnown(ServicingInstrument.Barcode).IsModuleReady(modules.TCModules[0]).IsNoPlateInModule(modules.PrimerRoller)));
        Assert.Equal(ServiceResponseCode.PlateNotFoundInDrawer, Check(e => e.IsDrawerWithPlateReady("Q24999999")));
        Assert.Equal(ServiceResponseCode.MicroplateReferenceNotFound, Check(e => e.IsMicroplateDefinitionKnown("X96000123")));
        Assert.Equal(ServiceResponseCode.MovePlateDestinationNotAvailable,
            Check(e => e.IsDrawerReadyForHostingPlate(new PlatePositionAtDrawer(modules.Drawers[0], 0))));
        Assert.Equal(ServiceResponseCode.PlateNotFoundInModule, Check(e => e.IsAnyPlateInModule(modules.PrimerRoller)));
        Assert.Equal(ServiceResponseCode.SelectNoPlateSelected, Check(e => e.IsCommandCurrentlyProcessed(null, ServiceResponseCode.SelectNoPlateSelected)));
        instrument.Get<IMaintenanceCommandContainer>().SetCommand(this, "Cycler");
        Assert.Equal(ServiceResponseCode.RejectedRequestRequiredModuleBusy, Check(e => e.IsNoOtherCommandRun("Cycler", GetType().Name)));

        modules.Hand.SetFault(ServiceResponseCode.HandMovingError);
        Assert.Equal(ServiceResponseCode.HandMovingError, Check(e => e.IsHandReady().IsDrawerReadyForHostingPlate(null)));
        Assert.Equal(ServiceResponseCode.Success, Check(e => e));
    }
}
