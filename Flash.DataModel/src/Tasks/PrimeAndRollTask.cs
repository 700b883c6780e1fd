/*
 * Packs a prime and roll run step as a progressive task, keeping the given motor waypoint list as
 * is; the base constructor sets up the completion state.
 */
using System.Collections.Generic;
using Flash.DataModel.Plates;
using Talbetra.Flash.Driver.Motor;

namespace Flash.DataModel.Tasks
{
    public class PrimeAndRollTask : ProgressiveTaskBase
    {
        public PrimeAndRollTask(int runStepIndex, bool isCompleted, IList<FlashMotorTarget> waypoints, TaskProgressInfo taskProgressInfo, IPlateInfo plateInfo)
            : base(runStepIndex, isCompleted, taskProgressInfo, plateInfo)
        {
            Waypoints = waypoints;
        }

        /// <summary>
        ///     Target list of this prime and roll task
        /// </summary>
        public IList<FlashMotorTarget> Waypoints { get; }
    }
}
