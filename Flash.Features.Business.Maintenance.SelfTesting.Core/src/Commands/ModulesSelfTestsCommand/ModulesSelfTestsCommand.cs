using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Talbetra.Flash.Common.Logger;
using Flash.Common.Configuration.InstrumentSettings;
using Flash.DataModel.Modules;
using Flash.DataModel.Tasks;
using Flash.Features.Business.Maintenance.SelfTesting.Abstractions;
using Flash.Features.Business.PlateProcessing.Operator.Commands;
using Flash.Infrastructure.Messaging.Abstractions;
using Flash.Module.BarcodeScanner.Abstractions;
using Flash.Module.Hand;
using Flash.Module.Thermocycler;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Flash.Storages.PlateStore.Abstractions;

namespace Flash.Features.Business.Maintenance.SelfTesting.Core.Commands.ModulesSelfTestsCommand
{
    /// <summary>
    /// Runs the modules' own self tests one after the other, quick or extended as the task says, with every tested
    /// module booked by it. The plate the hand holds is first stored to the drawer slot the task names.
    /// Each report is kept in the task and passed on to the notifier; the modules are free again when the last one goes out.
    /// </summary>
    internal sealed class ModulesSelfTestsCommand : CommandBaseWithHandMovement<InstrumentTestsTask, IInstrumentTestNotifier>,
        IInstrumentTestCommand, IProgress<InstrumentTestReport>
    {
        private readonly IReadOnlyList<ISelfTestModule> _selfTestModules;
        private readonly ICacheService _cacheService;
        private readonly IInstrumentTestNotifier _notifier;
        private readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        private readonly object _syncRoot = new object();
        private bool _failReceived;

        public ModulesSelfTestsCommand(IReadOnlyList<ISelfTestModule> selfTestModules, IHandModule hand, InstrumentTestsTask task,
            ITCModule[] thermoCyclerModules, IBarcodeScannerModule barcodeScannerModule, ICSWLogger logger, ICacheService cacheService,
            IInstrumentTestNotifier notifier, IMessageBus messageBus, IBarcodesTracker barcodesTracker)
            : base(hand, task, null, null, thermoCyclerModules, barcodeScannerModule, logger, messageBus, barcodesTracker)
        {
            _selfTestModules = selfTestModules;
            _cacheService = cacheService;
            _notifier = notifier;
        }

        public InstrumentTestsTask CurrentTask => CommandTask;

        public IList<InstrumentTestReport> GetCurrentProgress()
        {
            lock (_syncRoot) {
                return CommandTask.Reports.ToList();
            }
        }

        public Task RunAsync()
        {
            BookModules(this);
            NotifyTaskStart();
            InstrumentSettingsJson settings = _cacheService.GetInstrumentSettingsJson();
            SendProgressReport($"Starting {CommandTask.Type} Self Test for {settings.Type} instrument, Serial Number : {settings.GetSerialNumber()}", InstrumentTestReportType.Log);
            return Task.Run(() => RunSelfTests(_cancellationTokenSource.Token));
        }

        public void Abort()
        {
            lock (_syncRoot) {
                _logger.LogInfo("Abort requested");
                if (!_cancellationTokenSource.IsCancellationRequested) {
                    SendProgressReport("=================Self Test is being stopped.=================", InstrumentTestReportType.Warning);
                    _cancellationTokenSource.Cancel();
                }
            }
        }

        void IProgress<InstrumentTestReport>.Report(InstrumentTestReport report)
        {
            lock (_syncRoot) {
                if (report.ReportType == InstrumentTestReportType.Error) {
                    _failReceived = true;
                }
                CommandTask.Reports.Add(report);
            }
            _notifier.NotifySelfCheckReport(report);
        }

        private void RunSelfTests(CancellationToken cancellationToken)
        {
            try
            {
                if (CommandTask.DrawerPlatePos != null) {
                    SendProgressReport($"[SelfTest] Store plate from {HandModule.Name} to {CommandTask.DrawerPlatePos}.", InstrumentTestReportType.Debug);
                    Store(CommandTask.DrawerPlatePos);
                }

                bool isExtendedTest = CommandTask.Type == InstrumentTestType.Extended;
                foreach (ISelfTestModule module in _selfTestModules)
                {
                    if (cancellationToken.IsCancellationRequested) {
                        break;
                    }

                    try
                    {
                        module.StartSelfTest(this, isExtendedTest, cancellationToken);
                    }
                    catch (Exception e)
                    {
                        _logger.LogException($"Self test of {ModuleName(module)} failed", e);
                        SendProgressReport($"[SelfTest] {ModuleName(module)} Self Test Failed. ErrMsg: {e.Message}", InstrumentTestReportType.Error);
                    }
                }
            }
            catch (Exception e)
            {
                SendProgressReport($"[SelfTest] Self Test Failed. ErrMsg: {e.Message}", InstrumentTestReportType.Error);
                HandleError(e);
            }
            finally
            {
                _logger.LogInfo("End.");
                BookModules(null);
                if (cancellationToken.IsCancellationRequested) {
                    SendProgressReport("[SelfTest] Self Test Stopped.", InstrumentTestReportType.Aborted);
                    CommandTask.State = TaskState.Aborted;
                } else if (_failReceived) {
                    SendProgressReport("[SelfTest] Self Test Completed with failure.", InstrumentTestReportType.Failed);
                    CommandTask.State = TaskState.NotOk;
                } else {
                    SendProgressReport("[SelfTest] Self Test Completed.", InstrumentTestReportType.Finished);
                    CommandTask.State = TaskState.Completed;
                }
            }
        }

        private void BookModules(ICommand? command)
        {
            foreach (IModule module in _selfTestModules.OfType<IModule>())
            {
                module.BookedBy = command!;
            }
        }

        private static string ModuleName(ISelfTestModule module) => (module as IModule)?.Name ?? module.GetType().Name;

        private void SendProgressReport(string message, InstrumentTestReportType reportType)
        {
            _logger.LogInfo(message);
            ((IProgress<InstrumentTestReport>)this).Report(new InstrumentTestReport(message, reportType, false));
        }
    }
}
