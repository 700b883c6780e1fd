/*
 * Holds a red, green and blue level as unsigned 16-bit values. Levels can be scaled by a
 * clear-channel reading, compared and combined channel by channel, and measured against each other
 * with a Euclidean distance.
 */
using System.Runtime.CompilerServices;
using Talbetra.Flash.Driver.Utility;
using Newtonsoft.Json;

namespace Talbetra.Flash.Driver.Sensor
{
    public class RgbLevel
    {
        /// <summary>
        /// Used by the object initializers in the operators, Grey and Zero; a level built this way
        /// starts at zero in every channel.
        /// </summary>
        private RgbLevel()
        {
        }

        [JsonConstructor]
        public RgbLevel(
            ushort red,
            ushort green,
            ushort blue
        )
        {
            Red = red;
            Blue = blue;
            Green = green;
        }

        public RgbLevel(ushort red, ushort green, ushort blue, ushort clear)
        {
            // A zero clear reading would divide by zero, so in that case the level is left at zero
            // in all three channels.
            if (clear == 0)
            {
                return;
            }

            // Integer arithmetic scales each channel to a 255 range of the clear value and
            // truncates the result: red 100 with clear 200 gives 25500 / 200 = 127.
            int correctedRed = (red * 255) / clear;
            int correctedGreen = (green * 255) / clear;
            int correctedBlue = (blue * 255) / clear;

            Red = (ushort)correctedRed;
            Green = (ushort)correctedGreen;
            Blue = (ushort)correctedBlue;
        }

        public ushort Blue { get; private set; }

        public ushort Green { get; private set; }

        public ushort Red { get; private set; }

        /// <summary>
        /// Every channel must satisfy the comparison, so (10,5,5) and (5,10,5) are neither greater
        /// nor less than each other; the same holds for the other three operators.
        /// </summary>
        public static bool operator >(RgbLevel left, RgbLevel right)
        {
            return left.Red > right.Red
                && left.Green > right.Green
                && left.Blue > right.Blue;
        }

        public static bool operator >=(RgbLevel left, RgbLevel right)
        {
            return left.Red >= right.Red
                && left.Green >= right.Green
                && left.Blue >= right.Blue;
        }

        public static bool operator <(RgbLevel left, RgbLevel right)
        {
            return left.Red < right.Red
                && left.Green < right.Green
                && left.Blue < right.Blue;
        }

        public static bool operator <=(RgbLevel left, RgbLevel right)
        {
            return left.Red <= right.Red
                && left.Green <= right.Green
                && left.Blue <= right.Blue;
        }

        public static RgbLevel operator +(RgbLevel left, RgbLevel right)
        {
#pragma warning disable SA1110 // Closed parenthesis should not be preceded by a space
            // Convert.ToUInt16 throws OverflowException when a channel sum exceeds 65535.
            return new RgbLevel
            {
                Red = Convert.ToUInt16(left.Red + right.Red),
                Green = Convert.ToUInt16(left.Green + right.Green),
                Blue = Convert.ToUInt16(left.Blue + right.Blue)
            };
#pragma warning restore SA1110 // Closed parenthesis should not be preceded by a space
        }

        public static RgbLevel operator /(RgbLevel dividend, int divisor)
        {
            // Division is done in double, and Convert.ToUInt16 rounds halves to even, so 5 / 2
            // gives 2 and 7 / 2 gives 4. A zero divisor yields infinity or NaN, which the
            // conversion rejects with OverflowException.
            double raisedRed = (double)dividend.Red / divisor;
            double raisedGreen = (double)dividend.Green / divisor;
            double raisedBlue = (double)dividend.Blue / divisor;

#pragma warning disable SA1110 // Closed parenthesis should not be preceded by a space
            return new RgbLevel
            {
                Red = Convert.ToUInt16(raisedRed),
                Green = Convert.ToUInt16(raisedGreen),
                Blue = Convert.ToUInt16(raisedBlue)
            };
#pragma warning restore SA1110 // Closed parenthesis should not be preceded by a space
        }

        public override string ToString()
        {
            return $"red={Red} green={Green} blue={Blue}";
        }

        public static double EuclideanDistance(
            RgbLevel left,
            RgbLevel right
        )
        {
            // Example: (0,0,0) and (3,4,0) give sqrt(9 + 16 + 0) = 5.
            int x = Math.Abs(right.Red - left.Red);
            int y = Math.Abs(right.Green - left.Green);
            int z = Math.Abs(right.Blue - left.Blue);
            return Math.Sqrt(
                Math.Pow(x, 2) +
                Math.Pow(y, 2) +
                Math.Pow(z, 2));
        }

        public static RgbLevel Grey(ushort value)
        {
            return new RgbLevel
            {
                Red = value,
                Green = value,
                Blue = value
            };
        }

        public static RgbLevel Zero()
        {
            return new RgbLevel();
        }
    }
}
