using Flash.DataModel.Suite;
using Flash.Storages.Entities.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Flash.Storages.Entities.LegacyModel;

/// <summary>
/// A plate notification (Parameter1 = status, Parameter2 = images not transferred).
/// </summary>
public class FlashNotification : FlashTaskParamBase, IFlashNotification
{
    public FlashNotification(SynchronizationTask task) : base(task)
    {
        Status = Enum.Parse<NotificationStatus>(task.Parameter1!);
        NotTransferredImages = int.TryParse(task.Parameter2, out var count) ? count : null;
        CreationDate = CreatedDateUtc.ToString("O");
        RunStepIndex = task.RunStepId >= 0 ? task.RunStepId : null;
    }

    [JsonProperty("uuid")]
    public string Uuid => GetUuid();

    [JsonProperty("barcode")]
    public string Barcode => PlateBarcode;

    [JsonProperty("status")]
    [JsonConverter(typeof(StringEnumConverter))]
    public NotificationStatus Status { get; }

    [JsonProperty("runStepIndex", NullValueHandling = NullValueHandling.Ignore)]
    public int? RunStepIndex { get; }

    [JsonProperty("notTransferredImages", NullValueHandling = NullValueHandling.Ignore)]
    public int? NotTransferredImages { get; }

    [JsonProperty("creationDate")]
    public string CreationDate { get; set; }

    [JsonIgnore]
    public bool IsCompleted => Status is NotificationStatus.IMAGE_TRANSFER_COMPLETED or NotificationStatus.RUN_COMPLETED;
}
