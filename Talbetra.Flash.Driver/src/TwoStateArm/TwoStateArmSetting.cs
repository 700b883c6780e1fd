using System.Collections.Generic;
using Talbetra.Flash.Driver.Arm;

namespace Talbetra.Flash.Driver.TwoStateArm
{
    using Talbetra.Flash.Driver.TwoStateActuator;
    using Newtonsoft.Json;

    /// <summary>
    /// Arm settings holding one two-state actuator setting per axis, required in JSON.
    /// </summary>
    public class TwoStateArmSetting : ArmSetting
    {
        [JsonProperty(Required = Required.Always)]
        public IDictionary<ArmAxes, TsActuatorSetting> AxisSetting { get; set; }



        /// <summary>
        /// Only the per-axis partial copies are carried over; other ArmSetting members keep their
        /// defaults.
        /// </summary>
        public TwoStateArmSetting CreatePartialInstance()
        {
            return new TwoStateArmSetting()
            {
                AxisSetting = AxisSetting.CreatePartialInstance()

            };
        }
    }
}
