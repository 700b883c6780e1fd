/*
 * Runs the suite connection check every two seconds for the life of the host. On a longer period
 * taken from the cached application settings, it also synchronizes time with the suite. Each tick
 * first decides whether time synchronization is due and then calls the worker service's DoTest. A
 * cancellation raised while a stop is requested ends the loop; any other exception is logged and
 * the loop waits for the next tick.
 */
using Flash.Features.LowLevel.SuiteConnectionTesting.Abstractions;
using Flash.Features.LowLevel.TimeSynchronization.Abstractions;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Flash.Utils.Time.PeriodicTimer;
using Talbetra.Flash.Common.Logger;
using Microsoft.Extensions.Hosting;

namespace Flash.Features.LowLevel.SuiteConnectionTesting.Core.Worker;

public class SuiteConnectionSustainerWorker : BackgroundService
{
    private const int TEST_INTERVAL_SECONDS = 2;
    private readonly ISuiteConnectionWorkerService _workerService;
    private readonly IPeriodicTimerCreator _timerFactory;
    private readonly ITimeSynchronizationHelper _timeSynchronizationHelper;
    private readonly ICacheService _cacheService;
    private readonly ICSWLogger _logger;

    public SuiteConnectionSustainerWorker(ISuiteConnectionWorkerService workerService,
        IPeriodicTimerCreator timerFactory, ITimeSynchronizationHelper timeSynchronizationHelper,
        ICacheService cacheService,
        ICSWLogger logger)
    {
        _workerService = workerService;
        _timerFactory = timerFactory;
        _timeSynchronizationHelper = timeSynchronizationHelper;
        _cacheService = cacheService;
        _logger = logger;
    }

    protected override Task ExecuteAsync(CancellationToken cancellationToken)
    {
        _logger.LogDebug("Suite connection keeper started.");
        // LongRunning asks the scheduler for a dedicated thread instead of a pool thread. Unwrap
        // makes the returned task complete when the async loop itself ends, not when it first
        // awaits.
        return Task.Factory.StartNew(() => WorkerLoop(cancellationToken), cancellationToken,
            TaskCreationOptions.LongRunning, TaskScheduler.Current).Unwrap();
    }

    private async Task WorkerLoop(CancellationToken cancellationToken)
    {
        var applicationSettingsConfigJson = _cacheService.GetApplicationSettingsConfigJson();
        // The counter starts past the threshold, so the first tick synchronizes time. With 5
        // minutes it starts at 600, the first tick makes it 601, and 2 * 601 = 1202 >= 300, so the
        // counter resets to 0. After that a sync comes every 150 ticks, which is 300 seconds. The
        // settings are read once, so later changes need a restart.
        var counter = applicationSettingsConfigJson.SoftwareSuite.Synchronization.TimeSynchronizationIntervalInMinutes *
                      TEST_INTERVAL_SECONDS * 60;
        using var timer = _timerFactory.CreateTimer(TEST_INTERVAL_SECONDS);
        while (await timer.WaitForNextTickAsync(cancellationToken))
        {
            counter++;
            try
            {
                if (TEST_INTERVAL_SECONDS * counter >=
                    applicationSettingsConfigJson.SoftwareSuite.Synchronization
                        .TimeSynchronizationIntervalInMinutes * 60)
                {
                    // If this throws, the counter is not reset and DoTest is skipped for this
                    // tick, so both are tried again on the next tick.
                    _timeSynchronizationHelper.SynchronizeTimeWithSuite();
                    counter = 0;
                }

                await _workerService.DoTest(cancellationToken);
            }
            catch (OperationCanceledException canceledException)
                when (cancellationToken.IsCancellationRequested)
            {
                _logger.LogException("Suite Connection Worker - cancel worker requested.", canceledException);
                break;
            }
            catch (Exception exception)
            {
                _logger.LogError("Suite Connection Worker - error occured:", exception);
            }
        }
    }
}
