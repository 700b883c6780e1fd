using Flash.DataModel.Database.Enums;
using Flash.DataModel.Suite;
using Flash.Storages.Entities.Models;

namespace Flash.Storages.Entities.LegacyModel;

/// <summary>
/// An audit-trail synchronization task as the Suite upload reads it
/// (Parameter1 = event, Parameter2 = value, Parameter3 = user, Parameter4 = plate).
/// </summary>
public class FlashAuditTrailTask : IFlashAuditTrailTask
{
    private int _id;
    private readonly int _runStepId;

    public FlashAuditTrailTask(SynchronizationTask task)
    {
        _id = task.Id;
        _runStepId = task.RunStepId;
        SynchronizationAudit = Enum.Parse<SynchronizationAuditEnum>(task.Parameter1!);
        EventValue = task.Parameter2;
        UserName = task.Parameter3;
        PlateId = task.Parameter4;
        Counter = task.Counter;
        CreatedDate = new DateTimeOffset(DateTime.SpecifyKind(task.CreatedDate, DateTimeKind.Utc));
    }

    public SynchronizationActivityEnum SynchronizationActivity => SynchronizationActivityEnum.AuditTrail;
    public SynchronizationAuditEnum SynchronizationAudit { get; }
    public string EventValue { get; }
    public string UserName { get; }
    public DateTimeOffset CreatedDate { get; }
    public string PlateId { get; }
    public int Counter { get; set; }

    public string GetCreatedDateUTC(string format) => CreatedDate.UtcDateTime.ToString(format);

    public int GetId() => _id;

    public int GetRunStepId() => _runStepId;

    public string GetUuid() => PlateId;

    public void SetId(int id) => _id = id;
}
