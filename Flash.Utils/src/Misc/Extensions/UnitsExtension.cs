/*
 * Converts byte counts to fractional gigabytes or megabytes in 1024-based units, and whole GB or
 * MB counts back to bytes.
 */
using System;

namespace Flash.Utils.Misc.Extensions
{
    public static class UnitsExtension
    {
        const double SIZE_OF_GB = 1024.0d * 1024.0 * 1024.0;
        const double SIZE_OF_MB = 1024.0d * 1024.0;


        const int BYTES_PER_MB = 1024 * 1024;
        const int BYTES_PER_GB = 1024 * 1024 * 1024;

        public static double BytesToGb(this long val) => val / SIZE_OF_GB;

        public static double BytesToMb(this long val) => val / SIZE_OF_MB;
        /// <summary>
        /// Widening to long before multiplying keeps large values from overflowing int: 3 gives
        /// 3221225472.
        /// </summary>
        public static long GbToBytes(this int val) => val * (Int64)BYTES_PER_GB;

        public static long MbToBytes(this int val) => val * (Int64)BYTES_PER_MB;
    }
}
