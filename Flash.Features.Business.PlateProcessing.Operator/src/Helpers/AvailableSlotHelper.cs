/*
 * Finds empty drawer slots that can take a plate by rescanning every usable drawer with a barcode
 * scan command. For each slot it records whether a plate is present and stores the plate's barcode
 * in the barcode tracker. Drawers are scanned one after another and synchronously. A drawer's
 * tracker entries are cleared before its scan so that old barcodes do not survive, and slots with
 * no valid read and an Ok status are returned. When the hand is faulted nothing is scanned, and
 * slot 0 of the first drawer is returned unchecked.
 */
using Flash.Common.ServiceResponse;
using Flash.Common.Services.HardwareInfo.Abstractions;
using Flash.DataModel.Modules;
using Flash.DataModel.Plates;
using Flash.DataModel.Tasks;
using Flash.Features.Business.PlateProcessing.Abstractions;
using Flash.Features.Business.PlateProcessing.Operator.Commands.Concrete.Normal.ScanBarcodeCommand;
using Flash.Module.BarcodeScanner.Abstractions;
using Flash.Module.Drawer;
using Flash.Module.Hand;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.PlateStore.Abstractions;
using Talbetra.Flash.Common.Logger;

namespace Flash.Features.Business.PlateProcessing.Operator.Helpers
{
    /// <summary>
    ///     Provides the available <see cref="PlatePositionAtDrawer" />s for retrieving a plate.
    /// </summary>
    public sealed class AvailableSlotHelper : IAvailableSlotHelper
    {
        private readonly IBarcodeScannerModule _barcodeScannerModule;

        private readonly IBarcodesTracker _barcodesTracker;

        private readonly ICacheService _cacheService;

        private readonly IDrawerModule[] _drawerModules;

        private readonly IHandModule _handModule;

        private readonly ICSWLogger _logger;

        public AvailableSlotHelper(IHardwareInfo hardwareInfo, ICSWLogger logger, IBarcodesTracker barcodesTracker,
            ICacheService cacheService)
        {
            _logger = logger;
            _handModule = hardwareInfo.HandModule;
            _drawerModules = hardwareInfo.DrawerModules;
            _barcodeScannerModule = hardwareInfo.BarcodeScannerModule;
            _barcodesTracker = barcodesTracker;
            _cacheService = cacheService;
        }

        /// <summary>
        ///     Gets all available slots.
        /// </summary>
        public IList<PlatePositionAtDrawer> GetAllAvailableSlots()
        {
            var result = new List<PlatePositionAtDrawer>();

            _logger.LogInfo("Getting all available slots (checking all non faulty drawers)");

            // Scanning needs the hand, so with a faulted hand slot 0 of the first drawer is
            // returned without any check; First() throws if there are no drawer modules.
            if (_handModule.IsFaulted)
            {
                _logger.LogInfo(
                    $"Hand is faulty (error {_handModule.ErrorCode}), getting first available slot was skipped");

                result.Add(new PlatePositionAtDrawer(_drawerModules.First(), 0));

                return result;
            }

            // Drawers in the NotAvailable state are skipped entirely, so their slots are neither
            // cleared nor offered.
            var drawers = _drawerModules.Where(x => x.CurrentState != DrawerModuleState.NotAvailable).ToArray();

            foreach (var drawerModule in drawers)
            {
                for (var slotId = 0; slotId < drawerModule.SlotCount; slotId++)
                {
                    // Clearing every slot first means a slot the scan finds empty does not keep a
                    // barcode from an earlier scan.
                    _barcodesTracker.SetPlateBarcodeAt(drawerModule.ID, slotId, string.Empty);
                }

                // One true flag per slot asks the scan to cover every slot of the drawer.
                var scanBarcodeTask = new ScanBarcodeTask(drawerModule.ID,
                    Enumerable.Repeat(true, drawerModule.SlotCount).ToArray());

                // The null notifier means this scan's task state changes are not reported to
                // anyone.
                ScanBarcodeCommand scanBarcodeCommand = new(_handModule, _barcodeScannerModule, scanBarcodeTask,
                    drawerModule, null, _barcodesTracker, _cacheService, _logger);

                // Blocks the calling thread until the scan ends; Result is then read at indices 0
                // to SlotCount-1, one entry per slot.
                scanBarcodeCommand.RunAsync().GetAwaiter().GetResult();

                for (var slotId = 0; slotId < drawerModule.SlotCount; slotId++)
                {
                    _logger.LogInfo($"Checking slot {slotId} at drawer {drawerModule.ID}");

                    var scanResult = scanBarcodeTask.Result[slotId];

                    _logger.LogInfo(
                        $"Returned code '{scanResult.ErrorCode}' with barcode '{scanResult.Barcode}'");

                    // A read is valid only when seal detection gave a value, the error code is 0
                    // and the barcode is non-empty. A read with TopSealExist null is invalid even
                    // with a barcode. A read with TopSealExist false, code 0 and barcode "A1" is
                    // valid, so the plate is marked present and its barcode is recorded.
                    var isValidScanResult = scanResult.TopSealExist is not null && scanResult.ErrorCode == 0 &&
                                            !string.IsNullOrEmpty(scanResult.Barcode);

                    drawerModule.Slots[slotId].IsPlatePresentInSlot = isValidScanResult;

                    if (scanResult.TopSealExist is false)
                    {
                        _logger.LogInfo(
                            $"Plate present but without top seal in the drawer {drawerModule.ID}, slot {slotId}. Slot is not available");
                    }

                    if (isValidScanResult)
                    {
                        _logger.LogInfo(
                            $"Setting barcode {scanResult.Barcode} in the drawer {drawerModule.ID}, slot {slotId}");

                        _barcodesTracker.SetPlateBarcodeAt(drawerModule.ID, slotId, scanResult.Barcode);
                    }

                    // Only slots with no valid read and an Ok status are offered. An empty read on
                    // a slot whose status is not Ok is marked as having no plate, but it is still
                    // not returned.
                    if (!isValidScanResult && drawerModule.Slots[slotId].Status == ServiceResponseCode.Ok)
                    {
                        _logger.LogInfo($"Available slot found in the drawer {drawerModule.ID}, slot {slotId}");

                        _barcodesTracker.SetPlateBarcodeAt(drawerModule.ID, slotId, string.Empty);

                        result.Add(new PlatePositionAtDrawer(drawerModule, slotId));
                    }
                }

                // Saves this drawer's updated plate-present flags once all of its slots have been
                // processed.
                drawerModule.UpdateDrawerPlatesStatusFile();
            }

            return result;
        }
    }
}
