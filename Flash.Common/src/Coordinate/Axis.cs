/*
 * Motion axes with fixed numeric values 0 to 3, so casts and stored numbers stay stable even if
 * the members are reordered.
 */
namespace Flash.Common.Coordinate
{
    /// <summary>
    ///     Linear axes designation.
    /// </summary>
    public enum Axis
    {
        X = 0, // moving the XY head laterally
        Y = 1, // moving the XY head vertically
        Z = 2, // moving the microchip nest
        R = 3, // rotating the microchip nest
        Theta = 4, // rotating the arm
        X1 = 5,
        X2 = 6,
        Roller0 = 7
    }
}
