// Stands in for the Talbetra.Common.Utility library, which NuGet does not serve.
using System.Globalization;

namespace Talbetra.Common.Utility
{
    public static class DataFormat
    {
        private static readonly string[] Units = { "B", "KB", "MB", "GB", "TB" };

        /// <summary>
        ///     A byte count in the largest unit that keeps it at 1 or more, e.g. "1.50 GB".
        /// </summary>
        public static string BestFit(double bytes)
        {
            var unit = 0;
            while (System.Math.Abs(bytes) >= 1024 && unit < Units.Length - 1)
            {
                bytes /= 1024;
                unit++;
            }

            return bytes.ToString("F2", CultureInfo.InvariantCulture) + " " + Units[unit];
        }
    }
}
