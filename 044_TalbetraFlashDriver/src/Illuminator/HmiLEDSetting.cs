namespace Talbetra.Flash.Driver.Illuminator;

/// <summary>
/// An RGB status LED of the drawer, addressed by its group on the LED driver.
/// </summary>
public class HmiLEDSetting : IlluminatorSetting
{
    public byte GroupId { get; set; }
}
