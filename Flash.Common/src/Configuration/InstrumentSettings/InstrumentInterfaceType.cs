/*
 * Interface choice; FakeInstrumentFunction makes GetSerialNumber build a serial from the machine
 * name.
 */
namespace Flash.Common.Configuration.InstrumentSettings
{
    public enum InstrumentInterfaceType
    {
        LinuxCanOpen,
        FakeInstrumentFunction,
        Simulation
    }
}
