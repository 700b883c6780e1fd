/*
 * Immutable imaging limits plus the filters offered for imaging and for reference. Json.NET builds
 * it through the marked constructor because every property is get-only.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Flash.Configuration
{
    public class ImagingFeature
    {
        /// <summary>
        /// Json.NET matches JSON members to these parameters by name, ignoring case, so the
        /// parameter order need not follow the JSON or the property order.
        /// </summary>
        [JsonConstructor]
        public ImagingFeature(float minImagingExposure,
                              float maxImagingExposure,
                              float minImagingGain,
                              float maxImagingGain,
                              IEnumerable<ImagingFilterDefinition> availableImagingFilters,
                              IEnumerable<ReferenceFilterDefinition> availableReferenceFilters)
        {
            MinImagingExposure = minImagingExposure;
            MaxImagingExposure = maxImagingExposure;
            MinImagingGain = minImagingGain;
            MaxImagingGain = maxImagingGain;
            AvailableImagingFilters = availableImagingFilters;
            AvailableReferenceFilters = availableReferenceFilters;
        }

        /// <summary>
        /// Each limit is required, so a JSON file missing MaxImagingExposure fails to deserialize
        /// even though the constructor alone would accept 0.
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public float MaxImagingExposure { get; }
        [JsonProperty(Required = Required.Always)]
        public float MaxImagingGain { get; }
        [JsonProperty(Required = Required.Always)]
        public float MinImagingExposure { get; }
        [JsonProperty(Required = Required.Always)]
        public float MinImagingGain { get; }
        [JsonProperty(Required = Required.Always)]
        public IEnumerable<ImagingFilterDefinition> AvailableImagingFilters { get; }
        [JsonProperty(Required = Required.Always)]
        public IEnumerable<ReferenceFilterDefinition> AvailableReferenceFilters { get; }
    }
}
