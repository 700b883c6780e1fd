/*
 * Base for tasks that follow one run step's progress through a TaskProgressInfo object; State and
 * ErrorCode read and write that object rather than fields on the task.
 */
using Flash.Common.ServiceResponse;
using Flash.DataModel.Plates;

namespace Flash.DataModel.Tasks
{
    public abstract class ProgressiveTaskBase : TaskWithPlateBase
    {
        protected ProgressiveTaskBase(int runStepIndex, bool isCompleted, TaskProgressInfo taskProgressInfo, IPlateInfo plateInfo) : base(plateInfo)
        {
            RunStepIndex = runStepIndex;
            TaskProgressInfo = taskProgressInfo;
            // A completed step starts with elapsed time equal to the estimate, so RemainStepTime
            // reads 0; otherwise the step is Queued. Either way, the state already held by the
            // passed object is overwritten.
            if(isCompleted) 
            {
                 taskProgressInfo.State = TaskState.Completed;
                 taskProgressInfo.ElapsedStepTime = taskProgressInfo.EstimatedTotalStepTime; 
            }
            else
            {
                 taskProgressInfo.State = TaskState.Queued; 
            }
        }

        public int RunStepIndex { get; }

        public TaskProgressInfo TaskProgressInfo { get;  }

        public override ServiceResponseCode ErrorCode
        {
            get => TaskProgressInfo.ErrorStatus;
            set => TaskProgressInfo.ErrorStatus = value;
        }

        public override TaskState State
        {
            get => TaskProgressInfo.State;
            set
            {
                if (TaskProgressInfo != null)
                {
                    TaskProgressInfo.State = value;
                }
            }
        }

        public override string ToString()
        {
            // Appends the state and error code to the plate summary from TaskWithPlateBase.
            return $"{base.ToString()} state={State} errCode={ErrorCode}";
        }
    }
}
