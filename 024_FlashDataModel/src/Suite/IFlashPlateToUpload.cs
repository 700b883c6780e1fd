namespace Flash.DataModel.Suite;

/// <summary>
/// A plate (its JSON) to post to the Suite.
/// </summary>
public interface IFlashPlateToUpload : IFlashTaskParam
{
    string SerializedString { get; }
}
