namespace Talbetra.Flash.Driver.ThermoController
{
    public enum ThermoControllerType
    {
        Teldedex,
        Simulator
    }
}
