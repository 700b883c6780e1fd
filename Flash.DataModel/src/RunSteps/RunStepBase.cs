using System;
using Flash.Common.ServiceResponse;
using Flash.DataModel.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Flash.DataModel.RunSteps;

public abstract class RunStepBase
{
    [JsonProperty("index")]
    public int Index { get; set; }

    /// <summary>
    ///     Estimated remain step duration in milliseconds
    /// </summary>
    [JsonProperty("estimatedStepDuration")]
    public int EstimatedStepDuration => _taskProgressInfo.RemainStepTime;

    /// <summary>
    ///     Estimated total step duration in milliseconds
    /// </summary>
    [JsonProperty("totalTimeMillis")]
    public int TotalTimeMillis => _taskProgressInfo.EstimatedTotalStepTime;

    [JsonProperty("isCompleted")]
    public bool IsCompleted => Status == TaskState.Completed;

    [JsonProperty("errorStatus")]
    public ServiceResponseCode ErrorStatus
    {
        get => _taskProgressInfo.ErrorStatus;
        set => _taskProgressInfo.ErrorStatus = value;
    }

    [JsonProperty("status")]
    [JsonConverter(typeof(StringEnumConverter))]
    public TaskState Status
    {
        get => _taskProgressInfo.State;
        set => _taskProgressInfo.State = value;
    }

    public abstract string TaskName { get; }

    public virtual TaskProfileTypeEnum GetTaskProfileType()
    {
        throw new NotImplementedException(GetType().ToString());
    }

    /// <summary>
    ///     By calling this method, task progress info is accessible. Each run step contains TaskProgressInfo.
    ///     State and progress are updated by the running step. This helps to monitor the task progress.
    /// </summary>
    public TaskProgressInfo GetTaskProgressInfoInstance()
    {
        return _taskProgressInfo;
    }

    public void ResetTaskProgress()
    {
        _taskProgressInfo.ElapsedStepTime = 0;
    }

    private readonly TaskProgressInfo _taskProgressInfo = new();
}
