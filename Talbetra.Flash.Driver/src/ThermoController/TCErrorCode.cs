namespace Talbetra.Flash.Driver.ThermoController;

public enum TCErrorCode
{
    HeatUpTimeout,
    TemperatureUnstable,
    HeatingOrCoolingRateExceeded,
    OvershootingErrorOccurred,
    BoardWaterDensityLowError,
}
