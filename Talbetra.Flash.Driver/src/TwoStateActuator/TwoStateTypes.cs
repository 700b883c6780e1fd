namespace Talbetra.Flash.Driver.TwoStateActuator
{
    public enum TwoStateTypes
    {
        Teldedex,
        Simulator
    }
}
