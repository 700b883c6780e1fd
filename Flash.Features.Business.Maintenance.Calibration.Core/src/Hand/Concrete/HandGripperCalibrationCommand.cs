using System;
using System.Threading.Tasks;
using Flash.DataModel.Modules;
using Flash.DataModel.Tasks;
using Flash.Features.Business.PlateProcessing.Operator.Commands;
using Flash.Features.Business.PlateProcessing.Operator.Commands.Notifiers;
using Flash.Module.Hand;
using Talbetra.Flash.Common.Logger;

namespace Flash.Features.Business.Maintenance.Calibration.Core.Hand.Concrete;

/// <summary>
/// Grips with the hand's gripper at the task's activated position, the hand booked meanwhile; a failure is
/// recorded on the task and thrown on to the caller.
/// </summary>
public class HandGripperCalibrationCommand : CommandBase<HandGripperCalibrationTask, ICommandNotifier>, ICommand
{
    private readonly IHandModule _handModule;

    public HandGripperCalibrationCommand(IHandModule hand, HandGripperCalibrationTask task, ICommandNotifier notifier, ICSWLogger logger)
        : base(task, notifier, logger)
    {
        _handModule = hand;
    }

    public Task RunAsync()
    {
        _handModule.BookedBy = this;
        NotifyTaskStart();

        return Task.Run(() =>
        {
            try
            {
                _handModule.Grip(CommandTask.ActivatedPosition);
                CommandTask.State = TaskState.Completed;
            }
            catch (Exception err)
            {
                HandleError(err);
                throw;
            }
            finally
            {
                NotifyTaskEnd();
                _handModule.BookedBy = null;
            }
        });
    }
}
