using AuditTrail.Registrations;
using Flash.DataModel.AuditTrail;
using Flash.DataModel.Database.Enums;
using Flash.Features.LowLevel.AuditTrail.Abstractions;
using Flash.Storages.Entities.Repositories.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Flash.UIService.Tests.Storages;

[Collection("Config")]
public class AuditTrailTests
{
    [Fact]
    public async Task EventIsRecordedAndListedAsATaskToUpload()
    {
        using var provider = await StorageFixture.MigratedServices(s => s.AddAuditTrail());

        provider.GetRequiredService<IAuditTrailService>().AuditLogInAction("alice", LoginResult.Success);

        using var scope = provider.CreateScope();
        var task = Assert.Single(scope.ServiceProvider.GetRequiredService<IFlashTaskRepository>().GetAllQueuedAuditTrailTasks());
        Assert.Equal(SynchronizationAuditEnum.LogInSuccessAction, task.SynchronizationAudit);
        Assert.Equal("alice", task.UserName);
        Assert.Equal("ACCESS_GRANTED", task.EventValue);
    }

    [Fact]
    public async Task RefusedLogInIsAFailedLogInAndTransferredTasksAreNoLongerListed()
    {
        using var provider = await StorageFixture.MigratedServices(s => s.AddAuditTrail());
        var auditTrail = provider.GetRequiredService<IAuditTrailService>();
        using var scope = provider.CreateScope();
        var flashTasks = scope.ServiceProvider.GetRequiredService<IFlashTaskRepository>();

        auditTrail.AuditLogInAction("bob", LoginResult.PasswordExpired);
        var task = Assert.Single(flashTasks.GetAllQueuedAuditTrailTasks());
        Assert.Equal(SynchronizationAuditEnum.LogInUserFailedAction, task.SynchronizationAudit);

        await scope.ServiceProvider.GetRequiredService<ISynchronizationTaskRepository>()
            .ChangeStateAsync(task.GetId(), SynchronizationStatusEnum.TransferredToServer);
        Assert.Empty(flashTasks.GetAllQueuedAuditTrailTasks());
    }

    [Fact]
    public void EventIsNotThrownWhenTheDatabaseIsMissing()
    {
        StorageFixture.DeleteDatabase();
        using var provider = StorageFixture.Services(s => s.AddAuditTrail());

        provider.GetRequiredService<IAuditTrailService>().AuditDrawer(DrawerButtonSourceAction.UiAction, DrawerState.Open, "Drawer0");
    }
}
