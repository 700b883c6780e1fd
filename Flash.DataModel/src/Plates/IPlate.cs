using System.Collections.Generic;
using Flash.Common.ServiceResponse;
using Flash.DataModel.Microplate;
using Flash.DataModel.RunSteps;

namespace Flash.DataModel.Plates;

/// <summary>
/// A plate loaded in the instrument, with its run steps and execution state.
/// </summary>
public interface IPlate
{
    IPlateInfo PlateInfo { get; }
    PlatePositionAtDrawer InitialPosition { get; }
    MicroplateMetadata Metadata { get; }
    IList<RunStepBase> RunSteps { get; }
    PlateState ExecutionState { get; }
    ServiceResponseCode ErrorStatus { get; set; }
    int PlateRemainTime { get; }
    string RunBy { get; }
    void ModifyPriority(int priority);
}
