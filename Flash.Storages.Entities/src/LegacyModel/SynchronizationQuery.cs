using Flash.DataModel.Database.Interface;
using Flash.Storages.Entities.Models;

namespace Flash.Storages.Entities.LegacyModel;

/// <inheritdoc />
public class SynchronizationQuery : ISynchronizationQuery
{
    public SynchronizationQuery(SynchronizationTask task)
    {
        Id = task.Id;
        Path = task.Path;
        SynchronizationActivityId = (int)task.SynchronizationActivity;
        SynchronizationStatusId = (int)task.SynchronizationStatus;
        PlateBarcode = task.FlashPlate?.Barcode;
        PlateUuid = task.FlashPlate?.Uuid;
        RunStepId = task.RunStepId;
    }

    public int Id { get; }
    public string Path { get; }
    public int SynchronizationActivityId { get; }
    public int SynchronizationStatusId { get; }
    public string PlateBarcode { get; }
    public string PlateUuid { get; }
    public int RunStepId { get; }
}
