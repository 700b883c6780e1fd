/*
 * Parameters for one image capture at a plate position: LED power, exposure, gain, filters and
 * barcode. The filters use the "emission" and "excitation" JSON keys, and unknown names become
 * OpticalFilter.Unknown.
 */
using Flash.DataModel.Microplate;
using Flash.DataModel.Profile;
using Flash.DataModel.RunSteps;
using Newtonsoft.Json;
using OpticalFilter = Flash.DataModel.Profile.OpticalFilter;

namespace Flash.DataModel.Service;

public class ImagerSingleCaptureData
{
    public double LedPower { get; set; }

    public float Exposure { get; set; }

    public float Gain { get; set; }

    public MicroplatePos MicroplatePos { get; set; }

    [JsonConverter(typeof(ImagingFilterNameJsonConverter))]
    [JsonProperty("emission")]
    public OpticalFilter CameraFilter { get; set; }

    [JsonConverter(typeof(ImagingFilterNameJsonConverter))]
    [JsonProperty("excitation")]
    public OpticalFilter LedFilter { get; set; }

    public string Barcode { get; set; }

    public override string ToString()
    {
        // Commas in the position text become underscores, so the result keeps its
        // underscore-joined format; MicroplatePos must not be null here.
        var posAsString = MicroplatePos.ToString().Replace(",", "_");
        return $"{Barcode}_camFilter_{CameraFilter}_ledFilter_{LedFilter}_gain_{Gain}_exp_{Exposure}_pos_{posAsString}";
    }
}
