/*
 * Runs a background thread that wakes every PingFrequency seconds. When an upload is due and no
 * support package upload task is already queued in the repository, it generates a package covering
 * the last upload interval and records a synchronization task pointing at it. StartWorker may run
 * once and creates the thread only for a defined, non-disabled UploadFrequency. StopWorker cancels
 * _cts, and the loop disposes it on exit. The schedule lives only in memory and starts at
 * construction time, so the first check after start is due immediately.
 */
using System;
using System.Globalization;
using System.Threading;
using Flash.DataModel.Database.Enums;
using Flash.Features.Business.SupportPackages.Abstractions;
using Flash.Storages.Cache.Abstractions;
using Flash.Utils.Misc;
using Flash.Utils.Time;
using Talbetra.Flash.Common.Logger;

using RepoInterfaceNamespace = Flash.Storages.Entities.Repositories.Interfaces;
using ModelsNamespace = Flash.Storages.Entities.Models;

namespace Flash.Features.Business.SupportPackages.Core.Worker;

using Flash.Storages.Cache.Abstractions.Extensions;

internal sealed class SupportPackageUploadWorker : ISupportPackageUploadWorker
{
    private readonly object _sync = new();

    private readonly Func<RepoInterfaceNamespace.ISynchronizationTaskRepository> _syncTaskRepositoryFactory;

    private readonly ICSWLogger _logger;
    private readonly ISystemClock _systemClock;
    private readonly ISupportPackageService _supportPackageService;
    private readonly Configuration.SupportPackageConfigJson _config;

    private DateTime _nextUploadSchedule;
    private Thread? _thread;
    private CancellationTokenSource? _cts;

    public SupportPackageUploadWorker(
        ISupportPackageService supportPackageService,
        Func<RepoInterfaceNamespace.ISynchronizationTaskRepository> syncTaskRepositoryFactory,
        ISystemClock systemClock,
        ICacheService cacheService,
        ICSWLogger logger)
    {
        _supportPackageService = supportPackageService;
        _syncTaskRepositoryFactory = syncTaskRepositoryFactory;
        _systemClock = systemClock;
        _config = cacheService.GetSupportPackageSettings();
        _logger = logger;

        _nextUploadSchedule = _systemClock.UtcNow;
    }

    /// <summary>
    /// Converts integer value of <see cref="Configuration.SupportPackageConfigJson.UploadFrequency"/>
    /// into a value of <see cref="SupportPackageUploadFrequency"/>.
    /// </summary>
    /// <returns>An value of <see cref="SupportPackageUploadFrequency"/> corresponding number,
    /// or <c>NULL</c> if there is no corresponding SupportPackageUploadFrequency enum value.</returns>
    private SupportPackageUploadFrequency? UploadFrequency => Enum.IsDefined(typeof(SupportPackageUploadFrequency), _config.UploadFrequency)
        ? (SupportPackageUploadFrequency)_config.UploadFrequency
        : null;

    public void StartWorker()
    {
        lock (_sync)
        {
            _logger.LogInfo("Start worker requested");

            if (_cts != null)
            {
                throw new InvalidOperationException("Worker already started.");
            }
            // The token source is created before the frequency checks, so even with a disabled or
            // invalid frequency a second StartWorker throws and StopWorker has a source to cancel.
            _cts = new CancellationTokenSource();

            if (UploadFrequency == SupportPackageUploadFrequency.Disabled)
            {
                _logger.LogInfo("Support package upload worker is disabled in config.");
                return;
            }
            if (UploadFrequency == null)
            {
                _logger.LogError("Incorrect Upload Frequency in config. Worker loop will not start.");
                return;
            }

            _thread = ThreadHelper.CreateBgThread(WorkerLoop, "Support Package Uploader");
            _logger.LogInfo("Starting Worker Loop, upload frequency: " + UploadFrequency);
            _thread.Start();
        }
    }

    public void StopWorker()
    {
        lock (_sync)
        {
            if (_cts.IsCancellationRequested)
            {
                throw new InvalidOperationException("Stop worker already requested");
            }

            _logger.LogInfo("Requesting worker to stop...");
            _cts.Cancel();
        }
    }

    /// <summary>
    /// Monthly is a fixed 30 days. Disabled and null throw, but the loop that calls this only
    /// starts when neither applies.
    /// </summary>
    private TimeSpan CalculateUploadInterval() => UploadFrequency switch
    {
        SupportPackageUploadFrequency.Daily => TimeSpan.FromDays(1),
        SupportPackageUploadFrequency.Weekly => TimeSpan.FromDays(7),
        SupportPackageUploadFrequency.Monthly => TimeSpan.FromDays(30),
        _ => throw new ArgumentOutOfRangeException(
            paramName: nameof(UploadFrequency),
            actualValue: UploadFrequency,
            message: "Unsupported upload frequency.")
    };

    private void CreateSynchronizationTask(
        DateTime fromDate,
        DateTime toDate,
        string path,
        RepoInterfaceNamespace.ISynchronizationTaskRepository syncTaskRepository)
    {
        // Falls back to a fixed format when the config gives none. Both dates use the invariant
        // culture and are joined with a comma into Parameter4.
        var dateFormat = _config.SuiteAdapterDateFormat ?? "MM/d/yyyy HH:mm:ss.fffff";
        // Blocks on the asynchronous create, since the worker runs on its own thread.
        syncTaskRepository.CreateAsync(new ModelsNamespace.SynchronizationTask
        {
            SynchronizationActivity = SynchronizationActivityEnum.SupportPackageUpload,
            SynchronizationStatus = SynchronizationStatusEnum.NotStarted,
            Path = path,
            RunStepId = -1,
            Parameter4 = fromDate.ToString(dateFormat, CultureInfo.InvariantCulture) + ',' + toDate.ToString(dateFormat, CultureInfo.InvariantCulture)
        }).GetAwaiter().GetResult();
    }

    private bool IsItTimeForNextCheck()
    {
        return _systemClock.UtcNow >= _nextUploadSchedule;
    }

    private static bool IsTaskAlreadyScheduled(
        RepoInterfaceNamespace.ISynchronizationTaskRepository syncTaskRepository)
    {
        // Blocks on the async count. Any scheduled upload task makes the loop skip this check
        // without advancing the schedule, so it is retried on the next ping.
        var scheduledCount = syncTaskRepository.GetScheduledSupportPackageUploadTasksCountAsync().Result;
        return scheduledCount > 0;
    }

    private void WorkerLoop()
    {
        _logger.LogInfo("Worker loop started.");
        // One repository instance is created when the loop starts and used for the thread's
        // lifetime.
        var syncTaskRepository = _syncTaskRepositoryFactory();
        while (true)
        {
            // Waiting on the token's handle ends the wait early when StopWorker cancels, so
            // stopping does not take a full ping interval.
            _cts.Token.WaitHandle.WaitOne(TimeSpan.FromSeconds(_config.PingFrequency));
            if (_cts.IsCancellationRequested)
            {
                break;
            }

            if (!IsItTimeForNextCheck() || IsTaskAlreadyScheduled(syncTaskRepository))
            {
                continue;
            }

            // Checked again because the repository query may have run while a stop was requested.
            if (_cts.IsCancellationRequested)
            {
                break;
            }

            try
            {
                DoWork(syncTaskRepository);
            }
            catch (Exception e)
            {
                _logger.LogError("Something went wrong while processing the task. " + e.Message, e);
            }
            finally
            {
                // Advances from the previous due time, not from now, even when DoWork threw. With
                // Daily and a start at 08:00, the next upload is due at 08:00 the following day,
                // whenever this one finished.
                _nextUploadSchedule += CalculateUploadInterval();
            }
        }

        //In this case, we handle Dispose manually
        _cts.Dispose();
        _logger.LogInfo("Exiting worker loop.");
    }

    private void DoWork(
        RepoInterfaceNamespace.ISynchronizationTaskRepository syncTaskRepository)
    {
        var systemDateTime = _systemClock.UtcNow;
        // The window reaches 30 minutes further back than one interval, so consecutive packages
        // overlap: Daily at 12:00 covers 11:30 the previous day to 12:00.
        var since = systemDateTime - CalculateUploadInterval() - TimeSpan.FromMinutes(30);
        var generatePackageResult = _supportPackageService.GeneratePackage(since, systemDateTime);
        // A stop requested during generation skips creating the task.
        if (_cts.IsCancellationRequested) return;

        if (generatePackageResult.IsSuccess)
        {
            // Only a successful result becomes a task, which stores the package path and date
            // range under the support package upload activity.
            this.CreateSynchronizationTask(since, systemDateTime, generatePackageResult.PackagePath, syncTaskRepository);
        }
    }
}
