namespace Talbetra.Flash.Driver.Motor
{
    public enum MotorTypes
    {
        Teldedex,
        Simulator
    }
}
