/*
 * The four corners of a well, listed clockwise from top left.
 */
namespace Flash.Common.Coordinate
{
    public enum WellCorner
    {
        TopLeft,
        TopRight,
        BottomRight,
        BottomLeft,

        // Names callers use for the same corners.
        TOP_LEFT = TopLeft,
        TOP_RIGHT = TopRight,
        BOT_RIGHT = BottomRight,
        BOT_LEFT = BottomLeft
    }
}
