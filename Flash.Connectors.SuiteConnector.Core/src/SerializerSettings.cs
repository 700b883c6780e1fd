using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Flash.Connectors.SuiteConnector.Core;

/// <summary>
/// SuiteConnector-specific serializer settings for request / response body serialization/deserialization.
/// </summary>
internal static class SerializerSettings
{
    static SerializerSettings()
    {
        Settings = new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() };
    }

    public static JsonSerializerSettings Settings { get; }
}
