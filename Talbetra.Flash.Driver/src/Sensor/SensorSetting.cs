/*
 * Sensor configuration: the inherited type-and-ID device settings plus simulator options.
 */
using Flash.Common.Configuration.Device;

namespace Talbetra.Flash.Driver.Sensor
{
    public class SensorSetting : DeviceWithTypeAndIDSettings<SensorTypes>
    {
        public SensorSimulationSetting SimulationSetting { get; set; }
    }
}
