/*
 * Polls NorvoLio's health on a timer and stores whether the master is healthy in the shared status
 * object. Start creates the timer, which first fires after one second and then at the configured
 * interval, and Stop disposes it. Start and Stop must alternate, or the second call of the same
 * kind throws. A one-slot semaphore keeps callbacks from overlapping and lets Stop wait for a
 * running callback to finish.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Flash.NorvoLio.Client.Helpers;
using Flash.NorvoLio.Client.Services.Interfaces;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Talbetra.Flash.Common.Logger;
using log4net;

namespace Flash.NorvoLio.Client.Worker
{
    public class NorvoLioStatusSynchronizerWorker
    {
        private readonly ICacheService _cacheService;
        private readonly ICSWLogger _logger;
        private readonly INorvoLioHealthService _healthService;
        private readonly INorvoLioStatus _norvoLioStatus;
        private bool _stopped;
        private Timer _timer;
        private readonly object _syncStartStop = new object();
        /// <summary>
        /// Being static, it is shared by every instance of the worker in the process.
        /// </summary>
        private static readonly SemaphoreSlim _syncHandler = new SemaphoreSlim(initialCount: 1, maxCount: 1);

        public NorvoLioStatusSynchronizerWorker(ICSWLogger logger, INorvoLioHealthService healthService, ICacheService cacheService, INorvoLioStatus norvoLioStatus)
        {
            _logger = logger;
            _healthService = healthService;
            _cacheService = cacheService;
            _norvoLioStatus = norvoLioStatus;
        }

        public void Start()
        {
            lock (_syncStartStop)
            {
                if (_timer != null)
                {
                    throw new InvalidOperationException("Worker is already running.");
                }
                _stopped = false;
                var intervalTimeSpan = GetIntervalFromConfig();
                // The interval is read only here, so a changed setting takes effect after a Stop
                // and a new Start.
                _timer = new Timer(async _ => await TimerCallback(), null, TimeSpan.FromSeconds(1), intervalTimeSpan);
            }
        }

        public void Stop()
        {
            _logger.LogDebug("Stopping worker, begin");

            lock (_syncStartStop)
            {
                if (_timer == null)
                {
                    throw new InvalidOperationException("Cannot stop worker while not running.");
                }

                // Set under the same lock the callback checks, so any callback that takes the
                // semaphore after this point returns without doing work.
                _stopped = true;
                _timer.Dispose();
                _timer = null;
            }

            // Taking and then releasing the semaphore blocks this thread until a callback already
            // in progress releases it. Once Stop returns, no health check is running.
            _syncHandler.Wait();
            _syncHandler.Release();

            _logger.LogInfo("Worker stopped.");
        }

        private TimeSpan GetIntervalFromConfig()
        {
            var statusUpdaterIntervalInSeconds = _cacheService.GetNorvoLioSettingsConfigJson().StatusUpdaterIntervalInSeconds;
            return TimeSpan.FromSeconds(statusUpdaterIntervalInSeconds);
        }

        private async Task TimerCallback()
        {
            // Waits only 10 ms. If the previous callback still holds the semaphore, because the
            // health call took longer than the interval, this tick is dropped with a warning
            // instead of being queued.
            var semaphoreTaken = await _syncHandler.WaitAsync(new TimeSpan(0, 0, 0, seconds: 0, milliseconds: 10));

            try
            {
                if (semaphoreTaken)
                {
                    lock (_syncStartStop)
                    {
                        if (_stopped)
                        {
                            // Returning here still runs the finally block, which releases the
                            // semaphore.
                            return;
                        }
                    }

                    try
                    {
                        var norvoLioStatus = await _healthService.GetAsync();
                        // A null anywhere along the response chain counts as unhealthy.
                        bool isMasterHealthy = norvoLioStatus?.Entries?.MasterStatus?.IsHealthy ?? false;
                        _norvoLioStatus.Set(isMasterHealthy);
                    }
                    catch (Exception ex)
                    {
                        _logger.LogException("Can't get health status.", ex);
                        // A failed health call also marks the master as unhealthy, so the status
                        // never keeps a stale true.
                        _norvoLioStatus.Set(false);
                    }

                    _logger.LogDebug("Finished TimerCallback");
                }
                else
                {
                    _logger.LogWarn("Attempt to reentrancy in TimerCallback");
                }
            }
            catch (Exception e)
            {
                _logger.LogException("Exception occurred in timer handler.", e);
                // Waits up to 250 ms for log4net appenders to write out buffered entries.
                LogManager.Flush(250);
            }
            finally
            {
                if (semaphoreTaken)
                {
                    _syncHandler.Release();
                }
            }
        }
    }
}
