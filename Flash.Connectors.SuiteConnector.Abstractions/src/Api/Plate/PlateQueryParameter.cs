/*
 * Filter for plate queries, where every criterion is optional.
 */
using Newtonsoft.Json;

namespace Flash.Connectors.SuiteConnector.Abstractions.Api.Plate
{
    public class PlateQueryParameter
    {
        /// <summary>
        /// Ignore drops a property left null from the serialised JSON, so only the criteria that
        /// were set are sent; setting Barcode alone gives a single field.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string? Barcode { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string? Name { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string? SourceId { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string? Status { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string? Uuid { get; set; }
    }
}
