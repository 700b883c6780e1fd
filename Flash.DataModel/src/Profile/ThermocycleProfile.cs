/*
 * Describes thermocycling groups. Each ThermocycleProfileCycling repeats its steps NumberOfCycles
 * times, and ThermoCycleIteration marks one point in a run by group, repetition and step index.
 * Steps are read from JSON through ThermocycleProfileStepConverter.
 */
using System.Collections.Generic;
using Flash.DataModel.Converters;
using Newtonsoft.Json;

namespace Flash.DataModel.Profile;

public struct ThermoCycleIteration
{
    /// <summary>
    /// Parameter names differ from the property names: profileIndex fills ProfileCyclingIndex and
    /// repetitionIndex fills CyclingRepetitionIndex.
    /// </summary>
    public ThermoCycleIteration(int profileIndex, int repetitionIndex, int cyclingStepIndex)
    {
        ProfileCyclingIndex = profileIndex;
        CyclingRepetitionIndex = repetitionIndex;
        CyclingStepIndex = cyclingStepIndex;
    }

    public int CyclingRepetitionIndex { get; }

    public int CyclingStepIndex { get; }

    public int ProfileCyclingIndex { get; }
}

public sealed class ThermocycleProfileCycling
{
    [JsonProperty("index")]
    public int Index { get; set; }

    [JsonProperty("lastCycle")]
    public int LastCycle { get; set; }

    [JsonProperty("numberOfCycles")]
    public int NumberOfCycles { get; set; }

    [JsonProperty("cyclingSteps")]
    [JsonConverter(typeof(ThermocycleProfileStepConverter))]
    public IList<ThermocycleProfileStep> CyclingSteps { get; set; }

    /// <summary>
    /// CyclingSteps must be set first. A group with Index 2, 40 cycles and 3 steps prints "Group:
    /// #2 ×40, Steps: 3".
    /// </summary>
    public override string ToString()
    {
        return $"Group: #{Index} ×{NumberOfCycles}, Steps: {CyclingSteps.Count}";
    }
}
