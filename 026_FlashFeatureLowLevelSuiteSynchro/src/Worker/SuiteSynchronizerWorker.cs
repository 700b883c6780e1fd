using Flash.Feature.LowLevel.SuiteSynchronization.Abstractions;
using Talbetra.Flash.Common.Logger;
using Microsoft.Extensions.Hosting;

namespace Flash.Feature.LowLevel.SuiteSynchronization.Core.Worker
{
    /// <summary>
    /// Hosted worker driving the activity synchronizer: runs it again at once while it had tasks to send, else
    /// after a pause.
    /// </summary>
    public class SuiteSynchronizerWorker : BackgroundService
    {
        private static readonly TimeSpan IDLE_DELAY = TimeSpan.FromSeconds(2);
        private readonly IActivitySynchronizer _activitySynchronizer;
        private readonly ICSWLogger _logger;

        public SuiteSynchronizerWorker(IActivitySynchronizer activitySynchronizer, ICSWLogger logger)
        {
            _activitySynchronizer = activitySynchronizer;
            _logger = logger;
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            _logger.LogDebug("Suite synchronizer worker started.");
            while (!stoppingToken.IsCancellationRequested)
            {
                bool hadWork;
                try
                {
                    hadWork = await _activitySynchronizer.RunAsync(stoppingToken);
                }
                catch (OperationCanceledException) when (stoppingToken.IsCancellationRequested)
                {
                    break;
                }
                catch (Exception ex)
                {
                    _logger.LogException("Suite synchronizer worker - error occurred.", ex);
                    hadWork = false;
                }

                if (!hadWork)
                {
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
        }
    }
}
