using System;
using Flash.Common.ServiceResponse;
using Flash.DataModel.Modules;
using Flash.DataModel.Plates;

namespace Flash.Features.Business.Maintenance.Common;

/// <summary>
/// Checks, in the order they are chained, that a maintenance command may start; <see cref="CheckAndProceed{T}"/>
/// runs the checks and, when all pass, the given start. Each check that fails gives its refusal code and the
/// checks after it are not run.
/// </summary>
public interface IMaintenanceCommandEvaluator
{
    /// <summary>No command of that name is held for the module.</summary>
    IMaintenanceCommandEvaluator IsNoOtherCommandRun(string moduleName, string commandName);

    /// <summary>The module is not faulted, not booked and, if it clamps, ready to unclamp.</summary>
    IMaintenanceCommandEvaluator IsModuleReady(IModule module);

    IMaintenanceCommandEvaluator IsNoPlateInModule(IModuleWithPlate module);

    IMaintenanceCommandEvaluator IsAnyPlateInModule(IModuleWithPlate module);

    /// <summary>The hand is not faulted, idle, unbooked and holds no plate.</summary>
    IMaintenanceCommandEvaluator IsHandReady();

    /// <summary>The plate is known in a drawer slot without error, and that drawer is retracted and free.</summary>
    IMaintenanceCommandEvaluator IsDrawerWithPlateReady(string barcode);

    IMaintenanceCommandEvaluator IsMicroplateDefinitionKnown(string barcode);

    /// <summary>The command is there; <paramref name="codeIfNot"/> otherwise.</summary>
    IMaintenanceCommandEvaluator IsCommandCurrentlyProcessed(object command, ServiceResponseCode codeIfNot);

    /// <summary>The drawer slot is known and empty, and its drawer retracted and free.</summary>
    IMaintenanceCommandEvaluator IsDrawerReadyForHostingPlate(PlatePositionAtDrawer position);

    /// <summary>
    /// Runs the chained checks, then <paramref name="proceed"/> if all pass; the checks are cleared for the next chain.
    /// </summary>
    /// <returns>What <paramref name="proceed"/> returned, or the default when a check failed.</returns>
    T CheckAndProceed<T>(Func<T> proceed, out ServiceResponseCode checkResultCode);
}
