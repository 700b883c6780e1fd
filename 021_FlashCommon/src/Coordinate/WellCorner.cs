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
        BottomLeft
    }
}
