namespace Talbetra.Flash.Driver.PressureMotor
{
    public enum PressureMotorTypes
    {
        Teldedex,
        Simulator
    }
}
