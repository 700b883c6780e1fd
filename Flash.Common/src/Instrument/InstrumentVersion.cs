/*
 * The settings JSON stores these by name and falls back to D when the key is absent.
 */
namespace Flash.Common.Instrument
{
    /// <summary>
    ///     The version letter of the instrument
    /// </summary>
    public enum InstrumentVersion
    {
        C,
        D,
        E
    }
}
