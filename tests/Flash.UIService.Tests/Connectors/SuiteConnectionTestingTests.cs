using System.Text.RegularExpressions;
using Flash.Features.LowLevel.SuiteConnectionTesting.Abstractions;
using Flash.Features.LowLevel.SuiteConnectionTesting.Registrations;
using Flash.Features.LowLevel.TimeSynchronization.Abstractions;
using Flash.Features.LowLevel.TimeSynchronization.Registrations;
using Flash.NorvoLio.Client.Services;
using Flash.NorvoLio.Client.Services.Interfaces;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Flash.Utils.Time;
using Microsoft.Extensions.DependencyInjection;
using Talbetra.Flash.Common.Logger;
using Xunit;

namespace Flash.UIService.Tests.Connectors;

/// <summary>
/// The connection sustainer's round (033) against the Suite stand-in.
/// </summary>
[Collection(SuiteCollection.Name)]
public class SuiteConnectionTestingTests
{
    private readonly SuiteFixture _suite;

    public SuiteConnectionTestingTests(SuiteFixture suite) => _suite = suite;

    [Fact]
    public async Task ConnectedSuiteIsSeenAndLostWhenItStops()
    {
        var tasks = new RecordedTasks();
        using var services = _suite.Services(more: s => s
            .AddSuiteConnectionTesting()
            .AddMemoryCache()
            .AddSingleton<ISystemClock, SystemClock>()
            .AddTransient<IMasterUrlService, MasterUrlService>()
            .AddSingleton<ISuiteImportantCommunicationTaskService>(tasks));
        var worker = services.GetRequiredService<ISuiteConnectionWorkerService>();
        var status = services.GetRequiredService<ISuiteConnectionStatusService>();

        await worker.DoTest(CancellationToken.None);
        var connected = status.IsConnected;
        _suite.StopSuite();
        try
        {
            await worker.DoTest(CancellationToken.None);
        }
        finally
        {
            _suite.StartSuite();
        }

        Assert.True(connected);
        Assert.False(status.IsConnected);
        Assert.Equal(new[] { "register", "labware" }, tasks.Done);
    }

    [Fact]
    public void SuiteHostTimeIsRead()
    {
        var log = Maintenance.Recorder<ICSWLogger>.Create();
        using var services = _suite.Services(more: s => s.AddTimeSynchronization().AddSingleton(log.Service));
        services.GetRequiredService<ICacheService>().GetApplicationSettingsConfigJson().SoftwareSuite.Synchronization.TimeSynchronizationPort = _suite.TimePort;

        services.GetRequiredService<ITimeSynchronizationHelper>().SynchronizeTimeWithSuite();

        var logged = (string)Assert.Single(log.Recorder.Calls).Args[0];
        var offset = Regex.Match(logged, @"^Suite host time \S+, instrument clock offset (-?\d+) ms\.$");
        Assert.True(offset.Success, logged);
        Assert.InRange(int.Parse(offset.Groups[1].Value), -1000, 1000);
    }

    // Stands in for the synchronization-task part (store-backed), recording what the worker asks for.
    private class RecordedTasks : ISuiteImportantCommunicationTaskService
    {
        public List<string> Done { get; } = new();
        public void SynchronizeTimeWithSuiteHost() => Done.Add("time");
        public Task SynchronizeMasterUrlAsync() => Task.CompletedTask;
        public Task RegisterInstrumentAsync() { Done.Add("register"); return Task.CompletedTask; }
        public Task SynchronizeLabwareFilesAsync() { Done.Add("labware"); return Task.CompletedTask; }
        public Task CreateMissingPlateExperimentSynchronizationTaskAsync(bool trySendToSuiteImmediately) => Task.CompletedTask;
    }
}
