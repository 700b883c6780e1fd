/*
 * Works out three fixed plate-handling durations once, at construction, from the primer-roller and
 * thermocycler parameters, turning millisecond sums into TimeSpans. Unlike the parameter objects,
 * these values stay as they were when built.
 */
using Flash.Features.Business.TaskRunTimeEstimators.Core.Estimators.PrimeAndRoll;
using Flash.Features.Business.TaskRunTimeEstimators.Core.Estimators.Thermocycle;

namespace Flash.Features.Business.TaskRunTimeEstimators.Core;

public class SchedulerParameters
{
    public SchedulerParameters(PrimerRollerEstimationParameters prEstimationParams, ThermocycleEstimationParameters tcEstimationParams)
    {
        // Drawer retrieve, unclamp and store, the same steps PrimeAndRollTimeEstimator adds before
        // clamping.
        PrHandBookTime       = TimeSpan.FromMilliseconds(prEstimationParams.RetrieveFromDrawer + prEstimationParams.UnClamp + prEstimationParams.Store);
        TcHandBookTime       = TimeSpan.FromMilliseconds(tcEstimationParams.RetrieveFromPrimerRoller + tcEstimationParams.StoreWithShortUnclamp);
        TcRetrieveTime       = TimeSpan.FromMilliseconds(tcEstimationParams.RetrieveFromTcWithUnClamp);
    }

    public TimeSpan PrHandBookTime { get; }
    public TimeSpan TcHandBookTime { get; }
    public TimeSpan TcRetrieveTime { get; }
}
