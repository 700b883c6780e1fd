namespace Talbetra.Flash.Driver.Illuminator;

public enum IlluminatorTypes
{
    Teldedex,
    HmiLED,
    HmiLedSimulator,
    HiPowerSimulator,
}
