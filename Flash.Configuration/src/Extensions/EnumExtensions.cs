/*
 * Reflection helpers that read attributes placed on enum members. GetDescription and
 * IsCompatibleWithInstrument both go through GetAttribute, which returns null when the attribute
 * is absent.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Flash.Common.Instrument;

namespace Flash.Configuration.Extensions;
public static class EnumExtensions
{
    public static T GetAttribute<T> (this Enum value)
        where T : Attribute
    {
        Type type = value.GetType ();
        MemberInfo[] memInfo = type.GetMember (value.ToString ());
        // value.ToString() only names a member for defined single values; for other values
        // GetMember returns an empty array, and indexing it throws.
        var customAttributes = memInfo[0].GetCustomAttributes(typeof(T), false);
        return customAttributes.Length == 0 ? default(T) : (T)customAttributes[0];
    }

    public static string? GetDescription (this Enum value)
    {
        DescriptionAttribute attribute = value.GetAttribute<DescriptionAttribute>();
        return attribute?.Description;
    }

    public static bool IsCompatibleWithInstrument(this Enum value, InstrumentType instrumentType)
    {
        CompatibleWithInstrumentAttribute attributes = value.GetAttribute<CompatibleWithInstrumentAttribute>();
        // A member with no compatibility attribute counts as compatible with every instrument
        // type.
        return attributes == null || value.GetAttribute<CompatibleWithInstrumentAttribute>().InstrumentTypes.Contains(instrumentType);
    }
}
