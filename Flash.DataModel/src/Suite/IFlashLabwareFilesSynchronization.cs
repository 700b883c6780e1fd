namespace Flash.DataModel.Suite;

/// <summary>
/// The download of the labware files from the Suite.
/// </summary>
public interface IFlashLabwareFilesSynchronization : IFlashTaskParam
{
}
