/*
 * Newtonsoft converter for thermocycle profile steps, handling either one step or a sequence.
 * Reading loads a token and reads each array element, or the single object, into a step. It
 * returns one step or the list, depending on the requested type. Before ordinary deserialization,
 * each step's temperature is copied into a six-value gradient array. Writing serializes a step
 * with camel-case names and then rewrites temperature, gradient and isGradient: a uniform
 * temperature becomes six equal gradient values with isGradient false, and a varying one keeps its
 * own list with temperature null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Flash.DataModel.Profile;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Flash.DataModel.Converters
{
    public class ThermocycleProfileStepConverter : JsonConverter
    {
        private const string JSON_FIELD_TEMPERATURE = "temperature";
        private const string JSON_FIELD_GRADIENT = "gradient";
        private const string JSON_FIELD_IS_GRADIENT = "isGradient";

        public override bool CanRead => true;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value is IEnumerable<ThermocycleProfileStep> values)
            {
                Write(writer, values);
            }
            else if (value is ThermocycleProfileStep step)
            {
                Write(step).WriteTo(writer);
            }
            else
            {
                throw new JsonSerializationException(
                    $"Converter doesn't handle object of type {value.GetType()}. Wrong type");
            }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var steps = new List<ThermocycleProfileStep>();
            JToken t = JToken.Load(reader);
            if (t is JArray)
            {
                foreach (var tb in t)
                {
                    steps.Add(Read(tb));
                }
            }
            else
            {
                steps.Add(Read(t));
            }

            // Single throws if a single step was requested but the JSON held an array with zero or
            // several elements.
            return objectType == typeof(ThermocycleProfileStep) ? steps.Single() : steps;
        }

        public override bool CanConvert(Type objectType)
        {
            // Matching uses exact Type equality, so List<ThermocycleProfileStep> or an array type
            // is not accepted, even though both implement the listed interface.
            return _canConvertTypes.Contains(objectType);
        }

        private readonly Type[] _canConvertTypes = new[]
        {
            typeof(IEnumerable<ThermocycleProfileStep>),
            typeof(ThermocycleProfileStep)
        };

        private ThermocycleProfileStep Read(JToken jToken)
        {
            // A missing temperature key gives null through the nullable cast, so it takes the else
            // branch below.
            var temperature = (float?)jToken[JSON_FIELD_TEMPERATURE];

            // A temperature of 5 replaces any gradient in the JSON with [5,5,5,5,5,5].
            if (temperature is not null && temperature.Value != 0)
            {
                jToken[JSON_FIELD_GRADIENT] = new JArray(Enumerable.Repeat(temperature.Value, 6));
            }
            else
            {
                // Null or missing becomes 0, which matches Write turning a zero temperature into
                // null.
                jToken[JSON_FIELD_TEMPERATURE] = new JValue(0.0F);
            }

            // ToObject uses a default serializer, not the serializer passed to ReadJson, so the
            // caller's settings don't apply here.
            return jToken.ToObject<ThermocycleProfileStep>();
        }

        private void Write(JsonWriter writer, IEnumerable<ThermocycleProfileStep> steps)
        {
            var jArray = new JArray();
            foreach (var step in steps)
            {
                JObject jObject = Write(step);
                jArray.Add(jObject);
            }
            jArray.WriteTo(writer);
        }

        private JObject Write(ThermocycleProfileStep step)
        {
            // A fresh camel-case serializer produces lower-case keys, so the constant field names
            // above match the keys it writes.
            var jObject = JObject.FromObject(step,
                new JsonSerializer { ContractResolver = new CamelCasePropertyNamesContractResolver() });

            // Zero is written as null; Read turns null back into 0.
            if (step.Temperature == 0)
            {
                jObject[JSON_FIELD_TEMPERATURE] = null;
            }

            // Without a temperature array, the gradient is six copies of the single temperature.
            if (step.TemperatureArray is null)
            {
                jObject[JSON_FIELD_GRADIENT] = new JArray(Enumerable.Repeat(step.Temperature, 6).ToArray());
                jObject[JSON_FIELD_IS_GRADIENT] = new JValue(false);
            }
            else if (step.TemperatureArray.IsAllTemperaturesSame)
            {
                jObject[JSON_FIELD_GRADIENT] =
                    new JArray(Enumerable.Repeat(step.TemperatureArray.Temperatures.First(), 6).ToArray());
                jObject[JSON_FIELD_IS_GRADIENT] = new JValue(false);
            }
            else
            {
                // Differing temperatures are written as the actual list, with isGradient true and
                // temperature null.
                jObject[JSON_FIELD_TEMPERATURE] = null;
                jObject[JSON_FIELD_GRADIENT] = new JArray(step.TemperatureArray.Temperatures);
                jObject[JSON_FIELD_IS_GRADIENT] = new JValue(true);
            }

            return jObject;
        }
    }
}
