using Flash.DataModel.Plates;

namespace Flash.Features.Business.TaskRunTimeEstimators.Abstractions;

public interface IPlatesScheduleEstimatorService
{
    void BuildSchedule(IEnumerable<IPlate> runningPlateList, int retrieveInProgressRemainTime = 0);

    string CreateScheduleLog(string optionalMessage = "");
}
