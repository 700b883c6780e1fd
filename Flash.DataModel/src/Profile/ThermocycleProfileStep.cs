/*
 * Holds one thermocycling step: a target temperature or per-probe gradient, a hold time and a ramp
 * speed. The plain constructor builds a uniform step. Json.NET uses the other constructor, which
 * reads the "gradient" array and derives the single Temperature only when all probes agree.
 */
using System;
using System.Linq;
using Newtonsoft.Json;

namespace Flash.DataModel.Profile;

public sealed class ThermocycleProfileStep
{
    [JsonIgnore]
    public OverUnderShootEnum OverUnderShoot { get; set; } = OverUnderShootEnum.None;

    public ThermocycleProfileStep(float temperature, int duration, float rampingSpeed)
    {
        Duration = duration;
        RampingSpeed = rampingSpeed;
        Temperature = temperature;
        // The uniform array repeats the temperature for six probes.
        TemperatureArray = new TemperatureArray(temperature);
    }

    /// <summary>
    /// Json.NET matches these parameters to JSON keys by name, and the "gradient" key fills the
    /// array. Index and any "temperature" key are set through the setters after this constructor
    /// runs.
    /// </summary>
    [JsonConstructor]
    public ThermocycleProfileStep([JsonProperty("gradient")] float[] temperatureArray, int duration, float rampingSpeed,
        string gradientId, float? gradientFrom, float? gradientTo)
    {
        TemperatureArray = new TemperatureArray(temperatureArray);
        Duration = duration;
        RampingSpeed = rampingSpeed;
        GradientId = gradientId;
        GradientFrom = gradientFrom;
        GradientTo = gradientTo;

        // For a gradient such as [60, 62, 64], this constructor leaves Temperature at 0. An empty
        // array passes this check, and First then throws.
        if (TemperatureArray.IsAllTemperaturesSame)
        {
            Temperature = TemperatureArray.Temperatures.First();
        }
    }

    [JsonProperty("index")]
    public int Index { get; set; }

    [JsonProperty("temperature")]
    public float Temperature { get; set; }

    [JsonProperty("duration")]
    public int Duration { get; set; }

    [JsonProperty("rampingSpeed")]
    public float RampingSpeed { get; set; }

    [JsonProperty("gradientId")]
    public string GradientId { get; set; }

    [JsonProperty("gradientFrom")]
    public float? GradientFrom { get; set; }

    [JsonProperty("gradientTo")]
    public float? GradientTo { get; set; }

    [JsonIgnore]
    public TemperatureArray TemperatureArray { get; set; }

    /// <summary>
    /// False when no TemperatureArray is set.
    /// </summary>
    [JsonIgnore]
    public bool IsAllTemperaturesSame => TemperatureArray?.IsAllTemperaturesSame ?? false;

    public override string ToString()
    {
        // Duration is in seconds, so 90 becomes "00:01:30".
        var durationTimeSpan = TimeSpan.FromSeconds(Duration).ToString("hh\\:mm\\:ss");
        return $"Step #{Index}, {TemperatureArray}, Duration: {durationTimeSpan}";
    }
}
