namespace Flash.Storages.Entities.Models;

/// <summary>
/// A plate known to the instrument, with its last saved info (JSON).
/// </summary>
public class FlashPlate
{
    public int Id { get; set; }
    public string Uuid { get; set; } = string.Empty;
    public string? Barcode { get; set; }
    public string? PlateInfo { get; set; }
    public DateTime CreatedDate { get; set; } = DateTime.UtcNow;
    public List<SynchronizationTask> SynchronizationTasks { get; set; } = new();
}
