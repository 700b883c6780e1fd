/*
 * Maps each optical filter to a numeric channel position for the camera and the LED, plus an
 * imaging order; all three keys must be present.
 */
using System;
using System.Collections.Generic;
using Flash.DataModel.Profile;
using Newtonsoft.Json;

namespace Flash.Configuration
{
    public class OpticalFilterSettings
    {
        [JsonProperty(Required = Required.Always)]
        public IDictionary<OpticalFilter, Double> CamChannelPositions { get; set; }

        [JsonProperty(Required = Required.Always)]
        public IDictionary<OpticalFilter, Double> LedChannelPositions { get; set; }

        [JsonProperty(Required = Required.Always)]
        public ImagingOrder ImagingOrder { set; get; }
    }

    /// <summary>
    /// Order and SortBy are not marked required, so missing keys leave their defaults.
    /// </summary>
    public class ImagingOrder
    {
        public ImagingChannelOrder Order { set; get; }
        public ImagingChannelSort SortBy { set; get; }
    }
}
