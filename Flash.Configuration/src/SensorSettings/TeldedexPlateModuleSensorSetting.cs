/*
 * Subtype with no extra fields, so the plate-module sensor type deserializes to its own class.
 */
using Talbetra.Flash.Driver.Sensor;

namespace Flash.Configuration.SensorSettings
{
    public class TeldedexPlateModuleSensorSetting : SensorSetting
    {
    }
}
