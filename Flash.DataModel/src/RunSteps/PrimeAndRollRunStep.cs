/*
 * Priming and rolling step holding a velocity profile identifier. The identifier is also exposed
 * as WaypointUuid, so either JSON key fills the same value.
 */
using Flash.DataModel.Database.Enums;
using Newtonsoft.Json;

namespace Flash.DataModel.RunSteps;

public sealed class PrimeAndRollRunStep : RunStepBase
{
    [JsonProperty("velocityProfile")]
    public string VelocityProfile { get; set; }

    [JsonProperty("taskName")]
    public override string TaskName => "Priming Rolling";

    /// <summary>
    ///     Web API renamed "velocityProfile" to "waypointUuid". Keeping both fields synchronized.
    /// </summary>
    [JsonProperty("waypointUuid")]
    public string WaypointUuid
    {
        // Both keys share one value: serialization writes it under both keys, and when a JSON has
        // both, the later key wins.
        get => VelocityProfile;
        set => VelocityProfile = value;
    }

    public override TaskProfileTypeEnum GetTaskProfileType()
    {
        return TaskProfileTypeEnum.PrimingRolling;
    }
}
