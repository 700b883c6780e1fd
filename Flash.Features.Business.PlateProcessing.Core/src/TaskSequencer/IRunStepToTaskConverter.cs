using Flash.DataModel.Plates;
using Flash.DataModel.RunSteps;
using Flash.DataModel.Tasks;

namespace Flash.Features.Business.PlateProcessing.Core.TaskSequencer;

public interface IRunStepToTaskConverter
{
    ProgressiveTaskBase Convert(RunStepBase runStep, IPlateInfo plateInfo);
}
