/*
 * Chooses the serial number to report: the configured one for real hardware, or, for the fake
 * interface, one built from the machine name.
 */
using System;
using System.Text.RegularExpressions;

namespace Flash.Common.Configuration.InstrumentSettings
{
    public static class InstrumentSettingsJsonExtensions
    {
        public static string GetSerialNumber(this InstrumentSettingsJson instrumentSettingsJson)
        {
            return instrumentSettingsJson.InstrumentInterface == InstrumentInterfaceType.FakeInstrumentFunction
                ? GetFakeInstrumentSerialNumber()
                : instrumentSettingsJson.SerialNumber;
        }

        private static string GetFakeInstrumentSerialNumber()
        {
            // Strips non-ASCII characters and then whitespace, so a machine name of "LAB PC 01"
            // becomes "LABPC01" and is then cut to "LABPC0".
            string fakeSerialNumber = Regex.Replace(Environment.MachineName, @"[^\u0000-\u007F]+", string.Empty);
            fakeSerialNumber = Regex.Replace(fakeSerialNumber, @"\s+", string.Empty);

            // Math.Min keeps Substring in range for names shorter than six characters, and an
            // empty name yields just the fixed prefix.
            string serialPadding = fakeSerialNumber.Substring(0, Math.Min(fakeSerialNumber.Length, 6));

            return "qiacuity-flash-" + serialPadding;
        }
    }
}
