using Flash.DataModel.Database.Enums;
using Flash.DataModel.Suite;
using Flash.Storages.Entities.Exceptions;
using Flash.Storages.Entities.Models;
using Flash.Storages.Entities.Repositories.Interfaces;
using Flash.Storages.Entities.Services.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Flash.UIService.Tests.Storages;

[Collection("Config")]
public class DatabaseTests
{
    [Fact]
    public async Task DatabaseIsCreatedFromNothingAndMigratedAgainWithoutLoss()
    {
        StorageFixture.DeleteDatabase();
        foreach (var run in new[] { 1, 2 })
        {
            using var provider = StorageFixture.Services();
            using var scope = provider.CreateScope();
            await scope.ServiceProvider.GetRequiredService<IDatabaseMigrator>().MigrateAsync();
            await scope.ServiceProvider.GetRequiredService<IDatabaseConfigurator>().ConfigureAsync();
            var plates = scope.ServiceProvider.GetRequiredService<IFlashPlateRepository>();
            var tasks = scope.ServiceProvider.GetRequiredService<ISynchronizationTaskRepository>();

            if (run == 1)
            {
                var plateId = await plates.SavePlateAsync(new FlashPlateInfo { Uuid = "u-1", Barcode = "Q24-1" });
                await tasks.CreateAsync(new SynchronizationTask
                {
                    FlashPlateId = plateId, SynchronizationActivity = SynchronizationActivityEnum.LockPlate,
                    SynchronizationStatus = SynchronizationStatusEnum.Queued
                });
                Assert.True(File.Exists(Path.Combine(AppContext.BaseDirectory, "Database", "Flash.db")));
            }
            else
            {
                Assert.NotNull(await plates.GetFlashPlateId("u-1"));
                Assert.True(tasks.HasPlateUnlockOrQueuedTasks("u-1"));
            }
        }
    }

    [Fact]
    public async Task StateOfAnUnknownTaskIsRefused()
    {
        using var provider = await StorageFixture.MigratedServices();
        using var scope = provider.CreateScope();
        var tasks = scope.ServiceProvider.GetRequiredService<ISynchronizationTaskRepository>();

        await Assert.ThrowsAsync<SynchronizationTaskChangeStateException>(
            () => tasks.ChangeStateAsync(42, SynchronizationStatusEnum.TransferredToServer));
    }

    [Fact]
    public async Task CounterUpdateReturnsTheCountBefore()
    {
        using var provider = await StorageFixture.MigratedServices();
        using var scope = provider.CreateScope();
        var tasks = scope.ServiceProvider.GetRequiredService<ISynchronizationTaskRepository>();
        var task = await tasks.CreateAsync(new SynchronizationTask { SynchronizationActivity = SynchronizationActivityEnum.RegisterInstrument });

        Assert.Equal(0, await tasks.UpdateCounterAsync(task.Id));
        Assert.Equal(1, await tasks.UpdateCounterAsync(task.Id));
    }

    [Fact]
    public async Task OnlyAQueuedUnlockDoesNotHoldThePlate()
    {
        using var provider = await StorageFixture.MigratedServices();
        using var scope = provider.CreateScope();
        var plateId = await scope.ServiceProvider.GetRequiredService<IFlashPlateRepository>()
            .SavePlateAsync(new FlashPlateInfo { Uuid = "u-2" });
        var tasks = scope.ServiceProvider.GetRequiredService<ISynchronizationTaskRepository>();
        Task Queue(SynchronizationActivityEnum activity) => tasks.CreateAsync(new SynchronizationTask
        {
            FlashPlateId = plateId, SynchronizationActivity = activity, SynchronizationStatus = SynchronizationStatusEnum.Queued
        });

        await Queue(SynchronizationActivityEnum.UnlockPlate);
        Assert.False(await tasks.AnyTasksBesideUnlockLeftInQueueAsync("u-2"));

        await Queue(SynchronizationActivityEnum.Notification);
        Assert.True(await tasks.AnyTasksBesideUnlockLeftInQueueAsync("u-2"));
    }
}
