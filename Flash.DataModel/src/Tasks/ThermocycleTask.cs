using System.Collections.Generic;
using System.Linq;
using Flash.DataModel.Plates;
using Flash.DataModel.Profile;
using Flash.DataModel.RunSteps;

namespace Flash.DataModel.Tasks
{
    /// <summary>
    ///     Class that packed a thermocycle runstep, as well as whether there is a task in progress or in queue about the
    ///     thermocycle runstep.
    /// </summary>
    public class ThermocycleTask : ProgressiveTaskBase
    {
        public ThermocycleTask(ThermocycleRunStep thermocycleRunStep, TaskProgressInfo taskProgressInfo, IPlateInfo plateInfo) : base(
            thermocycleRunStep.Index, thermocycleRunStep.IsCompleted, taskProgressInfo, plateInfo)
        {
            Cycles = thermocycleRunStep.Cycles;
        }

        public IReadOnlyList<ThermocycleProfileCycling> Cycles { get; }

        public ThermoCycleIteration LastIteration { get; set; }

        public override string ToString()
        {
            var cycles = string.Join(System.Environment.NewLine, Cycles ?? Enumerable.Empty<ThermocycleProfileCycling>());
            return $"Cycles: {cycles}";
        }
    }
}
