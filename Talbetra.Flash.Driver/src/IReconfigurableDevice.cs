namespace Talbetra.Flash.Driver;

/// <summary>
/// A device whose setting can be read and replaced at run time.
/// </summary>
public interface IReconfigurableDevice<TSetting>
{
    TSetting GetSetting();

    void Reconfigure(TSetting setting);
}
