namespace Talbetra.Flash.Driver;

/// <summary>
/// A device of the instrument that is initialized before use and shut down at the end.
/// </summary>
public interface IDevice
{
    void Initialize();

    void Shutdown();
}
