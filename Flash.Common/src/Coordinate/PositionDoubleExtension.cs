/*
 * Rounds a position value to the given number of decimals, three by default, so 1.23456 becomes
 * 1.235.
 */
using System;

namespace Flash.Common.Coordinate
{
    public static class PositionDoubleExtension
    {
        public static double ToPrecisionOfPositionDouble(this double number, int precision = 3)
        {
            return Math.Round(number, precision);
        }
    }
}
