/*
 * Builds a new dictionary with the same axes, each mapped to a partial copy of its actuator
 * setting. The source dictionary is left unchanged, and each value must be non-null for its copy
 * to be made.
 */
using System.Collections.Generic;
using Talbetra.Flash.Driver.Arm;
using Talbetra.Flash.Driver.TwoStateActuator;

namespace Talbetra.Flash.Driver.TwoStateArm;

public static class DictionaryArmAxesExtensions
{
    public static IDictionary<ArmAxes, TsActuatorSetting>
        CreatePartialInstance(this IDictionary<ArmAxes, TsActuatorSetting> actuatorSettings)
    {
        var settingsPartialCloned = new Dictionary<ArmAxes, TsActuatorSetting>();
        
        foreach (var armAxis in actuatorSettings.Keys)
        {
            settingsPartialCloned.Add(armAxis, actuatorSettings[armAxis].CreatePartialInstance());
        }

        return settingsPartialCloned;
    }
}
