/*
 * Reads optical filter names like the standard enum converter. Any value it cannot map becomes
 * OpticalFilter.Unknown instead of failing the whole deserialization.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using OpticalFilter = Flash.DataModel.Profile.OpticalFilter;

namespace Flash.DataModel.RunSteps;

public sealed class ImagingFilterNameJsonConverter : StringEnumConverter
{
    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        try
        {
            return base.ReadJson(reader, objectType, existingValue, serializer);
        }
        catch (JsonSerializationException)
        {
            return OpticalFilter.Unknown;
        }
    }
}
