using Flash.DataModel.RunSteps;
using Flash.DataModel.Suite;
using Flash.DataModel.Tasks;
using Flash.Storages.Entities.Bridges;
using Flash.Storages.Entities.Repositories.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Flash.UIService.Tests.Storages;

[Collection("Config")]
public class RepositoryBridgeTests
{
    [Fact]
    public async Task RunStepStartIsQueuedAsANotificationAndAPlatePostForTheSynchronizer()
    {
        using var provider = await StorageFixture.MigratedServices();
        var plate = new FlashPlateInfo { Uuid = "u-9", Barcode = "Q24-9" };

        provider.GetRequiredService<IRepositoryBridge>().NotifyRunStepStateChanged(plate,
            new ThermocycleRunStep { Index = 2, Status = TaskState.Running });

        using var scope = provider.CreateScope();
        var tasks = scope.ServiceProvider.GetRequiredService<IFlashTaskRepository>().GetAllQueuedTasksWithoutAuditTrail().ToList();
        var notification = Assert.IsAssignableFrom<IFlashNotification>(tasks[0]);
        Assert.Equal(("u-9", "Q24-9", 2), (notification.Uuid, notification.Barcode, notification.GetRunStepId()));
        Assert.Contains("CYCLING_STARTED", Newtonsoft.Json.JsonConvert.SerializeObject(notification));
        Assert.Contains("\"uuid\":\"u-9\"", Assert.IsAssignableFrom<IFlashPlateToUpload>(tasks[1]).SerializedString);
    }
}
