using System;
using Flash.Common.ServiceResponse;
using Flash.DataModel.Modules;
using Flash.DataModel.Plates;

namespace Flash.Features.Business.Maintenance.Common;

/// <summary>
/// Fluent checks run before a maintenance command starts; the first failing check gives the result code.
/// </summary>
public interface IMaintenanceCommandEvaluator
{
    IMaintenanceCommandEvaluator IsNoOtherCommandRun(string key, string commandName);

    IMaintenanceCommandEvaluator IsModuleReady(IModule module);

    IMaintenanceCommandEvaluator IsNoPlateInModule(IModuleWithPlate module);

    IMaintenanceCommandEvaluator IsAnyPlateInModule(IModuleWithPlate module);

    IMaintenanceCommandEvaluator IsHandReady();

    IMaintenanceCommandEvaluator IsDrawerWithPlateReady(string barcode);

    IMaintenanceCommandEvaluator IsDrawerReadyForHostingPlate(PlatePositionAtDrawer position);

    /// <summary>
    /// Runs <paramref name="proceed"/> when every check passed; otherwise returns default.
    /// </summary>
    T CheckAndProceed<T>(Func<T> proceed, out ServiceResponseCode resultCode);
}
