/*
 * Classifies task states. Transporting and Running tasks can be aborted, while IsCompleted counts
 * success, both kinds of cancellation, transport error and error as finished.
 */
namespace Flash.DataModel.Tasks
{
    public static class TaskStateExtensions
    {
        public static bool IsAbortable(this TaskState me)
        {
            return me == TaskState.Transporting || me == TaskState.Running;
        }

        public static bool IsCompleted(this TaskState me)
        {
            switch (me)
            {
                case TaskState.Completed:
                case TaskState.Cancelled:
                case TaskState.CancelledDuringTransport:
                case TaskState.TransportError:
                case TaskState.Error:
                    return true;
                // Any other state, Queued included, counts as not finished.
                default:
                    return false;
            }
        }
    }
}
