using System;
using System.Collections.Generic;
using Flash.Common.ServiceResponse;
using Flash.DataModel.Modules;
using Flash.DataModel.Plates;
using Flash.Features.Business.Maintenance.ExchangeRoller.Abstractions;
using Flash.Features.LowLevel.InstrumentBuilder.Abstractions;
using Flash.Module.Common.States;
using Flash.Module.Drawer;
using Flash.Storages.MicroplateStore.Abstractions;
using Flash.Storages.PlateStore.Abstractions;
using Talbetra.Flash.Common.Logger;

namespace Flash.Features.Business.Maintenance.Common.Maintenance.Operator;

/// <summary>
/// The checks a maintenance command must pass before it starts, as the plate operator's command evaluator makes
/// them: faulted modules give their fault, busy ones <see cref="ServiceResponseCode.RejectedRequestRequiredModuleBusy"/>,
/// ones in the wrong state <see cref="ServiceResponseCode.RejectedServicingRequestWrongState"/>. A plate sensor that
/// could not be read gives the module's read error.
/// </summary>
public class MaintenanceCommandEvaluator : IMaintenanceCommandEvaluator
{
    private readonly List<Func<ServiceResponseCode>> _checks = new();
    private readonly IMaintenanceCommandContainer _commandContainer;
    private readonly IMicroplateReferenceRepository _microplateRepository;
    private readonly IBarcodesTracker _barcodesTracker;
    private readonly IInstrumentModules _modules;
    private readonly ICSWLogger _logger;

    public MaintenanceCommandEvaluator(
        IMaintenanceCommandContainer commandContainer,
        IMicroplateReferenceRepository microplateRepository,
        IBarcodesTracker barcodesTracker,
        IInstrumentModules modules,
        ICSWLogger logger)
    {
        _commandContainer = commandContainer;
        _microplateRepository = microplateRepository;
        _barcodesTracker = barcodesTracker;
        _modules = modules;
        _logger = logger;
    }

    public IMaintenanceCommandEvaluator IsNoOtherCommandRun(string moduleName, string commandName) =>
        Add(() => _commandContainer.HasCommand(commandName, moduleName)
            ? ServiceResponseCode.RejectedRequestRequiredModuleBusy
            : ServiceResponseCode.Ok);

    public IMaintenanceCommandEvaluator IsModuleReady(IModule module) =>
        Add(() => module switch
        {
            { IsFaulted: true } => FaultOf(module),
            { Booked: true } => ServiceResponseCode.RejectedRequestRequiredModuleBusy,
            IModuleWithClamper clamper when !clamper.IsReadyToUnclamp() => ServiceResponseCode.RejectedServicingRequestWrongState,
            _ => ServiceResponseCode.Ok
        });

    public IMaintenanceCommandEvaluator IsNoPlateInModule(IModuleWithPlate module) =>
        Add(() => module.HasPlate(out var code) switch
        {
            null => code,
            false => ServiceResponseCode.Ok,
            true => module.ModuleType switch
            {
                ModuleType.Cycler => ServiceResponseCode.CyclerPlateStillDetected,
                ModuleType.PrimerRoller => ServiceResponseCode.PrimerRollerPlateStillDetected,
                _ => ServiceResponseCode.PlateStillDetected
            }
        });

    public IMaintenanceCommandEvaluator IsAnyPlateInModule(IModuleWithPlate module) =>
        Add(() => module.HasPlate(out var code) switch
        {
            null => code,
            false => ServiceResponseCode.PlateNotFoundInModule,
            true => ServiceResponseCode.Ok
        });

    public IMaintenanceCommandEvaluator IsHandReady() =>
        Add(() =>
        {
            var hand = _modules.Hand;
            if (hand.IsFaulted) return FaultOf(hand);
            if (hand.Booked) return ServiceResponseCode.RejectedRequestRequiredModuleBusy;
            if (hand.CurrentState != ModuleState.Idle) return ServiceResponseCode.SvcHandNotReady;
            return hand.HasPlate(out var code) switch
            {
                null => code,
                false => ServiceResponseCode.Ok,
                true => ServiceResponseCode.HandUnexpectedPlateDetected
            };
        });

    public IMaintenanceCommandEvaluator IsDrawerWithPlateReady(string barcode) =>
        Add(() =>
        {
            var position = _barcodesTracker.SearchBarcodeInDrawer(barcode);
            if (position == null) return ServiceResponseCode.PlateNotFoundInDrawer;
            var drawer = _modules.Drawers[position.Module.ID];
            var slotStatus = drawer.Slots[position.DrawerSlot].Status;
            return slotStatus != ServiceResponseCode.Ok ? slotStatus : DrawerReadiness(drawer);
        });

    public IMaintenanceCommandEvaluator IsMicroplateDefinitionKnown(string barcode) =>
        Add(() => _microplateRepository.GetFirstOrNull(barcode) == null
            ? ServiceResponseCode.MicroplateReferenceNotFound
            : ServiceResponseCode.Ok);

    public IMaintenanceCommandEvaluator IsCommandCurrentlyProcessed(object command, ServiceResponseCode codeIfNot) =>
        Add(() => command == null ? codeIfNot : ServiceResponseCode.Ok);

    public IMaintenanceCommandEvaluator IsDrawerReadyForHostingPlate(PlatePositionAtDrawer position) =>
        Add(() =>
        {
            if (position == null) return ServiceResponseCode.NotSourceDrawerFoundPlateNotStored;
            var drawer = _modules.Drawers[position.Module.ID];
            var readiness = DrawerReadiness(drawer);
            if (readiness != ServiceResponseCode.Ok) return readiness;
            return drawer.IsPlateExist(position.DrawerSlot, out var code) && code == ServiceResponseCode.Ok
                ? ServiceResponseCode.MovePlateDestinationNotAvailable
                : code;
        });

    public T CheckAndProceed<T>(Func<T> proceed, out ServiceResponseCode checkResultCode)
    {
        var checks = _checks.ToArray();
        _checks.Clear();
        foreach (var check in checks)
        {
            checkResultCode = check();
            if (checkResultCode != ServiceResponseCode.Ok)
            {
                _logger.LogInfo($"Maintenance command refused: {checkResultCode}.");
                return default;
            }
        }

        checkResultCode = ServiceResponseCode.Ok;
        return proceed();
    }

    private static ServiceResponseCode DrawerReadiness(IDrawerModule drawer)
    {
        if (drawer.IsFaulted) return FaultOf(drawer);
        if (drawer.Booked) return ServiceResponseCode.RejectedRequestRequiredModuleBusy;
        return drawer.CurrentState == DrawerModuleState.Homed
            ? ServiceResponseCode.Ok
            : ServiceResponseCode.RejectedServicingRequestWrongState;
    }

    private static ServiceResponseCode FaultOf(IModule module) =>
        module.ErrorCode == ServiceResponseCode.Ok ? ServiceResponseCode.RequiredModuleFaulted : module.ErrorCode;

    private IMaintenanceCommandEvaluator Add(Func<ServiceResponseCode> check)
    {
        _checks.Add(check);
        return this;
    }
}
