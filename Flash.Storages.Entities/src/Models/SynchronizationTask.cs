using Flash.DataModel.Database.Enums;

namespace Flash.Storages.Entities.Models;

/// <summary>
/// A task queued for synchronisation with the Suite. The parameters hold what its activity needs
/// (support package: Parameter4 = "from,to" dates; audit trail: event, value, user, plate).
/// </summary>
public class SynchronizationTask
{
    public int Id { get; set; }
    public int? FlashPlateId { get; set; }
    public FlashPlate? FlashPlate { get; set; }
    public SynchronizationActivityEnum SynchronizationActivity { get; set; }
    public SynchronizationStatusEnum SynchronizationStatus { get; set; }
    public int RunStepId { get; set; }
    public string? Path { get; set; }
    public string? Parameter1 { get; set; }
    public string? Parameter2 { get; set; }
    public string? Parameter3 { get; set; }
    public string? Parameter4 { get; set; }
    public int Counter { get; set; }
    public DateTime CreatedDate { get; set; } = DateTime.UtcNow;
    public DateTime? PurgeDate { get; set; }
}
