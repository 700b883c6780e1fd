using System;
using System.Linq;
using Flash.Common.ServiceResponse;
using Flash.DataModel.Plates;
using Flash.DataModel.Tasks;
using Flash.Features.Business.Maintenance.Common;
using Flash.Features.Business.Maintenance.Servicing.Abstractions;
using Flash.Features.Business.PlateProcessing.Operator.Commands.Concrete.Normal.MovePlateCommand;
using Flash.Features.LowLevel.InstrumentBuilder.Abstractions;
using Flash.Infrastructure.Messaging.Abstractions;
using Flash.Storages.MicroplateStore.Abstractions;
using Flash.Storages.PlateStore.Abstractions;
using Talbetra.Flash.Common.Logger;

namespace Flash.Features.Business.Maintenance.Servicing.Core.PrimerRoller;

/// <summary>
/// Servicing of the primer roller: the plate is moved from its drawer slot into the primer roller, primed,
/// filled and rolled there with one of its plate's velocity profiles, and moved back to its slot. The command
/// that stored the plate is held under the primer roller's name until the plate is returned.
/// </summary>
public class PrimerRollerServicingService : IPrimerRollerServicingService
{
    private readonly IMicroplateReferenceRepository _microplateRepository;
    private readonly IMaintenanceCommandEvaluator _commandEvaluator;
    private readonly IMaintenanceCommandContainer _commandContainer;
    private readonly IBarcodesTracker _barcodesTracker;
    private readonly IInstrumentModules _modules;
    private readonly IMessageBus _messageBus;
    private readonly ICSWLogger _logger;

    public PrimerRollerServicingService(
        ICSWLogger logger,
        IMessageBus messageBus,
        IInstrumentModules modules,
        IBarcodesTracker barcodesTracker,
        IMaintenanceCommandEvaluator commandEvaluator,
        IMaintenanceCommandContainer commandContainer,
        IMicroplateReferenceRepository microplateRepository)
    {
        _logger = logger;
        _modules = modules;
        _messageBus = messageBus;
        _barcodesTracker = barcodesTracker;
        _commandEvaluator = commandEvaluator;
        _commandContainer = commandContainer;
        _microplateRepository = microplateRepository;
    }

    private string PrimerName => _modules.PrimerRoller.Name;

    public ServiceResponseCode MovePlateToPrimer(string barcode)
    {
        var primer = _modules.PrimerRoller;
        var command = _commandEvaluator
            .IsNoOtherCommandRun(PrimerName, nameof(MovePlateCommand))
            .IsModuleReady(primer)
            .IsNoPlateInModule(primer)
            .IsHandReady()
            .IsDrawerWithPlateReady(barcode)
            .IsMicroplateDefinitionKnown(barcode)
            .CheckAndProceed(() =>
            {
                var source = _barcodesTracker.SearchBarcodeInDrawer(barcode);
                var plateInfo = new PlateInfo(barcode, _microplateRepository.GetFirstOrNull(barcode), null, source);
                return CreateMoveCommand(source, new PlatePosition(primer), source, plateInfo);
            }, out var checkResultCode);
        if (checkResultCode != ServiceResponseCode.Success)
        {
            _logger.LogWarn($"Plate {barcode} not moved to {PrimerName}, check result code {checkResultCode}");
            return checkResultCode;
        }

        _commandContainer.SetCommand(command, PrimerName);
        command.RunAsync().Wait();
        var response = command.ProtocolTask.ErrorCode;
        if (response != ServiceResponseCode.Success)
        {
            _logger.LogError($"Plate {barcode} not moved to {PrimerName}: {response}");
            _commandContainer.AbandonCommand<MovePlateCommand>(PrimerName);
        }

        return response;
    }

    public ServiceResponseCode PrimeFilling(string uuid)
    {
        var plateInfo = _commandContainer.GetCommand<MovePlateCommand>(PrimerName)?.ProtocolTask.PlateInfo;
        if (plateInfo == null)
        {
            return ServiceResponseCode.SelectNoPlateSelected;
        }

        var microplate = plateInfo.MicroplateReference;
        var profile = microplate.VelocityProfiles?.Find(p => string.Equals(p.Uuid, uuid, StringComparison.OrdinalIgnoreCase));
        if (profile == null)
        {
            return ServiceResponseCode.PrimingRollingFailedVelocityProfileIsNotFound;
        }

        var primer = _modules.PrimerRoller;
        try
        {
            _logger.LogInfo($"Priming and rolling plate {plateInfo.Barcode} with velocity profile {profile.Name} ({uuid})");
            primer.Clamp();
            primer.PrepareToRoll();
            primer.Fill(profile.Waypoints.ToArray());
            primer.Roll(microplate.Roller);
            primer.Home();
            return ServiceResponseCode.Success;
        }
        catch (ServiceResponseException e)
        {
            _logger.LogException($"Priming and rolling of plate {plateInfo.Barcode} failed", e);
            return e.ResponseCode;
        }
        catch (Exception e)
        {
            _logger.LogException($"Priming and rolling of plate {plateInfo.Barcode} failed", e);
            return ServiceResponseCode.PrimingRollingFailed;
        }
    }

    public ServiceResponseCode ReturnPlateFromPrimer(string barcode)
    {
        var storeCommand = _commandContainer.GetCommand<MovePlateCommand>(PrimerName);
        var plateInfo = storeCommand?.ProtocolTask.PlateInfo;
        var slot = plateInfo?.InitialPositionAtDrawer;
        var command = _commandEvaluator
            .IsCommandCurrentlyProcessed(plateInfo?.Barcode == barcode ? storeCommand : null, ServiceResponseCode.SelectNoPlateSelected)
            .IsHandReady()
            .IsDrawerReadyForHostingPlate(slot)
            .CheckAndProceed(() => CreateMoveCommand(new PlatePosition(_modules.PrimerRoller), slot, slot, plateInfo),
                out var checkResultCode);
        if (checkResultCode != ServiceResponseCode.Success)
        {
            _logger.LogWarn($"Plate {barcode} not returned from {PrimerName}, check result code {checkResultCode}");
            return checkResultCode;
        }

        command.RunAsync().Wait();
        var response = command.ProtocolTask.ErrorCode;
        if (response == ServiceResponseCode.Success)
        {
            _commandContainer.AbandonCommand<MovePlateCommand>(PrimerName);
        }
        else
        {
            _logger.LogError($"Plate {barcode} not returned from {PrimerName}: {response}");
        }

        return response;
    }

    private MovePlateCommand CreateMoveCommand(PlatePosition from, PlatePosition to, PlatePositionAtDrawer drawerSlot, IPlateInfo plateInfo) =>
        new(_modules.Hand, from, to, new MovePlateTask(plateInfo), _modules.Drawers[drawerSlot.Module.ID], null, _modules.TCModules,
            _modules.BarcodeScanner, _logger, _messageBus, _barcodesTracker);
}
