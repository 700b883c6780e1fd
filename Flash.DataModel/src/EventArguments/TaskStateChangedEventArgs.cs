/*
 * Event data holding a task, set once at construction and read through Task.
 */
using Flash.DataModel.Tasks;
using System;

namespace Flash.DataModel.EventArguments
{
    public class TaskStateChangedEventArgs : EventArgs
    {
        public TaskStateChangedEventArgs(TaskBase t)
        {
            Task = t;
        }

        #region Properties

        public TaskBase Task { get; }

        #endregion Properties
    }
}
