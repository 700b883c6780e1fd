/*
 * Holds a run step's timing, state and error status. RemainStepTime is derived: an estimate of 600
 * with 150 elapsed gives 450, and the result goes negative if elapsed exceeds the estimate.
 */
using Flash.Common.ServiceResponse;

namespace Flash.DataModel.Tasks
{
    public sealed class TaskProgressInfo
    {
        public int ElapsedStepTime { get; set; }
        public int EstimatedTotalStepTime { get; set; }
        public int RemainStepTime => EstimatedTotalStepTime - ElapsedStepTime;
       
        public ServiceResponseCode ErrorStatus { get; set; }

        public TaskState State { get; set; }
    }
}
