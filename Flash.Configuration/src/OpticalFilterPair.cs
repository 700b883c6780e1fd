/*
 * Pairs the camera and LED optical filters; both keys are required and are read and written as
 * enum names through StringEnumConverter.
 */
using Flash.DataModel.Profile;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Flash.Configuration
{
    public class OpticalFilterPair
    {
        [JsonProperty(Required = Required.Always), JsonConverter(typeof(StringEnumConverter))]
        public OpticalFilter Camera { get; set; }

        [JsonProperty(Required = Required.Always), JsonConverter(typeof(StringEnumConverter))]
        public OpticalFilter Led { get; set; }

        /// <summary>
        /// Prints Led before Camera, the reverse of declaration order.
        /// </summary>
        public override string ToString()
        {
            return $"Led={Led}, Camera={Camera}";
        }
    }
}
