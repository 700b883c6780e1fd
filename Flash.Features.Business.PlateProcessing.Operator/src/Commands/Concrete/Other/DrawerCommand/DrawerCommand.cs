/*
 * Runs one drawer task: RunAsync ejects or retracts the drawer, and RunHomeAsync homes it, each on
 * a pool thread. Both reserve the drawer synchronously before starting the work and release it in
 * a finally block, so the reservation is lifted whether the move succeeds or throws. RunAsync
 * reports start and end through the notifier, while RunHomeAsync instead publishes home-started
 * and home-completed events on the shared bus.
 */
using Flash.DataModel.Modules;
using Flash.DataModel.Tasks;
using Flash.Features.Business.PlateProcessing.Operator.Commands.Notifiers;
using Flash.Infrastructure.Messaging.Abstractions.Deprecated;
using Flash.Module.Drawer;
using Talbetra.Flash.Common.Logger;
using Redbus.Events;

namespace Flash.Features.Business.PlateProcessing.Operator.Commands.Concrete.Other.DrawerCommand
{
    public class DrawerCommand : CommandBase<DrawerTask, ICommandNotifier>, ICommand
    {
        private readonly IDrawerModule _drawerModule;

        public DrawerCommand(DrawerTask task, IDrawerModule drawerModule, ICommandNotifier taskStateChangeInvoke, ICSWLogger logger) :
            base(task, taskStateChangeInvoke, logger)
        {
            _drawerModule = drawerModule;
            CommandTask = task;
        }

        public DrawerTask CurrentTask => CommandTask;

        /// <summary>
        /// Log prefix of drawer name and task type; for example, a drawer named D1 with an Eject
        /// task gives "D1, Eject".
        /// </summary>
        private string DrawerSection
            => $"{_drawerModule.Name}, {CommandTask.Type}";
        
        public Task RunAsync()
        {
            _drawerModule.BookedBy = this;
            
            _logger.LogInfo($"{DrawerSection}, Start.");
            
            NotifyTaskStart();

            return Task.Run(
                () =>
                {
                    try
                    {
                        // Any task type other than Eject retracts the drawer.
                        if (CommandTask.Type == DrawerTaskType.Eject)
                        {
                            _drawerModule.Eject();
                        }
                        else
                        {
                            _drawerModule.Retract();
                        }

                        // Skipped when the move throws; the exception then goes to HandleError.
                        CommandTask.State = TaskState.Completed;
                    }
                    catch (Exception err)
                    {
                        HandleError(err);
                    }
                    finally
                    {
                        // The drawer is unbooked before NotifyTaskEnd, so listeners see it free.
                        _drawerModule.BookedBy = null;
                        _logger.LogInfo($"{DrawerSection}, End ({CommandTask.State})");
                        NotifyTaskEnd();
                    }
                });
        }

        public Task RunHomeAsync()
        {
            _drawerModule.BookedBy = this;
            
            // Published before homing starts and not awaited.
            var homeStartedPayload = new HomeStartedResponse(_drawerModule.Name, default);
            RedbusMessageBus.Instance.EventBus.PublishAsync(new PayloadEvent<HomeStartedResponse>(homeStartedPayload));
            
            return Task.Run(
                () =>
                {
                    try
                    {
                        _drawerModule.Home();
                        CommandTask.State = TaskState.Completed;
                    }
                    catch (Exception err)
                    {
                        HandleError(err);
                    }
                    finally
                    {
                        _drawerModule.BookedBy = null;
                        var homeCompletedPayload = new HomeCompletedResponse(_drawerModule.Name, default);
                        // The completed event is published even when homing throws; this path
                        // calls neither NotifyTaskStart nor NotifyTaskEnd.
                        RedbusMessageBus.Instance.EventBus.PublishAsync(new PayloadEvent<HomeCompletedResponse>(homeCompletedPayload));
                    }
                });
        }
    }
}
