/*
 * Runs the registered clean jobs on a background thread, on a schedule held in the cached cleaner
 * config, and reports cleaning status. StartWorker and StopWorker create and tear down the thread
 * and its cancellation source under one lock. The thread wakes every ScheduleCheckSleepPeriod
 * milliseconds and, once NextActionDate has passed, runs every job in order before updating and
 * saving the schedule. A second lock guards the status, so GetStatus can read it during a run.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Flash.Configuration;
using Flash.DataModel;
using Flash.Features.Business.TemporaryDataCleaners.Abstractions;
using Flash.Storages.Cache.Abstractions;
using Flash.Utils.Misc;
using Flash.Utils.Time;
using Talbetra.Flash.Common.Logger;

namespace Flash.Features.Business.TemporaryDataCleaners.Core.Worker;

internal sealed class TemporaryDataCleanerWorker : ITemporaryDataCleanerWorker, ITemporaryDataCleaningStatus
{
    private readonly IConfigFileSaver _configFileSaver;
    private readonly ICSWLogger _logger;
    private readonly ISystemClock _systemClock;

    /// <summary>
    /// Jobs run in the order the injected enumeration yields them.
    /// </summary>
    private readonly List<ICleanJob> _cleaners;
    /// <summary>
    /// One shared object: the loop reads it, UpdateSchedule changes it, and the saver writes it
    /// after each run.
    /// </summary>
    private readonly TemporaryDataCleanerConfigJson _config;

    /// <summary>
    /// A non-null _thread means the worker was started and not yet successfully stopped; _thread
    /// and _cts change only under _syncStartStop.
    /// </summary>
    private CancellationTokenSource _cts;
    private Thread _thread;

    private readonly object _syncStartStop = new();
    private readonly object _syncStatus = new();
    private readonly TemporaryDataCleanerInfo _status = new();

    public TemporaryDataCleanerWorker(
        ICacheService cacheService,
        ISystemClock dateTime,
        IEnumerable<ICleanJob> logCleaners,
        ICSWLogger logger,
        IConfigFileSaver configFileSaver)
    {
        _cleaners = new List<ICleanJob>(logCleaners);
        _systemClock = dateTime;
        _logger = logger;
        _configFileSaver = configFileSaver;
        _config = cacheService.GetConfigCacheItem<TemporaryDataCleanerConfigJson>(ConfigCacheKey.TemporaryDataCleanerConfigJson);
    }


    /// <summary>
    /// Get current cleaning status.
    /// </summary>
    /// <returns>Status</returns>
    public TemporaryDataCleanerInfo GetStatus()
    {
        lock (_syncStatus)
        {
            // Returns a copy, so callers never see the shared status change afterwards.
            return new TemporaryDataCleanerInfo
            {
                CleanProgress = _status.CleanProgress,
                IsCleaningTempData = _status.IsCleaningTempData,
                Schedule = _status.Schedule
            };
        }
    }

    /// <summary>
    /// Starts background worker that performs periodic cleaning.
    /// </summary>
    public void StartWorker()
    {
        lock (_syncStartStop)
        {
            if (_thread != null)
            {
                throw new InvalidOperationException("Worker is already running.");
            }

            lock (_syncStatus)
            {
                // Set even when the worker is disabled, so GetStatus still reports the configured
                // period.
                _status.Schedule = _config.CleanPeriod;
            }

            // A period below 1, such as 0, disables the worker; no thread is created, so a later
            // StopWorker throws.
            if (_config.CleanPeriod < 1)
            {
                _logger.LogInfo("Cannot start worker - disabled in config.");
                return;
            }

            _cts = new CancellationTokenSource();
            _thread = ThreadHelper.CreateBgThread(WorkerLoop, nameof(TemporaryDataCleanerWorker));
            _logger.LogInfo("Starting thread...");
            _thread.Start();
        }
    }

    /// <summary>
    /// Stops worker and waits until it is actually stopped (or timeout expires).
    /// </summary>
    public void StopWorker()
    {
        _logger.LogDebug("Stopping worker, begin");

        lock (_syncStartStop)
        {
            if (_thread == null)
            {
                throw new InvalidOperationException("Cannot stop worker while not running.");
            }

            _cts.Cancel();

            // Waits up to 5 seconds, but a running job stops only at its own cancellation checks.
            // On timeout _thread and _cts stay set, so StartWorker keeps throwing and StopWorker
            // can be tried again.
            if (!_thread.Join(5000))
            {
                _logger.LogError("Worker thread did not terminated in time.");
                return;
            }
            _thread = null;
            _cts.Dispose();
        }

        _logger.LogInfo("Stopping, end");
    }

    /// <summary>
    /// Runs all cleaners.
    /// </summary>
    private void StartCleaners()
    {
        _logger.LogInfo("Starting clean process");

        // Mark start of cleaning
        lock (_syncStatus)
        {
            _status.CleanProgress = 0;
            _status.IsCleaningTempData = true;
        }

        // Run all cleaners
        foreach (var cleaner in _cleaners)
        {
            // Check for cancellation before each task
            if (_cts.Token.IsCancellationRequested) break;

            _logger.LogInfo("==> Running cleaner: " + cleaner.GetType().Name);

            MiscUtils.TryCatchAction(() => cleaner.StartClean(_cts.Token),
                ex => _logger.LogException("Exception occurred while executing cleaner.", ex));
        }

        // Mark finish of cleaning
        lock (_syncStatus)
        {
            // Set after a cancelled or partial run as well; progress only ever moves between 0 and
            // 100 here.
            _status.CleanProgress = 100;
            _status.IsCleaningTempData = false;
        }

        _logger.LogInfo("Clean process finished");
    }


    /// <summary>
    /// Main thread function.
    /// Performs data cleaning in each iteration (determines according to configured schedule).
    /// </summary>
    private void WorkerLoop()
    {
        try
        {
            WorkerLoopImpl();

            if (_cts.IsCancellationRequested)
            {
                _logger.LogInfo("Cleaning operation has been cancelled.");
            }
        }
        // ReSharper disable once CatchAllClause - top level loop
        catch (Exception ex)
        {
            // An exception that escapes scheduling or saving ends the thread but leaves _thread
            // set, so StartWorker throws until StopWorker runs; its Join then returns at once.
            _logger.LogException("Unknown exception occurred. Worker loop has been terminated.", ex);
        }
    }

    private void WorkerLoopImpl()
    {
        while (true)
        {
            // Wait TemporaryDataCleanerConfigJson.ScheduleCheckSleepPeriod
            // or until cancelled
            var dt = TimeSpan.FromMilliseconds(_config.ScheduleCheckSleepPeriod);
            // Cancellation signals this wait handle, so stopping does not wait out the full
            // period; the first clean can start only after one period has passed.
            _cts.Token.WaitHandle.WaitOne(dt);

            // Checked after every wake, so a cancelled worker never begins a new run.
            if (_cts.IsCancellationRequested)
            {
                return;
            }

            // Check if file cleaner need to clean
            if (_systemClock.UtcNow >= _config.NextActionDate)
            {
                StartCleaners();
                _config.UpdateSchedule(_config.CleanPeriod, _systemClock);
                _configFileSaver.Save(_config, ConfigCacheKey.TemporaryDataCleanerConfigJson);
            }
        }
    }
}
