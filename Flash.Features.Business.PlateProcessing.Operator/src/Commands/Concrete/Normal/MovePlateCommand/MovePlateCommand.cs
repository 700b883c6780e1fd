/*
 * Moves a plate between two positions with the robotic hand. RunAsync books the hand, the target
 * drawer and, when the plate is not already in the hand, the source module. It then logs, notifies
 * the start, and runs the transfer on a background task: retrieve from the source unless it is the
 * hand, store to the target, and home the hand after drawer pickups. The finally block always
 * releases the hand and drawer bookings and any origin still held, then sends the end
 * notification. Errors go to HandleTransportError.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Talbetra.Flash.Common.Logger;
using Flash.DataModel.Modules;
using Flash.DataModel.Plates;
using Flash.DataModel.Tasks;
using Flash.Features.Business.PlateProcessing.Operator.Commands.Notifiers;
using Flash.Infrastructure.Messaging.Abstractions;
using Flash.Module.BarcodeScanner.Abstractions;
using Flash.Module.Drawer;
using Flash.Module.Hand;
using Flash.Module.Thermocycler;
using Flash.Storages.PlateStore.Abstractions;

namespace Flash.Features.Business.PlateProcessing.Operator.Commands.Concrete.Normal.MovePlateCommand
{
    public class MovePlateCommand : CommandBaseWithHandMovement<MovePlateTask, ITriggerNotifier>, INormalProtocolCommand
    {
        private readonly IDrawerModule _targetDrawer;
        private readonly PlatePosition _from;
        private readonly PlatePosition _to;
        /// <summary>
        /// Null when the plate starts in the hand, and cleared once the plate has left the origin.
        /// </summary>
        private IModule _plateOrigin;

        public MovePlateCommand(IHandModule handModule,
            PlatePosition from,
            PlatePosition to,
            MovePlateTask task,
            IDrawerModule targetDrawer,
            ITriggerNotifier notifier,
            IEnumerable<ITCModule> thermoCyclerModules,
            IBarcodeScannerModule barcodeScannerModule,
            ICSWLogger logger,
            IMessageBus messageBus,
            IBarcodesTracker barcodesTracker) : base(handModule,
            task,
            notifier,
            from,
            thermoCyclerModules,
            barcodeScannerModule,
            logger,
            messageBus,
            barcodesTracker)
        {
            _from = from;
            // A plate already held by the hand has no origin module to book.
            if (from.Module.ModuleType != ModuleType.RoboticHand)
            {
                _plateOrigin = from.Module;
            }

            _to = to;
            _targetDrawer = targetDrawer;
        }

        public TaskWithPlateBase ProtocolTask => CommandTask;

        private string BarcodeSection => "[Barcode:" + CommandTask.PlateInfo.Barcode + "]";

        public Task RunAsync()
        {
            // Bookings are set synchronously, so they are already in place when RunAsync returns
            // its task.
            HandModule.BookedBy = this;
            _targetDrawer.BookedBy = this;
            if (_plateOrigin != null)
            {
                _plateOrigin.BookedBy = this;
            }

            _logger.LogInfoForLogAnalyzer(BarcodeSection + ", Start.");
            NotifyTaskStart();

            return Task.Run(() =>
            {
                try
                {
                    // When source and target share a module type, nothing moves, yet the task is
                    // still marked Ended.
                    if (_from.Module.ModuleType != _to.Module.ModuleType)
                    {
                        if (_from.Module.ModuleType != ModuleType.RoboticHand)
                        {
                            _logger.LogInfoForLogAnalyzer($"{BarcodeSection}, Retrieve plate from {_from}");
                            // For a Plateloc the flag passed is IsAutomaticSealerUsed; for any
                            // other module it is UseAlternativeUnclamp.
                            Retrieve(_from, _from.Module.ModuleType == ModuleType.Plateloc ? CommandTask.IsAutomaticSealerUsed : CommandTask.UseAlternativeUnclamp, false);
                            // Releases the source module as soon as the plate is out, before the
                            // store step.
                            UnbookPlateOrigin();
                        }

                        _logger.LogInfoForLogAnalyzer($"{BarcodeSection}, Store plate to {_to}");
                        Store(_to, _to.Module.ModuleType == ModuleType.Plateloc ? CommandTask.IsAutomaticSealerUsed : CommandTask.UseAlternativeUnclamp);
                        HomeHandIfNeeded();
                    }

                    // Reached only if no step threw.
                    CommandTask.State = TaskState.Ended;
                }
                catch (System.Exception e)
                {
                    HandleTransportError(e);
                }
                finally
                {
                    HandModule.BookedBy = null;
                    _targetDrawer.BookedBy = null;
                    // Also covers a Retrieve that threw before the early release; it does nothing
                    // if the origin was already cleared.
                    UnbookPlateOrigin();
                    _logger.LogInfoForLogAnalyzer($"{BarcodeSection}, End ({CommandTask.State})");

                    NotifyTaskEnd();
                }
            });
        }

        private void HomeHandIfNeeded()
        {
            // The cast throws if HandModule does not implement IModuleWithHome.
            if (_from.Module.ModuleType != ModuleType.Drawer) return;
            ((IModuleWithHome)HandModule).HomeIfNeeded();
        }

        private void UnbookPlateOrigin()
        {
            if (_plateOrigin != null)
            {
                _plateOrigin.BookedBy = null;
                _plateOrigin = null;
            }
        }
    }
}
