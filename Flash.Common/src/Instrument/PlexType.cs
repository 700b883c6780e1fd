/*
 * The values equal the plex count, so the settings JSON holds 2 or 5 for these.
 */
namespace Flash.Common.Instrument
{
    public enum PlexType
    {
        Plex2 = 2,
        Plex5 = 5,

        // Names callers use for the same plex counts.
        DualPlex = Plex2,
        FivePlex = Plex5
    }
}
