namespace Flash.DataModel.Suite;

/// <summary>
/// The registration of the instrument in the Suite.
/// </summary>
public interface IFlashRegisterInstrument : IFlashTaskParam
{
}
