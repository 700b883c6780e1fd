using System;
using Flash.DataModel.Database.Enums;

namespace Flash.DataModel.Suite;

/// <summary>
/// An audit trail event queued for the Suite.
/// </summary>
public interface IFlashAuditTrailTask : IFlashTaskParam
{
    SynchronizationAuditEnum SynchronizationAudit { get; }
    string EventValue { get; }
    string UserName { get; }
    DateTimeOffset CreatedDate { get; }
    string PlateId { get; }
}
