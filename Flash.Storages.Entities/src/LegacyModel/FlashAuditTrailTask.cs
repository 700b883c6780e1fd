using Flash.DataModel.Database.Enums;
using Flash.DataModel.Suite;
using Flash.Storages.Entities.Models;

namespace Flash.Storages.Entities.LegacyModel;

/// <summary>
/// An audit-trail event (Parameter1 = event, Parameter2 = value, Parameter3 = user, Parameter4 = plate).
/// </summary>
public class FlashAuditTrailTask : FlashTaskParamBase, IFlashAuditTrailTask
{
    public FlashAuditTrailTask(SynchronizationTask task) : base(task)
    {
        SynchronizationAudit = Enum.Parse<SynchronizationAuditEnum>(task.Parameter1!);
        EventValue = task.Parameter2;
        UserName = task.Parameter3;
        PlateId = task.Parameter4;
        CreatedDate = new DateTimeOffset(CreatedDateUtc);
    }

    public SynchronizationAuditEnum SynchronizationAudit { get; }
    public string EventValue { get; }
    public string UserName { get; }
    public DateTimeOffset CreatedDate { get; }
    public string PlateId { get; }

    public override string GetUuid() => PlateId;
}
