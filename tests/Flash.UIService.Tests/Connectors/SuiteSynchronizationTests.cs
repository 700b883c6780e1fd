using AuditTrail.Registrations;
using Flash.DataModel.AuditTrail;
using Flash.Feature.LowLevel.InstrumentRegistration.Registrations;
using Flash.Feature.LowLevel.SuiteSynchronization.Core.Worker;
using Flash.Feature.LowLevel.SuiteSynchronization.Registrations;
using Flash.Features.Business.InternalReporting.Registrations;
using Flash.Features.Business.LabwareFiles.Registrations;
using Flash.Features.LowLevel.AuditTrail.Abstractions;
using Flash.Features.LowLevel.SuiteConnectionTesting.Abstractions;
using Flash.Features.LowLevel.SuiteConnectionTesting.Registrations;
using Flash.Features.LowLevel.TimeSynchronization.Registrations;
using Flash.NorvoLio.Client.Builders;
using Flash.NorvoLio.Client.Services;
using Flash.NorvoLio.Client.Services.Interfaces;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Flash.Storages.Entities.Bridges;
using Flash.Storages.Entities.Configuration;
using Flash.Storages.Entities.Services.Interfaces;
using Flash.Storages.Registrations;
using Flash.Utils.Time;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Flash.UIService.Tests.Connectors;

/// <summary>
/// Queued synchronization tasks (own database file) sent by the activity synchronizer (026) to the Suite stand-in.
/// </summary>
[Collection(SuiteCollection.Name)]
public class SuiteSynchronizationTests
{
    private readonly SuiteFixture _suite;

    public SuiteSynchronizationTests(SuiteFixture suite) => _suite = suite;

    [Fact]
    public async Task QueuedNotificationAndAuditEventAreSentBySynchronizer()
    {
        var database = Path.Combine(Path.GetTempPath(), $"flash-sync-{Guid.NewGuid():N}.db");
        using var services = _suite.Services(more: s => s
            .ConfigureFlashEntitiesServices()
            .AddAuditTrail()
            .AddMicroplateStore()
            .AddSuiteConnectionTesting()
            .AddInstrumentRegistration()
            .AddLabwareFiles()
            .AddInternalReportingServices()
            .AddSuiteSynchronizerWorker()
            .AddMemoryCache()
            .AddSingleton<ISystemClock, SystemClock>()
            .AddSingleton<IDelayer, Delayer>()
            .AddTimeSynchronization()
            .AddTransient<IMasterUrlUpdater, MasterUrlUpdater>()
            .AddTransient<ISetMasterUrlRequestBuilder, SetSetMasterUrlRequestBuilder>()
            .AddTransient<IMasterUrlService, MasterUrlService>());
        services.GetRequiredService<ICacheService>().GetApplicationSettingsConfigJson().SQLiteSettings.ConnectionString = $"Data Source={database}";
        try
        {
            using (var scope = services.CreateScope())
            {
                await scope.ServiceProvider.GetRequiredService<IDatabaseMigrator>().MigrateAsync();
            }

            await services.GetRequiredService<ISuiteConnectionWorkerService>().DoTest(CancellationToken.None);
            services.GetRequiredService<IAuditTrailService>().AuditLogInAction("TestUserAdmin", LoginResult.Success);
            await services.GetRequiredService<IRepositoryBridge>().NotifyImageTransferStateAsync("SEED-PLATE-0001",
                "5eed0001-0000-1000-8000-000000000001", 2, false, 3);

            await services.GetRequiredService<SuiteSynchronizerWorker>().RunOnceAsync(CancellationToken.None);

            var received = _suite.Received();
            Assert.Contains(received["auditEvents"]!, e => (string)e["userName"] == "TestUserAdmin");
            Assert.Contains(received["notifications"]!, n => (string)n["uuid"] == "5eed0001-0000-1000-8000-000000000001");
            Assert.NotEmpty(received["registrations"]!);
        }
        finally
        {
            SqliteConnection.ClearAllPools();
            File.Delete(database);
        }
    }
}
