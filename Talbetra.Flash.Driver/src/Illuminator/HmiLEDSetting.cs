namespace Talbetra.Flash.Driver.Illuminator
{
    /// <summary>
    ///     Settings of a drawer's HMI LED; Slot is the drawer slot it shows.
    /// </summary>
    public class HmiLEDSetting : IlluminatorSetting
    {
        public int Slot { get; set; }
    }
}
