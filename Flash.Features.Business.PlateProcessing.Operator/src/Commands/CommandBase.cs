/*
 * Base class for commands that run one task: it holds the task and an optional notifier, moves the
 * task through its start states and reports each change, and turns exceptions into an error state,
 * message and response code that it logs. Subclasses call NotifyTaskStart, then
 * NotifyTransportStart, then NotifyTaskEnd, and call HandleError or HandleTransportError on
 * failure. Error handling sets the state but does not notify, so NotifyTaskEnd has to follow it
 * for the failure to be reported.
 */
using Flash.DataModel.Tasks;
using Flash.Features.Business.PlateProcessing.Operator.Commands.Notifiers;
using Flash.Common;
using Flash.Common.ServiceResponse;
using Talbetra.Flash.Common.Logger;

namespace Flash.Features.Business.PlateProcessing.Operator.Commands
{
    public abstract class CommandBase<TTask, TNotifier>
        where TTask : TaskBase
        where TNotifier : ICommandNotifier
    {
        protected readonly ICSWLogger _logger;
        /// <summary>
        /// May be null: every notify call uses ?. so a command built with a null notifier runs
        /// without reporting any state change.
        /// </summary>
        protected TNotifier Notifier;

        protected CommandBase(TTask task, TNotifier notifier, ICSWLogger logger)
        {
            CommandTask = task;
            Notifier = notifier;
            _logger = logger;
        }

        public TTask CommandTask { get; protected set; }

        protected void HandleError(Exception ex)
        {
            HandleError(ex, TaskState.NotOk);
        }

        protected void HandleTransportError(Exception ex)
        {
            HandleError(ex, TaskState.TransportError);
        }

        protected void NotifyTaskEnd()
        {
            // State is left untouched here, so whatever the command or HandleError last set is
            // what gets reported.
            Notifier?.NotifyTaskStateChange(CommandTask);
        }

        protected void NotifyTransportStart()
        {
            CommandTask.State = TaskState.InProgress;
            Notifier?.NotifyTaskStateChange(CommandTask);
        }

        protected void NotifyTaskStart()
        {
            CommandTask.State = TaskState.Started;
            Notifier?.NotifyTaskStateChange(CommandTask);
        }

        private void HandleError(Exception ex, TaskState state)
        {
            switch (ex)
            {
                case ServiceResponseException serviceResponseException:
                    HandleError(serviceResponseException, state, serviceResponseException.ResponseCode);

                    break;
                // A wrapper whose direct InnerException is a ServiceResponseException reports that
                // inner exception's message and code; deeper nesting falls through to General.
                case { InnerException: ServiceResponseException innerServiceResponseException }:
                    HandleError(innerServiceResponseException, state, innerServiceResponseException.ResponseCode);

                    break;

                default:
                    HandleError(ex, state, ServiceResponseCode.General);

                    break;
            }
        }

        private void HandleError(Exception ex, TaskState state, ServiceResponseCode responseCode)
        {
            CommandTask.State = state;
            CommandTask.ErrorMessage = ex.Message;
            CommandTask.ErrorCode = responseCode;

            // ToString() gives the type name unless a subclass overrides it, which tells apart
            // which command failed in the log.
            _logger.LogError(
                $" {ToString()} Error occurred while running command ({CommandTask.ErrorCode}).", ex);
        }
    }
}
