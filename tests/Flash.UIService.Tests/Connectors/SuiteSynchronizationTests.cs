using AuditTrail.Registrations;
using Flash.DataModel.AuditTrail;
using Flash.Feature.LowLevel.InstrumentRegistration.Registrations;
using Flash.Feature.LowLevel.SuiteSynchronization.Core.Worker;
using Flash.Feature.LowLevel.SuiteSynchronization.Registrations;
using Flash.Features.Business.InternalReporting.Registrations;
using Flash.Features.Business.LabwareFiles.Abstractions;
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
using Flash.DataModel.EventArguments;
using Flash.Infrastructure.Messaging.Abstractions;
using Flash.Infrastructure.Messaging.Abstractions.Messages;
using Flash.Infrastructure.Messaging.Registrations;
using Flash.DataModel.Suite;
using Flash.DataModel.Database.Enums;
using Flash.Storages.Entities.Models;
using Flash.Storages.Entities.Repositories.Interfaces;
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

    private ServiceProvider Synchronizer(string database)
    {
        var services = _suite.Services(more: s => s
            .ConfigureFlashEntitiesServices()
            .AddAuditTrail()
            .AddMicroplateStore()
            .AddSuiteConnectionTesting()
            .AddInstrumentRegistration()
            .AddLabwareFiles()
            .AddInternalReportingServices()
            .AddSuiteSynchronizerWorker()
            .AddMemoryCache()
            .AddMessaging()
            .AddSingleton<ISystemClock, SystemClock>()
            .AddSingleton<IDelayer, Delayer>()
            .AddTimeSynchronization()
            .AddTransient<IMasterUrlUpdater, MasterUrlUpdater>()
            .AddTransient<ISetMasterUrlRequestBuilder, SetMasterUrlRequestBuilder>()
            .AddTransient<IMasterUrlService, MasterUrlService>());
        services.GetRequiredService<ICacheService>().GetApplicationSettingsConfigJson().SQLiteSettings.ConnectionString = $"Data Source={database}";
        using var scope = services.CreateScope();
        scope.ServiceProvider.GetRequiredService<IDatabaseMigrator>().MigrateAsync().GetAwaiter().GetResult();
        services.GetRequiredService<ISuiteConnectionWorkerService>().DoTest(CancellationToken.None).GetAwaiter().GetResult();
        return services;
    }

    [Fact]
    public async Task QueuedNotificationAndAuditEventAreSentBySynchronizer()
    {
        var database = Path.Combine(Path.GetTempPath(), $"flash-sync-{Guid.NewGuid():N}.db");
        using var services = Synchronizer(database);
        try
        {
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

    /// <summary>The last image of a run step that cannot be sent (its file is gone) is given up, and the transfer is
    /// notified as completed with that one image unsent.</summary>
    [Fact]
    public async Task LastImageGivenUpCompletesTheTransfer()
    {
        var database = Path.Combine(Path.GetTempPath(), $"flash-sync-{Guid.NewGuid():N}.db");
        using var services = Synchronizer(database);
        services.GetRequiredService<IMicroplateReferenceRepositoryUpdater>().UpdateFromFiles(); // as at start-up
        try
        {
            using (var scope = services.CreateScope())
            {
                var plateId = await scope.ServiceProvider.GetRequiredService<IFlashPlateRepository>().SavePlateAsync(
                    new FlashPlateInfo { Uuid = "5eed0001-0000-1000-8000-000000000001", Barcode = "Q24000123" });
                await scope.ServiceProvider.GetRequiredService<ISynchronizationTaskRepository>().CreateAsync(new SynchronizationTask
                {
                    FlashPlateId = plateId, SynchronizationActivity = SynchronizationActivityEnum.ImageTransfer,
                    SynchronizationStatus = SynchronizationStatusEnum.Queued, RunStepId = 2,
                    Path = Path.ChangeExtension(database, ".zip"), Parameter1 = "03.zip", Parameter2 = "3", Parameter3 = "1"
                });
            }

            await services.GetRequiredService<SuiteSynchronizerWorker>().RunOnceAsync(CancellationToken.None);

            using (var scope = services.CreateScope())
            {
                var tasks = await scope.ServiceProvider.GetRequiredService<ISynchronizationTaskRepository>().GetUnpurgedTasksAsync();
                Assert.Contains(tasks, t => t.SynchronizationActivity == SynchronizationActivityEnum.Notification
                    && t.Parameter1 == NotificationStatus.IMAGE_TRANSFER_COMPLETED.ToString() && t.Parameter2 == "1");
            }
        }
        finally
        {
            SqliteConnection.ClearAllPools();
            File.Delete(database);
        }
    }

    /// <summary>A well's captured images, as ImagingCommand announces them, are zipped and queued by the handler
    /// (Path = the well's zip, Parameter1 = canonical path, Parameter2 = position) and sent by the synchronizer.</summary>
    [Fact]
    public async Task CapturedWellIsUploadedBySynchronizer()
    {
        var database = Path.Combine(Path.GetTempPath(), $"flash-sync-{Guid.NewGuid():N}.db");
        var well = Path.Combine(Path.ChangeExtension(database, null), "5eed0001-0000-1000-8000-000000000001", "2-Imaging", "03");
        Directory.CreateDirectory(well);
        File.WriteAllBytes(Path.Combine(well, "A_FAM.png"), [0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A]);

        using var services = Synchronizer(database);
        services.GetRequiredService<IMicroplateReferenceRepositoryUpdater>().UpdateFromFiles(); // as at start-up
        try
        {
            using (var scope = services.CreateScope())
            {
                await scope.ServiceProvider.GetRequiredService<IFlashPlateRepository>().SavePlateAsync(
                    new FlashPlateInfo { Uuid = "5eed0001-0000-1000-8000-000000000001", Barcode = "Q24000123" });
            }

            services.GetRequiredService<IMessageBus>().Publish(new ImageCapturedMessage<ImageCapturedData>(
                new ImageCapturedData(well, "Q24000123", "5eed0001-0000-1000-8000-000000000001", 2, 3)));
            await services.GetRequiredService<SuiteSynchronizerWorker>().RunOnceAsync(CancellationToken.None);

            var image = Assert.Single(_suite.Received()["images"]!, i => (string)i["uuid"] == "5eed0001-0000-1000-8000-000000000001");
            Assert.Equal(("2", "3", "5eed0001-0000-1000-8000-000000000001/2-Imaging/03.zip"), ((string)image["runStepId"], (string)image["position"], (string)image["cannonicalPath"]));
            Assert.Contains("03/A_FAM.png", image["entries"]!.Values<string>());
        }
        finally
        {
            SqliteConnection.ClearAllPools();
            File.Delete(database);
            Directory.Delete(Path.ChangeExtension(database, null), true);
        }
    }
}
