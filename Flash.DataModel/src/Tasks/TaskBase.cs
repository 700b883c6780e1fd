/*
 * Root of all tasks. Every task starts Queued with a UTC creation time, and State and ErrorCode
 * are virtual so subclasses can redirect them.
 */
using System;
using Flash.Common.ServiceResponse;

namespace Flash.DataModel.Tasks
{
    public abstract class TaskBase
    {
        protected TaskBase()
        {
            State = TaskState.Queued;
            Created = DateTime.UtcNow;
        }

        public string ErrorMessage { get; set; }
        public DateTime Created { get; set; }
        
        public virtual TaskState State { get; set; }
        public virtual ServiceResponseCode ErrorCode { get; set; }
    }
}
