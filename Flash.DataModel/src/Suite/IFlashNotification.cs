namespace Flash.DataModel.Suite;

/// <summary>
/// A plate notification queued for the Suite.
/// </summary>
public interface IFlashNotification : IFlashTaskParam
{
    string Uuid { get; }
    string Barcode { get; }
    string CreationDate { get; set; }
}
