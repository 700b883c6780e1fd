using Flash.Configuration.Extensions;
using Flash.DataModel.AuditTrail;
using Flash.DataModel.Database.Enums;
using Flash.Features.LowLevel.AuditTrail.Abstractions;
using Flash.Storages.Entities.Models;
using Flash.Storages.Entities.Repositories.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using Talbetra.Flash.Common.Logger;

namespace Flash.Features.LowLevel.AuditTrail;

/// <summary>
/// Writes each event as a queued audit-trail synchronization task
/// (Parameter1 = event, Parameter2 = value, Parameter3 = user, Parameter4 = plate).
/// </summary>
public class AuditTrailService : IAuditTrailService
{
    private readonly IServiceScopeFactory _scopeFactory;
    private readonly ICSWLogger _logger;

    public AuditTrailService(IServiceScopeFactory scopeFactory, ICSWLogger logger)
    {
        _scopeFactory = scopeFactory;
        _logger = logger;
    }

    public void AuditCalibration(string moduleName, string fileName, string content) =>
        Record(SynchronizationAuditEnum.Calibration, $"{moduleName}; {fileName}; {content}");

    public void AuditDrawer(DrawerButtonSourceAction buttonSource, DrawerState drawerState, string drawerName) =>
        Record(SynchronizationAuditEnum.Drawer,
            $"{drawerName} {drawerState.GetDescription()} by {buttonSource.GetDescription()}");

    public void AuditExperimentCanceled(string plateUuid, DateTimeOffset canceledDate) =>
        Record(SynchronizationAuditEnum.ExperimentCanceled, plateUuid, plateUuid: plateUuid, date: canceledDate);

    public void AuditThermocyclerUsed(string plateUuid, string runBy, string moduleId, string serialNumber) =>
        Record(SynchronizationAuditEnum.ThermocyclerUsed, $"Thermocycler {moduleId}, serial number {serialNumber}",
            runBy, plateUuid);

    public void AuditLogInAction(string userName, LoginResult loginResult) =>
        Record(loginResult == LoginResult.Success
                ? SynchronizationAuditEnum.LogInSuccessAction
                : SynchronizationAuditEnum.LogInUserFailedAction,
            loginResult.GetDescription(), userName);

    public void AuditLogOutAction(string userName, bool onUserDemand) =>
        Record(onUserDemand ? SynchronizationAuditEnum.UserLogOffAction : SynchronizationAuditEnum.AutoLogOffAction,
            userName, userName);

    private void Record(SynchronizationAuditEnum auditEvent, string eventValue, string? userName = null,
        string? plateUuid = null, DateTimeOffset? date = null)
    {
        try
        {
            using var scope = _scopeFactory.CreateScope();
            var repository = scope.ServiceProvider.GetRequiredService<ISynchronizationTaskRepository>();
            repository.CreateAsync(new SynchronizationTask
            {
                SynchronizationActivity = SynchronizationActivityEnum.AuditTrail,
                SynchronizationStatus = SynchronizationStatusEnum.Queued,
                RunStepId = -1,
                Parameter1 = ((int)auditEvent).ToString(),
                Parameter2 = eventValue,
                Parameter3 = userName,
                Parameter4 = plateUuid,
                CreatedDate = (date ?? DateTimeOffset.UtcNow).UtcDateTime
            }).GetAwaiter().GetResult();
        }
        catch (Exception e)
        {
            _logger.LogError($"Audit-trail event {auditEvent} not recorded", e);
        }
    }
}
