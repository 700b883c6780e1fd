/*
 * Read-only Newtonsoft converter that turns a JSON error code, given as a name or a number, into
 * SuiteErrorCode. It falls back to UnknownError for anything it cannot match. It is applied
 * through the attribute on SuiteErrorBody.Code, and writing always throws.
 */
using Flash.Connectors.SuiteConnector.Abstractions.Dtos.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Flash.Connectors.SuiteConnector.Abstractions.Converters
{
    internal class SuiteErrorCodeConverter : JsonConverter
    {
        private readonly Type _availableType = typeof(SuiteErrorCode);

        public override bool CanRead => true;

        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType)
        {
            return objectType == _availableType;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
        {

            var jToken = JToken.Load(reader);

            if (jToken.Type == JTokenType.String)
            {
                var value = jToken.Value<string>();
                // Name matching is case-sensitive, so "WellImagesAlreadyStored" parses and "Foo"
                // gives UnknownError.
                return Enum.TryParse(value, out SuiteErrorCode answer) && Enum.IsDefined(typeof(SuiteErrorCode), answer) ? answer : SuiteErrorCode.UnknownError;
            }

            if (jToken.Type != JTokenType.Integer) return SuiteErrorCode.UnknownError;

            var answerInt = jToken.Value<int>();
            // The IsDefined check keeps undefined numbers out: 301 maps to
            // WellImagesAlreadyStored, while 500 maps to UnknownError.
            return Enum.IsDefined(typeof(SuiteErrorCode), answerInt) ? (SuiteErrorCode)answerInt : SuiteErrorCode.UnknownError;
        }

        public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
        {
            throw new NotImplementedException("Converter is only for deserializing properties of SuiteErrorCode type");
        }
    }
}
