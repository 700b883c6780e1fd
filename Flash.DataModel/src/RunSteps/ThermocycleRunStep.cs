/*
 * Thermocycling step of a run, holding its cycling groups. LastIteration stays out of JSON and is
 * group, repetition and step 0 until assigned.
 */
using System.Collections.Generic;
using Flash.DataModel.Database.Enums;
using Flash.DataModel.Profile;
using Newtonsoft.Json;
using ThermocycleProfileCycling = Flash.DataModel.Profile.ThermocycleProfileCycling;

namespace Flash.DataModel.RunSteps;

public sealed class ThermocycleRunStep : RunStepBase
{
    [JsonProperty("cycles")]
    public List<ThermocycleProfileCycling> Cycles { get; set; }

    [JsonIgnore]
    public ThermoCycleIteration LastIteration { get; set; }

    [JsonProperty("taskName")]
    public override string TaskName => "Thermocycling";

    public override TaskProfileTypeEnum GetTaskProfileType()
    {
        return TaskProfileTypeEnum.Thermocycling;
    }
}
