using System.Collections.Generic;
using Flash.Common.ServiceResponse;
using Flash.Configuration.Sequence;
using Flash.Features.Business.Maintenance.Calibration.Abstractions.Models;
using Flash.Storages.Cache.Abstractions;

namespace Flash.Features.Business.Maintenance.Calibration.Abstractions;

/// <summary>
/// Teaches the hand the plate positions of a drawer slot, the primer roller or a thermocycler.
/// </summary>
public interface IHandToModuleCalibrationService
{
    ServiceResponseCode UnClampModule(string moduleName);

    ServiceResponseCode ClampModule(string moduleName);

    ServiceResponseCode Grip();

    ServiceResponseCode Ungrip();

    ServiceResponseCode CalibrateHandToDrawer(string moduleName, int slot);

    ServiceResponseCode CalibrateHandToPrimer();

    ServiceResponseCode CalibrateHandToCycler(string moduleName);

    void CancelHandToModuleCalibration();

    bool IsHandGripping();

    IDictionary<SequenceCacheKey, ModuleSequence>? GetHandToModuleCalibrationResult();

    IList<GripperCalibrationState> GetCurrentState();
}
