using Flash.Common.ServiceResponse;
using Flash.DataModel.EventArguments;
using Flash.DataModel.Plates;
using Flash.DataModel.RunSteps;
using Flash.Features.Business.PlateProcessing.Abstractions.TaskSequencer.PlatePriority;

namespace Flash.Features.Business.PlateProcessing.Abstractions.TaskSequencer;

/// <summary>
/// The plates in the drawers, their run steps and which of their tasks go to the operator next.
/// </summary>
public interface ITaskSequencer
{
    event EventHandler<IPlate> CalibrationPlateAdded;
    event EventHandler<IPlate> PlateAdded;
    event EventHandler<PlateRemovedEventArgs> PlateRemoved;
    event EventHandler<IPlate> ReloadPlateInfo;
    event EventHandler<IPlate> RunningPlateRemovedFromDrawer;
    event EventHandler<PlateStateChangedEventArgs> PlateStateChanged;
    event EventHandler<PlatePriorityChangedEventArgs> PlatePriorityChanged;

    ServiceResponseCode SetRunStepsAndUuid(string plateBarcode, string newUuid, IReadOnlyList<RunStepBase> runSteps);

    void AbortAllRunningPlates();

    void AbortRunningPlate(string barcode);

    void RunAllPlates();

    void RunPlate(string barcode);

    IReadOnlyList<IPlate> GetAllPlates();

    IPlate GetPlate(string barcode);

    bool IsAnyRunningPlates();

    void ResetPlateErrorStatus(string plateBarcode);

    void ResetPlateState(string plateBarcode);
}
