/*
 * Converts between DeviceType and eDevice values in both directions by matching member names
 * through one generic helper, which turns parse failures into an ArgumentException naming both
 * enum types and the value.
 */
using System;
using Flash.Common.Configuration.Device;
using InstrumentInterface;

namespace Talbetra.Flash.Driver
{
    public static class DeviceTypeHelper
    {
        public static eDevice ToDeviceType(this DeviceType source) => Parse<DeviceType, eDevice>(source);

        public static DeviceType ToEDevice(eDevice source) => Parse<eDevice, DeviceType>(source);

        /// <summary>
        /// Formats the source with ToString and parses that text as a member name of TOut, so the
        /// two enums must share member names; their numeric values need not match.
        /// </summary>
        private static TOut Parse<TIn, TOut>(TIn source)
        {
            try
            {
                return (TOut) Enum.Parse(typeof(TOut), source!.ToString()!);
            }
            catch (Exception e) when (e is ArgumentException or OverflowException)
            {
                // Rethrows with the original as inner exception, so callers get one exception type
                // for both the unknown-name and overflow cases.
                throw new ArgumentException($"Parse from {typeof(TIn)} to {typeof(TOut)} failed, value: '{source}'",
                    e);
            }
        }
    }
}
