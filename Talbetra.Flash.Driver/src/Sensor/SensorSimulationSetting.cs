/*
 * Options for a simulated sensor: the boolean reading it starts with.
 */
namespace Talbetra.Flash.Driver.Sensor
{
    public class SensorSimulationSetting
    {
        public bool DefaultValue { get; set; }
    }
}
