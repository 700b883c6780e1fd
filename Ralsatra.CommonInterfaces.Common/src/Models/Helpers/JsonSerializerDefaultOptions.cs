using System.Text.Json;
using System.Text.Json.Serialization;

namespace Ralsatra.CommonInterfaces.Common.Models.Helpers
{
    public static class JsonSerializerDefaultOptions
    {
        public static JsonSerializerOptions Get()
        {
            return new JsonSerializerOptions
            {
                PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
                PropertyNameCaseInsensitive = true,
                DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
                Converters = { new JsonStringEnumConverter() }
            };
        }
    }
}
