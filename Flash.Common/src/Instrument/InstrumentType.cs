/*
 * Instrument models, written by name in the settings JSON and listed by
 * CompatibleWithInstrumentAttribute. The instrument file is found by a one-digit model name
 * (Instrument.D.P8.json); other parts of the code name the same models otherwise: a second
 * drawer is taught for Q12 and searched for TrakmaxFlash (the eight-slot P8), slots 2-4 of the
 * first drawer are taught for A12 and Q12 (the four-slot P4 and the P8).
 */
namespace Flash.Common.Instrument
{
    public enum InstrumentType
    {
        P1,
        P4,
        P8,
        Lite,
        Ultra,
        A12 = P4,
        Q12 = P8,
        TrakmaxFlash = P8
    }
}
