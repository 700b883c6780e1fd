using Flash.Common.Services.HardwareInfo.Abstractions;
using Flash.DataModel.Plates;
using Flash.Features.Business.Maintenance.SelfTesting.Abstractions;
using Flash.Infrastructure.Messaging.Abstractions;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.PlateStore.Abstractions;
using Flash.Utils.Time;
using Talbetra.Flash.Common.Logger;

namespace Flash.Features.Business.Maintenance.SelfTesting.Core.Commands.PresenceSensorCheckCommand
{
    /// <summary>
    /// Builds the presence-sensor check over the instrument's modules; the plate it carries round starts in, and
    /// returns to, the first slot of the first drawer.
    /// </summary>
    public sealed class SensorCheckCommandBuilder : ISensorCheckCommandBuilder
    {
        private readonly IHardwareInfo _hardwareInfo;
        private readonly ICSWLogger _logger;
        private readonly ICacheService _cacheService;
        private readonly IInstrumentTestNotifier _notifier;
        private readonly IMessageBus _messageBus;
        private readonly IDelayer _delayer;
        private readonly IBarcodesTracker _barcodesTracker;

        public SensorCheckCommandBuilder(IHardwareInfo hardwareInfo, ICSWLogger logger, ICacheService cacheService,
            IInstrumentTestNotifier notifier, IMessageBus messageBus, IDelayer delayer, IBarcodesTracker barcodesTracker)
        {
            _hardwareInfo = hardwareInfo;
            _logger = logger;
            _cacheService = cacheService;
            _notifier = notifier;
            _messageBus = messageBus;
            _delayer = delayer;
            _barcodesTracker = barcodesTracker;
        }

        public ISensorCheckCommand CreateSensorCheckCommand()
        {
            var task = new InstrumentTestsTask(InstrumentTestType.Quick, new PlatePositionAtDrawer(_hardwareInfo.DrawerModules[0], 0));
            return new PresenceSensorCheckCommand(_hardwareInfo.HandModule, _hardwareInfo.PrimerRollerModule,
                _hardwareInfo.ThermoCyclerModules, _hardwareInfo.DrawerModules, _hardwareInfo.BarcodeScannerModule, task,
                _logger, _cacheService, _notifier, _messageBus, _delayer, _barcodesTracker);
        }
    }
}
