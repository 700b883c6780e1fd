/*
 * Instrument models, written by name in the settings JSON and listed by
 * CompatibleWithInstrumentAttribute.
 */
namespace Flash.Common.Instrument
{
    public enum InstrumentType
    {
        P1,
        P4,
        P8,
        A12,
        Lite,
        Q12,
        TrakmaxFlash,
        Ultra
    }
}
