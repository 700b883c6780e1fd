/*
 * Marks a field, such as an enum member, with the instrument types it works with. At least one
 * type is required, and an empty list throws ArgumentNullException.
 */
using System;
using System.Linq;

namespace Flash.Common.Instrument
{
    [AttributeUsage(AttributeTargets.Field)]
    public class CompatibleWithInstrumentAttribute : Attribute
    {
        public CompatibleWithInstrumentAttribute(params InstrumentType[] instrumentTypes)
        {
            if (!instrumentTypes.Any())
            {
                throw new ArgumentNullException(nameof(instrumentTypes));
            }

            InstrumentTypes = instrumentTypes;
        }

        public InstrumentType[] InstrumentTypes { get; }
    }
}
