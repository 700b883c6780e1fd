/*
 * Grips or releases with the robot hand as a standalone command. RunAsync books the hand
 * synchronously, reports the task start, then runs the gripper action on a pool thread. Its
 * finally block reports the end and then unbooks the hand, whether or not the action throws.
 * GripperTask carries only the action type.
 */
using Flash.DataModel.Tasks;
using Flash.Features.Business.PlateProcessing.Operator.Commands.Notifiers;
using Flash.Module.Hand;
using Talbetra.Flash.Common.Logger;

namespace Flash.Features.Business.PlateProcessing.Operator.Commands.Concrete.Other.GripperCommand
{
    public class GripperCommand : CommandBase<GripperTask, ICommandNotifier>, Flash.DataModel.Modules.ICommand
    {
        private readonly IHandModule _handModule;

        public GripperCommand(IHandModule hand, GripperTask task, ICommandNotifier notifier, ICSWLogger logger) :
            base(task, notifier, logger)
        {
            _handModule = hand;
        }

        public Task RunAsync()
        {
            _handModule.BookedBy = this;
            NotifyTaskStart();

            return Task.Run(
                () =>
                {
                    try
                    {
                        // Any task type other than Grip releases the gripper.
                        if (CommandTask.TaskType == GripperTaskType.Grip)
                        {
                            _handModule.Grip();
                        }
                        else
                        {
                            _handModule.UnGrip();
                        }

                        // Skipped when Grip or UnGrip throws; the exception then goes to
                        // HandleError.
                        CommandTask.State = TaskState.Completed;
                    }
                    catch (Exception err)
                    {
                        HandleError(err);
                    }
                    finally
                    {
                        // Listeners are notified while the hand is still booked by this command.
                        NotifyTaskEnd();
                        _handModule.BookedBy = null;
                    }
                });
        }
    }

    public class GripperTask : TaskBase
    {
        public GripperTask(GripperTaskType type)
        {
            TaskType = type;
        }

        public GripperTaskType TaskType { get; }
    }
}
