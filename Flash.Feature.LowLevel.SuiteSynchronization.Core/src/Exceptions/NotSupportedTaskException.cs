using Flash.DataModel.Database.Enums;

namespace Flash.Feature.LowLevel.SuiteSynchronization.Core.Exceptions
{
    /// <summary>
    /// A queued synchronization task of an activity the synchronizer cannot send.
    /// </summary>
    public class NotSupportedTaskException : Exception
    {
        public NotSupportedTaskException(SynchronizationActivityEnum activity, int taskId)
            : base($"Synchronization task {taskId} of activity {activity} is not supported.")
        {
            Activity = activity;
            TaskId = taskId;
        }

        public SynchronizationActivityEnum Activity { get; }

        public int TaskId { get; }
    }
}
