namespace Talbetra.Flash.Driver.Illuminator
{
    public enum IlluminatorTypes
    {
        Teldedex,
        HmiLED,
        HiPowerSimulator,
        HmiLedSimulator
    }
}
