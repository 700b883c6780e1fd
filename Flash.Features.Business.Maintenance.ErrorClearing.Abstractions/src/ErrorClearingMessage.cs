using System.Collections.Generic;
using System.Linq;
using Flash.Common.Services.HardwareInfo.Abstractions;
using Flash.DataModel.Modules;
using Flash.Features.Business.Maintenance.ErrorClearing.Abstractions.Dto.Enums;

namespace Flash.Features.Business.Maintenance.ErrorClearing.Abstractions.Dto;

/// <summary>
/// What the UI shows of one error-clearing run: the clearing state of each module being cleared (the faulted ones
/// when the run starts, and any other the run takes up), then of storing the plates and of scanning the barcodes
/// (null until that step starts).
/// </summary>
public class ErrorClearingMessage
{
    public ErrorClearingMessage(IHardwareInfo hardwareInfo)
    {
        Modules = hardwareInfo.AllModules.Where(m => m.IsFaulted)
            .Select(m => new ModuleErrorClearingState(m.Name, ErrorClearingState.IN_PROGRESS)).ToList();
    }

    public List<ModuleErrorClearingState> Modules { get; }

    public ErrorClearingState? StoringPlateStatus { get; private set; }

    public ErrorClearingState? BarcodeScanningStatus { get; private set; }

    public void UpdateModuleStatus(IModule module, ErrorClearingState newState)
    {
        ModuleErrorClearingState? moduleState = Modules.FirstOrDefault(m => m.ModuleName == module.Name);
        if (moduleState == null)
        {
            Modules.Add(new ModuleErrorClearingState(module.Name, newState));
        }
        else
        {
            moduleState.ClearingState = newState;
        }
    }

    public void UpdateStoringPlateStatus(ErrorClearingState newState) => StoringPlateStatus = newState;

    public void UpdateBarcodeScanningStatus(ErrorClearingState newState) => BarcodeScanningStatus = newState;
}
