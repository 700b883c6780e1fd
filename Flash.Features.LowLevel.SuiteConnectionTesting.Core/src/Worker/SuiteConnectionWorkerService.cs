/*
 * Runs one suite connection check per call and acts on its outcome. The test runs against the
 * configured connection settings. If it takes longer than the wait limit, the shared status is
 * first switched to waiting, and then the final result is awaited. The connected/compatible pair
 * picks the follow-up: synchronization tasks after a fresh connection, master URL clearing plus
 * repair for an unreachable compatible suite, clearing alone when not connected and not known to
 * be compatible, or an exception for a connected but not compatible suite. The last state and
 * compatibility live in fields, and the shared status and notifier are touched only when they
 * change.
 */
using Flash.Common.ServiceResponse;
using Flash.Features.Business.SuiteConnectionConfigurator.Abstractions;
using Flash.Features.LowLevel.SuiteConnectionTesting.Abstractions;
using Flash.Features.LowLevel.SuiteConnectionTesting.Abstractions.Models;
using Flash.Features.LowLevel.SuiteConnectionTesting.Core.Notifiers;
using Flash.Utils.Time;
using Flash.NorvoLio.Client.Services;
using Flash.NorvoLio.Client.Services.Interfaces;
using Talbetra.Flash.Common.Logger;
using Microsoft.Extensions.DependencyInjection;

namespace Flash.Features.LowLevel.SuiteConnectionTesting.Core.Worker;

internal class SuiteConnectionWorkerService : ISuiteConnectionWorkerService
{
    private readonly ISoftwareSuiteConfiguration _softwareSuiteConfiguration;
    private readonly ISuiteConnectionTestFactory _connectionTestFactory;
    private readonly IMasterUrlService _masterUrlService;
    private readonly ISuiteConnectionNotifier _notifier;
    private readonly IServiceProvider _serviceProvider;
    private readonly ISystemClock _systemClock;
    private readonly ICSWLogger _logger;
    private readonly SuiteConnectionStatus _connectionStatus;
    public SuiteConnectionWorkerService(
        SuiteConnectionStatus connectionStatus,
        ISoftwareSuiteConfiguration softwareSuiteConfiguration,
        ISuiteConnectionTestFactory connectionTestFactory,
        IMasterUrlService masterUrlService,
        ISuiteConnectionNotifier notifier,
        IServiceProvider serviceProvider, 
        ISystemClock systemClock,
        ICSWLogger logger)
    {
        _softwareSuiteConfiguration = softwareSuiteConfiguration;
        _connectionTestFactory = connectionTestFactory;
        _masterUrlService = masterUrlService;
        _connectionStatus = connectionStatus;
        _serviceProvider = serviceProvider;
        _systemClock = systemClock;
        _notifier = notifier;
        _logger = logger;
    }

    /// <summary>
    /// Milliseconds to wait before reporting WaitingForResponse. The test keeps running and is
    /// still awaited afterwards.
    /// </summary>
    public int MaxWaitForResponseFirstTime { get; init; } = 6000;

    /// <summary>
    /// Starts at NotInitialized, so the first successful check counts as a fresh connection.
    /// </summary>
    private ConnectionState _lastConnectionState = ConnectionState.NotInitialized;
    private bool? _wasCompatible;
    private DateTime _lastLog = DateTime.MinValue;


    public async Task DoTest(CancellationToken cancellationToken)
    {
        var (isConnected, isCompatible) = await TestConnectionWithTimeRestriction(cancellationToken);

        if (isConnected && isCompatible == true)
        {
            // This sees the state left by the wait check of the same call. A slow test turns
            // Disconnected into WaitingForResponse, and the tasks are skipped. A slow first check
            // is recorded as Disconnected, so the tasks still run.
            if (_lastConnectionState is ConnectionState.Disconnected or ConnectionState.NotInitialized)
            {
                // If a task throws, the final status update is skipped and the state is not moved
                // to Connected.
                await ProcessSynchronizationTasksAsync(cancellationToken);
            }
        }
        else if (!isConnected && isCompatible == true)
        {
            var masterUrlCheck = await _masterUrlService.GetMasterUrl();
            _logger.LogDebug($"Cleared {masterUrlCheck?.Host}.");
            await _masterUrlService.ClearMasterUrl();
            await ProcessRepairTasksAsync(cancellationToken);
        }
        else if (isConnected)
        {
            // Thrown before the logging and final status update, so neither runs for this result.
            // The worker loop logs it.
            throw new InvalidOperationException("Could not be connected to not compatible Suite");
        }
        else 
        {
            // Not connected and compatibility false or unknown: the master URL is cleared, but no
            // repair is attempted.
            var masterUrl = await _masterUrlService.GetMasterUrl();
            _logger.LogDebug($"Cleared {masterUrl?.Host}.");
            await _masterUrlService.ClearMasterUrl();
        }

        PeriodicLogging(isConnected, isCompatible);
        // Only Connected or Disconnected is passed here, so a WaitingForResponse set earlier in
        // this call is replaced by the final result.
        UpdateStatusAndNotifyIfNeeded(isConnected ? ConnectionState.Connected : ConnectionState.Disconnected, isCompatible, "connection state changed");
    }

    private async Task<(bool, bool?)> TestConnectionWithTimeRestriction(CancellationToken cancellationToken)
    {
        var suiteTestService =
            _connectionTestFactory.CreateSuiteTestService(_softwareSuiteConfiguration.ConnectionSetting);

        var testConnectionTask = suiteTestService
            .TestConnectionAsync(removeMasterUrl: false, cancellationToken: cancellationToken);

        cancellationToken.ThrowIfCancellationRequested();

        await SetSuiteStatusToUnavailableIfTestTakesTooLong(testConnectionTask, cancellationToken);

        cancellationToken.ThrowIfCancellationRequested();
        
        ConnectionCheckResult connectionCheckResult =
            await testConnectionTask;

        cancellationToken.ThrowIfCancellationRequested();
        // Connected means the summarized code is Code0_Ok. Compatibility is null when there is no
        // IncompatibleSuite code, and otherwise true only for Code0_Ok.
        return (
            connectionCheckResult.GetResponseSummarizedCode() == ServiceResponseCode.Code0_Ok,
            connectionCheckResult.IncompatibleSuite.HasValue
                ? connectionCheckResult.IncompatibleSuite == ServiceResponseCode.Code0_Ok
                : (bool?)null
        );
    }

    private async Task SetSuiteStatusToUnavailableIfTestTakesTooLong(
        Task<ConnectionCheckResult> testConnectionTask, CancellationToken ct)
    {
        // If the delay finishes first, the shared status is reported as waiting, with
        // compatibility unknown.
        if (await Task.WhenAny(Task.Delay(MaxWaitForResponseFirstTime, ct), testConnectionTask) !=
            testConnectionTask) UpdateStatusAndNotifyIfNeeded(ConnectionState.WaitingForResponse, null, "long connection checking");
    }

    private void UpdateStatusAndNotifyIfNeeded(ConnectionState isConnected, bool? isCompatible, string context)
    {
        // Nothing is written, logged or sent while both values match what was last recorded.
        if (_lastConnectionState != isConnected || _wasCompatible != isCompatible)
        {
            _connectionStatus.IsSuiteConnected = isConnected == ConnectionState.Connected;
            _connectionStatus.IsSuiteCompatible = isCompatible;
            _logger.LogInfoForLogAnalyzer("Suite Connection Sustainer Worker - " + context + " - " + 
                                          $"isConnection on last check:{_lastConnectionState}, isConnection now: {isConnected}({_connectionStatus.IsSuiteConnected}), isCompatible:{_connectionStatus.IsSuiteCompatible}");
            // A slow very first check is recorded as Disconnected with unknown compatibility, so a
            // later Connected result still runs the synchronization tasks. From any other state,
            // WaitingForResponse is recorded as it is.
            if (_lastConnectionState == ConnectionState.NotInitialized && isConnected == ConnectionState.WaitingForResponse)
            {
                _lastConnectionState = ConnectionState.Disconnected;
                _wasCompatible = null;
            }
            else
            {
                _lastConnectionState = isConnected;
                _wasCompatible = isCompatible;
            }
            // The notifier gets a new object holding the current values, not the shared instance.
            _notifier.NotifySuiteConnectionStatus(new SuiteConnectionStatus
            {
                IsSuiteConnected = _connectionStatus.IsSuiteConnected, 
                IsSuiteCompatible = _connectionStatus.IsSuiteCompatible
            });
        }
    }

    private void PeriodicLogging(bool isConnected, bool? isCompatible)
    {
        var dateTime = _systemClock.UtcNow;
        // Logs at most once per configured interval, whether or not anything changed. The strict
        // comparison means the interval must be exceeded.
        if (dateTime - _lastLog >
            TimeSpan.FromSeconds(_softwareSuiteConfiguration.ConnectionCheckLoggingIntervalInSeconds))
        {
            _logger.LogInfoForLogAnalyzer(
                $"Suite Connection Sustainer Worker - regular log - isConnected:{isConnected}({_lastConnectionState}), isCompatible:{isCompatible}");
            _lastLog = dateTime;
        }
    }

    private async Task ProcessRepairTasksAsync(CancellationToken ct)
    {
        // Each call gets a new scope, so the task service and its scoped dependencies are disposed
        // when the method ends.
        using var scope = _serviceProvider.CreateScope();
        var establishingConnectionService = scope.ServiceProvider
            .GetRequiredService<ISuiteImportantCommunicationTaskService>();

        establishingConnectionService.SynchronizeTimeWithSuiteHost();

        await establishingConnectionService.SynchronizeMasterUrlAsync();

        ct.ThrowIfCancellationRequested();
    }

    private async Task ProcessSynchronizationTasksAsync(CancellationToken ct)
    {
        using var scope = _serviceProvider.CreateScope();
        var establishingConnectionService = scope.ServiceProvider
            .GetRequiredService<ISuiteImportantCommunicationTaskService>();

        _logger.LogInfoForLogAnalyzer("Suite Connection Sustainer Worker - starting with synchronization tasks: instrument registration, labware download.");

        await establishingConnectionService.RegisterInstrumentAsync();

        _logger.LogInfoForLogAnalyzer("Suite Connection Sustainer Worker - instrument registered.");

        // Checked between the steps, so a stop request skips the labware download. An exception
        // from registration skips it too.
        ct.ThrowIfCancellationRequested();
        
        await establishingConnectionService.SynchronizeLabwareFilesAsync();

        _logger.LogInfoForLogAnalyzer("Suite Connection Sustainer Worker - labware downloaded.");

        ct.ThrowIfCancellationRequested();
    }

    /// <summary>
    /// WaitingForResponse is written to the shared status as not connected.
    /// </summary>
    private enum ConnectionState
    {
        NotInitialized,
        Disconnected,
        WaitingForResponse,
        Connected
    }
}
