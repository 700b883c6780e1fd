/*
 * Imaging parameters for an autofocus: LED power, exposure, gain and both filters. Filter names
 * that cannot be parsed become OpticalFilter.Unknown instead of failing deserialization.
 */
using Flash.DataModel.Microplate;
using Flash.DataModel.Profile;
using Flash.DataModel.RunSteps;
using Newtonsoft.Json;
using OpticalFilter = Flash.DataModel.Profile.OpticalFilter;

namespace Flash.DataModel.Service;

public class AutoFocusSettings
{
    public double LedPower { get; set; }

    public float Exposure { get; set; }

    public float Gain { get; set; }

    [JsonConverter(typeof(ImagingFilterNameJsonConverter))]
    public OpticalFilter CameraFilter { get; set; }

    [JsonConverter(typeof(ImagingFilterNameJsonConverter))]
    public OpticalFilter LedFilter { get; set; }
}
