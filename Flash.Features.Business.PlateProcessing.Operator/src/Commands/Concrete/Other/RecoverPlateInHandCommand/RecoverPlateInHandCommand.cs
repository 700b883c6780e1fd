/*
 * Puts a plate still held by the hand into a drawer, as a recovery step. The constructor rejects
 * any source position that is not on a hand module. RunAsync books the hand and the target drawer,
 * then on a pool thread stores the plate and releases both in a finally block. Transport failures
 * go to HandleTransportError. The end of the task is reported and logged with the plate barcode
 * whether the store succeeds or fails.
 */
using Flash.DataModel.Modules;
using Flash.DataModel.Plates;
using Flash.DataModel.Tasks;
using Flash.Features.Business.PlateProcessing.Operator.Commands.Notifiers;
using Flash.Module.BarcodeScanner.Abstractions;
using Flash.Module.Drawer;
using Flash.Module.Hand;
using Flash.Module.Thermocycler;
using Flash.Storages.PlateStore.Abstractions;
using Talbetra.Flash.Common.Logger;

namespace Flash.Features.Business.PlateProcessing.Operator.Commands.Concrete.Other.RecoverPlateInHandCommand
{
    public class RecoverPlateInHandCommand : CommandBaseWithHandMovement<MovePlateTask, ITriggerNotifier>, INormalProtocolCommand
    {
        private readonly IDrawerModule _targetDrawer;
        private readonly PlatePosition _from;
        private readonly PlatePositionAtDrawer _to;
        
        public RecoverPlateInHandCommand(
            IHandModule handModule, 
            PlatePosition from,
            PlatePositionAtDrawer to, 
            MovePlateTask task,
            IDrawerModule targetDrawer,
            ITriggerNotifier notifier,
            IEnumerable<ITCModule> thermoCyclerModules,
            IBarcodeScannerModule barcodeScannerModule,
            IBarcodesTracker barcodesTracker,
            ICSWLogger logger) : base(handModule, task, notifier, from, thermoCyclerModules, barcodeScannerModule, logger, null, barcodesTracker)
        {
            // Only hand positions are accepted; any other module type throws here, before anything
            // is booked.
            if (@from.Module.ModuleType != ModuleType.Hand)
            {
                throw new ArgumentException("PlatePosition from should be a hand module");
            }
            _from = from;
            _to = to;
            _targetDrawer = targetDrawer;
        }
        
        public TaskWithPlateBase ProtocolTask => CommandTask;

        /// <summary>
        /// Reads PlateInfo on every log call, so the task needs plate info before RunAsync runs.
        /// </summary>
        private string BarcodeSection
            => $"[Barcode:{CommandTask.PlateInfo.Barcode}]";
        
        public Task RunAsync()
        {
            HandModule.BookedBy = this;
            _targetDrawer.BookedBy = this;
            
            _logger.LogInfoForLogAnalyzer($"{BarcodeSection}, Start.");
            
            NotifyTaskStart();
                    
            return Task.Run(
                () =>
                {
                    try
                    {
                        // The hand condition is already ensured by the constructor; if the target
                        // is not a drawer, nothing moves and the task is still marked Completed.
                        if (_from.Module.ModuleType == ModuleType.Hand &&
                            _to.Module.ModuleType == ModuleType.Drawer)
                        {
                            _logger.LogInfoForLogAnalyzer($"{BarcodeSection}, Store plate to {_to}");
                            HandModule.Store(_to);
                        }

                        CommandTask.State = TaskState.Completed;
                    }
                    catch (Exception err)
                    {
                        // Transport errors take a different handler from the plain HandleError
                        // used by the drawer and gripper commands.
                        HandleTransportError(err);
                    }
                    finally
                    {
                        // Both bookings are released before NotifyTaskEnd, so listeners see the
                        // hand and drawer free.
                        HandModule.BookedBy = null;
                        _targetDrawer.BookedBy = null;
                        _logger.LogInfoForLogAnalyzer($"{BarcodeSection}, End ({CommandTask.State})");
                        NotifyTaskEnd();
                    }
                });      
        }
    }
}
