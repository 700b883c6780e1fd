/*
 * Bit flags that choose the log rollover triggers. All equals 3, the same as Memory | Time,
 * because the bits don't overlap.
 */
using System;

namespace Ralsatra.CommonInterfaces.NorvoLio.Entities.Enums
{
    [Flags]
    public enum LogRolloverPolicyFlags
    {
        None = 0, // No rollover triggers
        Memory = 1, // Rollover when the file exceeds a specified size
        Time = 2, // Rollover on scheduled rollover interval specified

        All = Memory + Time // Rollover if either one of the log policies exceeds
    }
}
