using Flash.DataModel.Database.Enums;
using Flash.DataModel.Suite;
using Flash.Storages.Entities.Models;
using Newtonsoft.Json;

namespace Flash.Storages.Entities.LegacyModel;

/// <summary>
/// A synchronization task row as the task the synchronizer runs (its plate read from the row's plate).
/// </summary>
public abstract class FlashTaskParamBase : IFlashTaskParam, IFlashTaskAction
{
    private int _id;
    private readonly int _runStepId;
    private readonly DateTime _createdDate;
    private readonly string _uuid;

    protected FlashTaskParamBase(SynchronizationTask task)
    {
        _id = task.Id;
        _runStepId = task.RunStepId;
        _createdDate = DateTime.SpecifyKind(task.CreatedDate, DateTimeKind.Utc);
        _uuid = task.FlashPlate?.Uuid;
        PlateBarcode = task.FlashPlate?.Barcode;
        SynchronizationActivity = task.SynchronizationActivity;
        Counter = task.Counter;
    }

    [JsonIgnore]
    public SynchronizationActivityEnum SynchronizationActivity { get; }

    [JsonIgnore]
    public int Counter { get; set; }

    [JsonIgnore]
    public Action OnRetryTask { get; set; }

    [JsonIgnore]
    public Action OnCancelTask { get; set; }

    [JsonIgnore]
    protected string PlateBarcode { get; }

    [JsonIgnore]
    protected DateTime CreatedDateUtc => _createdDate;

    public string GetCreatedDateUTC(string format) => _createdDate.ToString(format);

    public int GetId() => _id;

    public int GetRunStepId() => _runStepId;

    public virtual string GetUuid() => _uuid;

    public void SetId(int id) => _id = id;

    public override string ToString() => $"{GetType().Name} {_id} ({SynchronizationActivity})";
}
