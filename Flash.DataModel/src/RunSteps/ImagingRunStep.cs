/*
 * Imaging step of a run: it names a reference channel and lists the channels to capture. The fixed
 * task name "Imaging" is written to JSON, and the profile type is Imaging.
 */
using System.Collections.Generic;
using Flash.DataModel.Database.Enums;
using Flash.DataModel.Profile;
using Newtonsoft.Json;
using ThermocycleProfileCycling = Flash.DataModel.Profile.ThermocycleProfileCycling;

namespace Flash.DataModel.RunSteps;

public sealed class ImagingRunStep : RunStepBase
{
    [JsonProperty("referenceChannel")]
    public string ReferenceChannelName { get; set; }

    [JsonProperty("imagingChannels")]
    public List<ImagingChannel> ImagingChannels { get; set; }

    [JsonProperty("taskName")]
    public override string TaskName => "Imaging";

    public override TaskProfileTypeEnum GetTaskProfileType()
    {
        return TaskProfileTypeEnum.Imaging;
    }
}
