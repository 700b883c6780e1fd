/*
 * Starts quick and extended module self-checks. Each start first runs a validator that requires no
 * booked task and all modules idle. It then builds a ModulesSelfTestsCommand from a new test task
 * plus the modules and services gathered here, and starts it without awaiting. The extended check
 * also asks the hand whether it holds a plate; if so, it requires a free drawer slot, whose
 * position travels in the task. The list of self-test modules is captured once in the constructor.
 */
using Flash.Common.Services.HardwareInfo.Abstractions;
using Flash.DataModel.Modules;
using Flash.DataModel.Plates;
using Flash.Features.Business.Maintenance.SelfTesting.Abstractions;
using Flash.Features.Business.Maintenance.SelfTesting.Core.Commands;
using Flash.Features.Business.Maintenance.SelfTesting.Core.Commands.ModulesSelfTestsCommand;
using Flash.Features.Business.PlateProcessing.Abstractions;
using Flash.Module.Hand;
using Flash.Module.BarcodeScanner.Abstractions;
using Flash.Module.Thermocycler;
using Flash.Storages.Cache.Abstractions;
using Talbetra.Flash.Common.Logger;
using Flash.Common.ServiceResponse;
using Flash.Infrastructure.Messaging.Abstractions;
using Flash.Storages.PlateStore.Abstractions;

namespace Flash.Features.Business.Maintenance.SelfTesting.Core.Tests.SelfCheck
{
    public sealed class ModulesSelfCheckService : IModulesSelfCheckService
    {
        private readonly ICSWLogger _logger;
        private readonly ICacheService _cacheService;
        private readonly IAvailableSlotHelper _availableSlotHelper;
        private readonly IHardwareInfo _hardwareInfo;
        private readonly IReadOnlyList<ISelfTestModule> _selfTestModules;
        private readonly IHandModule _handModule;
        private readonly IBarcodeScannerModule _barcodeScannerModule;
        private readonly ITCModule[] _thermoCyclerModules;
        private readonly IInstrumentTestNotifier _notifier;
        private readonly IMessageBus _messageBus;
        private readonly IBarcodesTracker _barcodesTracker;

        public ModulesSelfCheckService(ICSWLogger logger, ICacheService cacheService, IAvailableSlotHelper availableSlotHelper,
            IHardwareInfo hardwareInfo, IInstrumentTestNotifier notifier, IMessageBus messageBus, IBarcodesTracker barcodesTracker)
        {
            _logger = logger;
            _cacheService = cacheService;
            _availableSlotHelper = availableSlotHelper;
            _hardwareInfo = hardwareInfo;
            _notifier = notifier;
            _messageBus = messageBus;
            _barcodesTracker = barcodesTracker;
            // ToList takes a snapshot here, so later changes to what GetAllModules reports are not
            // seen by this service.
            _selfTestModules = hardwareInfo.GetAllModules().OfType<ISelfTestModule>().ToList();
            _handModule = hardwareInfo.HandModule;
            _thermoCyclerModules = hardwareInfo.ThermoCyclerModules;
            _barcodeScannerModule = hardwareInfo.BarcodeScannerModule;
        }

        public ServiceResponseCode StartQuickCheck()
        {
            InstrumentTestValidator testValidator = new InstrumentTestValidator(_logger, _hardwareInfo)
                .ValidateNoRunningTask().ValidateModulesIdle();
            if (testValidator.Value != ServiceResponseCode.Ok)
            {
                return testValidator.Value;
            }

            InstrumentTestsTask testTask = new InstrumentTestsTask(InstrumentTestType.Quick, null);
            // RunAsync's result is not awaited; this method returns Ok as soon as the call
            // returns.
            PrepareSelfCheckCommand(testTask).RunAsync();

            return ServiceResponseCode.Ok;
        }

        public ServiceResponseCode StartExtendedCheck()
        {
            InstrumentTestValidator testValidator = new InstrumentTestValidator(_logger, _hardwareInfo)
                .ValidateNoRunningTask().ValidateModulesIdle();
            if (testValidator.Value != ServiceResponseCode.Ok)
            {
                return testValidator.Value;
            }

            IList<PlatePositionAtDrawer> availableSlots = new List<PlatePositionAtDrawer>();
            // A failed hand query aborts the start with the hand's own code.
            bool? handHasPlate = _handModule.HasPlate(out ServiceResponseCode code);
            if (code != ServiceResponseCode.Ok)
            {
                return code;
            }

            // Only true counts as holding a plate; false or null leaves the slot list empty.
            if (handHasPlate == true)
            {
                // A plate in the hand needs a free drawer slot, so at least one available slot is
                // required.
                availableSlots = _availableSlotHelper.GetAllAvailableSlots();
                if (!availableSlots.Any())
                {
                    // Self test could not be started, no slot available.
                    return ServiceResponseCode.NO_SLOT_AVAILABLE_FOR_PLATE;
                }
            }

            // The first available slot becomes the task's drawer position; for an empty list,
            // FirstOrDefault yields the type's default value.
            InstrumentTestsTask testTask = new InstrumentTestsTask(InstrumentTestType.Extended, availableSlots.FirstOrDefault());
            PrepareSelfCheckCommand(testTask).RunAsync();
            return ServiceResponseCode.Ok;
        }

        private ModulesSelfTestsCommand PrepareSelfCheckCommand(InstrumentTestsTask task)
        {
            // Every start builds a new command, sharing the same injected services and module
            // list.
            return new ModulesSelfTestsCommand(_selfTestModules, _handModule, task,
                _thermoCyclerModules, _barcodeScannerModule, _logger, _cacheService, _notifier, _messageBus, _barcodesTracker);
        }
    }
}
