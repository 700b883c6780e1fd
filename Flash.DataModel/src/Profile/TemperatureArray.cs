using System.Linq;

namespace Flash.DataModel.Profile;

public class TemperatureArray
{
    public TemperatureArray(float[] temperatures)
    {
        Temperatures = temperatures;
    }

    /// <summary>
    ///     Constructor for constant temperature, i.e. every probe has the same temperature
    /// </summary>
    public TemperatureArray(float temperature)
    {
        Temperatures = Enumerable.Repeat(temperature, 6).ToArray();
    }

    public float[] Temperatures { get; set; }

    public float MaxTemperature => Temperatures.Max();

    public float MinTemperature => Temperatures.Min();

    /// <summary>
    ///     Whether all the probes have the same temperature
    /// </summary>
    public bool IsAllTemperaturesSame => Temperatures.All(x => x == Temperatures.First());

    public override string ToString()
    {
        if (IsAllTemperaturesSame)
        {
            return $"Temperature: {Temperatures.First():F1}°C";
        }

        return $"Temperature gradient: L0: {Temperatures[5]}°C, R0: {Temperatures[4]}°C," +
               $"L1: {Temperatures[3]}°C, R1: {Temperatures[2]}°C," +
               $"L2: {Temperatures[1]}°C, R2: {Temperatures[0]}°C";
    }
}
