using Flash.DataModel.RunSteps;
using Newtonsoft.Json;
using OpticalFilter = Flash.DataModel.Profile.OpticalFilter;

namespace Flash.DataModel.Profile;

public class ImagingChannel
{
    [JsonProperty("durationOfExposure")]
    public float DurationOfExposure { get; set; }

    [JsonProperty("gain")]
    public float Gain { get; set; }

    [JsonProperty("filterName")]
    public string Name { get; set; }

    /// <summary>
    ///     The position of the current channel in a full colletion of channels in a full image collection.
    ///     0-based
    /// </summary>
    [JsonProperty("displayOrder")]
    public int DisplayOrder { get; set; }

    public bool IsReferenceChannel { get; init; }

    [JsonIgnore]
    public string ImageFileName
    {
        get
        {
            var ledFilterName = LedFilter.ToString().Replace("_", "");
            var camFilterName = CameraFilter.ToString().Replace("_", "");
            if (IsReferenceChannel)
            {
                return Name;
            }

            return ledFilterName + "_" + camFilterName;
        }
    }

    /// <summary>
    ///     NOTE - suite group pipeline is using "exposure" so I added this for backword compatibility
    /// </summary>
    [JsonProperty("exposure")]
    public float Exposure
    {
        get => DurationOfExposure;
        set => DurationOfExposure = value;
    }

    [JsonConverter(typeof(ImagingFilterNameJsonConverter))]
    [JsonProperty("excitation")]
    public OpticalFilter LedFilter { get; set; }

    [JsonConverter(typeof(ImagingFilterNameJsonConverter))]
    [JsonProperty("emission")]
    public OpticalFilter CameraFilter { get; set; }

    public override string ToString()
    {
        return $"{Name}, gain={Gain}, exp. duration= {DurationOfExposure}";
    }
}
