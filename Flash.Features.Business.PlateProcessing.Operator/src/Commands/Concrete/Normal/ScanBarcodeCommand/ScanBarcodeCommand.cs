/*
 * Scans the barcode of each occupied drawer slot and stores the per-slot results as the task
 * result. RunAsync books the hand, drawer and scanner and walks the slots in order on a background
 * task. For each occupied slot, GetBarcode checks slot status and top seal, then DoScan moves the
 * hand and reads the left or right scan region. Barcodes matching the cycler-cartridge pattern
 * from the cache get a numeric suffix from AdjustBarcodeOfTcCalibrationPlate, so two such plates
 * sharing one barcode can be told apart. Bookings are released and the end is notified whether the
 * loop completes or throws.
 */
using System.Text.RegularExpressions;
using Flash.DataModel.Modules;
using Flash.DataModel.Plates;
using Flash.DataModel.Tasks;
using Flash.Features.Business.PlateProcessing.Operator.Commands.Notifiers;
using Flash.Features.Debugging.ExecutionTimeCounters.Extensions;
using Flash.Module.Common;
using Flash.Module.Drawer;
using Flash.Storages.Cache.Abstractions.Extensions;
using Talbetra.Flash.Common.Logger;
using Flash.Module.BarcodeScanner.Abstractions;
using Flash.Common.ServiceResponse;
using Flash.Infrastructure.DeviceAdapters.BarcodeScannerAdapter.Abstractions;
using Flash.Module.Hand;
using Flash.Storages.PlateStore.Abstractions;
using Flash.Storages.Cache.Abstractions;

namespace Flash.Features.Business.PlateProcessing.Operator.Commands.Concrete.Normal.ScanBarcodeCommand
{
    public class ScanBarcodeCommand : CommandBase<ScanBarcodeTask, ICommandNotifier>, ICommand
    {
        private readonly IBarcodeScannerModule _barcodeScannerModule;
        private readonly IBarcodesTracker _barcodesTracker;
        private readonly IDrawerModule _drawerModule;
        private readonly IHandModule _handModule;
        /// <summary>
        /// Read once at construction from the cycler cartridge labware in the cache. Regex.Match
        /// succeeds on a match anywhere in the barcode unless the pattern itself is anchored.
        /// </summary>
        private readonly string _cyclerCartridgeRegex;

        // Use case:
        //   Three thermocycler calibration plates with the same barcode placed on the drawer.
        //   After scanning, system adds additional string to identify calibration plates.
        //   i.e.) Original barcode: 2344732349
        //         Scanned time 1st: 2344732349_1
        //         Scanned time 2nd: 2344732349_2
        //         Scanned time 3rd: NOT ALLOWED
        private readonly List<string> _currentDrawerCalibrationPlatesCounter = new();
        private string ModuleSection => _drawerModule.Name;

        public ScanBarcodeCommand(IHandModule handModule, IBarcodeScannerModule barcodeScannerModule, ScanBarcodeTask task,
            IDrawerModule drawerModule, ICommandNotifier taskStateChangeInvokee, IBarcodesTracker barcodesTracker,
            ICacheService cacheService, ICSWLogger logger) : base(task, taskStateChangeInvokee, logger)
        {
            _handModule = handModule;
            _drawerModule = drawerModule;
            _barcodesTracker = barcodesTracker;
            _barcodeScannerModule = barcodeScannerModule;

            _cyclerCartridgeRegex = cacheService.GetCyclerCartridgeLabware().BarcodePattern;
        }

        public Task RunAsync()
        {
            // All three modules stay booked by this command until the finally block releases them.
            _handModule.BookedBy = this;
            _drawerModule.BookedBy = this;
            _barcodeScannerModule.BookedBy = this;

            NotifyTaskStart();

            return Task.Run(() =>
            {
                var results = new List<ScanBarcodeResult>();
                var index = 0;

                try
                {
                    // Slots are visited in order, from 0 up to SlotCount - 1, and empty slots add
                    // no result.
                    while (index < _drawerModule.SlotCount)
                    {
                        var plateExist = CommandTask.PlatesPresence[index];
                        _logger.LogInfo(
                            $"{ModuleSection} Slot : {index}, plate presence : {plateExist}");
                        if (plateExist)
                        {
                            ServiceResponseCode returnCode;
                            string? barcode = null;
                            bool? topSeal = null;
                            // A faulted scanner is not used. The slot still gets a result with the
                            // scanner's error code and no barcode, unless drawer-state checking
                            // drops it below.
                            if (_barcodeScannerModule.IsFaulted)
                            {
                                _logger.LogWarn("Don't scan because scanner is faulted.");
                                returnCode = _barcodeScannerModule.ErrorCode;
                            }
                            else
                            {
                                barcode = GetBarcode(index, out returnCode, out topSeal);
                            }
                            // A null or blank read never matches, so only actual barcodes are
                            // adjusted. An adjustment that cannot assign a suffix throws and ends
                            // the loop.
                            if (IsTcCalibrationPlateBarcode(barcode))
                            {
                                barcode = AdjustBarcodeOfTcCalibrationPlate(barcode);
                            }

                            // immediately continue to next if the current scan is response code is not success and it's for drawer state.
                            if (CommandTask.IsCheckingDrawerState && returnCode != ServiceResponseCode.Success)
                            {
                                index += 1;
                                continue;
                            }

                            // should add scan results in a row, even though barcode and response code is in failure.
                            results.Add(new ScanBarcodeResult(returnCode, barcode, index) { TopSealExist = topSeal });
                        }
                        ++index;
                    }

                    // Reached only when the loop has handled every slot; an exception skips it and
                    // leaves the state to HandleError.
                    CommandTask.State = TaskState.Completed;
                }
                catch (Exception ex)
                {
                    HandleError(ex);
                }
                finally
                {
                    // Set in the finally block so that a failure partway through still publishes
                    // the results of the slots handled before it.
                    CommandTask.Result = results;
                    _handModule.BookedBy = null;
                    _drawerModule.BookedBy = null;
                    _barcodeScannerModule.BookedBy = null;
                    NotifyTaskEnd();
                }
            });
        }

        /// <summary>
        /// topSealExist is only logged here. The scanner's text is returned even when Scan reports
        /// failure, paired with BarcodeScanFailure.
        /// </summary>
        private string? DoScan(PlatePositionAtDrawer scanTarget, bool topSealExist, out ServiceResponseCode responseCode)
        {
            var drawerId = _drawerModule.ID;
            _logger.LogInfo($"{ModuleSection} Slot : {scanTarget.DrawerSlot}, top seal : {topSealExist}");
            _logger.LogInfo($"{ModuleSection} Move hand to scan, target={scanTarget}");
            _handModule.MoveToScan(scanTarget);

            _logger.LogInfo($"{ModuleSection} Scan, REQ target={scanTarget}");
            // With a simulator scanner, the simulated read is given the slot number and, as
            // whether a barcode should be found, the slot's current plate-sensor reading.
            if (_barcodeScannerModule.Scanner is ISimulatorBarcodeScanner scanner)
            {
                scanner.SetSlotToScan(scanTarget.DrawerSlot);
                scanner.SetShouldScanBarcode(_drawerModule.Slots[scanTarget.DrawerSlot].PlateSensor.BaseSensor.GetCurrentReading());
            }

            // The left drawer scans the left region, and every other drawer ID uses the right
            // region.
            bool successful = drawerId == (int)ModuleID.DrawerLeft ?

                            _barcodeScannerModule.Scan(_barcodesTracker, out string? scannedText, ScanRegion.Left) :
                            _barcodeScannerModule.Scan(_barcodesTracker, out scannedText, ScanRegion.Right);

            _logger.LogInfoForLogAnalyzer($"{ModuleSection}, Scan, RES target={scanTarget}, scanned={successful} barcode={scannedText}");
            responseCode = successful ? ServiceResponseCode.Success : ServiceResponseCode.BarcodeScanFailure;
            return scannedText;
        }

        /// <summary>
        /// Two checks gate the scan. A faulty slot status returns null with that code and no
        /// top-seal value. A failed or null top-seal reading returns null with that reading's code
        /// and whatever top-seal value came back. Only after both pass does DoScan replace the code
        /// with the scan outcome.
        /// </summary>
        private string? GetBarcode(int slot, out ServiceResponseCode responseCode, out bool? topSeal)
        {
            var scanTarget = new PlatePositionAtDrawer(_drawerModule, slot);
            responseCode = _drawerModule.GetSlotStatus(slot);
            if (responseCode != ServiceResponseCode.Success)
            {
                _logger.LogWarn($"{ModuleSection} Faulty slot ({responseCode}), {scanTarget}. Skip scan process.");
                topSeal = null;
                return null;
            }

            var exist = _drawerModule.IsTopSealExist(slot, out responseCode);
            topSeal = exist;
            if (responseCode != ServiceResponseCode.Success || exist == null)
            {
                _logger.LogWarn($"{ModuleSection} Faulty slot ({responseCode}), {scanTarget}. Skip scan process.");
                return null;
            }

            return DoScan(scanTarget, exist.Value, out responseCode);
        }

        private bool IsTcCalibrationPlateBarcode(string? scannedBarcode)
        {
            if (string.IsNullOrWhiteSpace(scannedBarcode))
                return false;
            var match = Regex.Match(scannedBarcode, _cyclerCartridgeRegex);
            return match.Success;
        }

        /// <summary>
        /// Each call records the barcode, and count is how many recorded entries start with it,
        /// this one included; the list lasts for this command instance. For barcode X, a first call
        /// (count 1) returns X_1 if the tracker has no X_1 in the drawer. A second call (count 2)
        /// returns X_2 while X_1 is still untracked. If X_1 is tracked, count 1 gives X_2 when X_2
        /// is untracked. Any other case, including a third call, throws.
        /// </summary>
        private string AdjustBarcodeOfTcCalibrationPlate(string? scannedBarcode)
        {
            _currentDrawerCalibrationPlatesCounter.Add(scannedBarcode!);
            // StartsWith is a prefix test, so an earlier recorded barcode that extends this one
            // also counts.
            var count = _currentDrawerCalibrationPlatesCounter.Count(c => c.StartsWith(scannedBarcode!));
            var first = scannedBarcode + "_1";
            var second = scannedBarcode + "_2";

            var firstExists = _barcodesTracker.SearchBarcodeInDrawer(first) != null;
            if (!firstExists)
            {
                if (count == 1)
                {
                    _logger.LogInfo($"Thermocycler calibration plate barcode is adjusted: {scannedBarcode} => {first}");
                    return first;
                }
                else if (count == 2)
                {
                    _logger.LogInfo($"Thermocycler calibration plate barcode is adjusted: {scannedBarcode} => {second}");
                    return second;
                }
            }
            var secondExist = _barcodesTracker.SearchBarcodeInDrawer(second) != null;
            if (!secondExist)
            {
                if (count == 1)
                {
                    _logger.LogInfo($"Thermocycler calibration plate barcode is adjusted: {scannedBarcode} => {second}");
                    return second;
                }
            }

            // The exception ends the scan loop in RunAsync, goes to HandleError, and the results
            // gathered so far are still stored.
            throw new InvalidOperationException("three calibration plates with the same barcode are not allowed.");
        }
    }
}
