using Flash.DataModel.AuditTrail;

namespace Flash.Features.LowLevel.AuditTrail.Abstractions;

/// <summary>
/// Records audit-trail events; each becomes a task queued for upload to the Suite.
/// </summary>
public interface IAuditTrailService
{
    void AuditCalibration(string moduleName, string fileName, string content);

    void AuditDrawer(DrawerButtonSourceAction buttonSource, DrawerState drawerState, string drawerName);

    void AuditExperimentCanceled(string plateUuid, DateTimeOffset canceledDate);

    void AuditThermocyclerUsed(string plateUuid, string runBy, string moduleId, string serialNumber);

    void AuditLogInAction(string userName, LoginResult loginResult);

    void AuditLogOutAction(string userName, bool onUserDemand);
}
