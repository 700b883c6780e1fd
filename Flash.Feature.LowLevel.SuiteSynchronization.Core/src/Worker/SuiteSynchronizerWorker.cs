using Flash.DataModel.Database.Enums;
using Flash.Feature.LowLevel.SuiteSynchronization.Abstractions;
using Flash.Features.LowLevel.SuiteConnectionTesting.Abstractions;
using Flash.Storages.Entities.Repositories.Interfaces;
using Talbetra.Flash.Common.Logger;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace Flash.Feature.LowLevel.SuiteSynchronization.Core.Worker
{
    /// <summary>
    /// Hosted worker driving the activity synchronizer, and sending the queued audit-trail events (which the
    /// synchronizer's queue leaves out) while the Suite is connected. Runs again at once while there was work,
    /// else after a pause.
    /// </summary>
    public class SuiteSynchronizerWorker : BackgroundService
    {
        private static readonly TimeSpan IDLE_DELAY = TimeSpan.FromSeconds(2);
        private readonly IActivitySynchronizer _activitySynchronizer;
        private readonly ISuiteConnectionStatusService _suiteConnectionStatus;
        private readonly IServiceScopeFactory _scopeFactory;
        private readonly ICSWLogger _logger;

        public SuiteSynchronizerWorker(IActivitySynchronizer activitySynchronizer, ISuiteConnectionStatusService suiteConnectionStatus,
            IServiceScopeFactory scopeFactory, ICSWLogger logger)
        {
            _activitySynchronizer = activitySynchronizer;
            _suiteConnectionStatus = suiteConnectionStatus;
            _scopeFactory = scopeFactory;
            _logger = logger;
        }

        public async Task RunOnceAsync(CancellationToken cancellationToken)
        {
            await _activitySynchronizer.RunAsync(cancellationToken);
            await SendAuditTrailEventsAsync();
        }

        // ActivitySynchronizer.RunAsync answers true whenever the Suite was reachable, work or not: the worker waits
        // between rounds either way.
        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            _logger.LogDebug("Suite synchronizer worker started.");
            while (!stoppingToken.IsCancellationRequested)
            {
                try
                {
                    await RunOnceAsync(stoppingToken);
                }
                catch (OperationCanceledException) when (stoppingToken.IsCancellationRequested)
                {
                    break;
                }
                catch (Exception ex)
                {
                    _logger.LogException("Suite synchronizer worker - error occurred.", ex);
                }

                try
                {
                    await Task.Delay(IDLE_DELAY, stoppingToken);
                }
                catch (OperationCanceledException)
                {
                    break;
                }
            }
        }

        private async Task SendAuditTrailEventsAsync()
        {
            if (!_suiteConnectionStatus.IsConnected)
            {
                return;
            }

            using var scope = _scopeFactory.CreateScope();
            var tasks = scope.ServiceProvider.GetRequiredService<IFlashTaskRepository>().GetAllQueuedAuditTrailTasks().ToList();
            var suiteSyncService = scope.ServiceProvider.GetRequiredService<ISuiteSynchronizationService>();
            var syncTaskRepository = scope.ServiceProvider.GetRequiredService<ISynchronizationTaskRepository>();
            foreach (var task in tasks)
            {
                if (await suiteSyncService.ReportAuditTrailTaskAsync(task))
                {
                    await syncTaskRepository.ChangeStateAsync(task.GetId(), SynchronizationStatusEnum.TransferredToServer);
                }
            }
        }
    }
}
