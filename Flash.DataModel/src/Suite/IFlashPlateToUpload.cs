namespace Flash.DataModel.Suite;

/// <summary>
/// A plate (serialised FlashPlateInfo) queued for upload to the Suite.
/// </summary>
public interface IFlashPlateToUpload : IFlashTaskParam
{
    string SerializedString { get; }
}
