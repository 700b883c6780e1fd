/*
 * Estimates how long a prime-and-roll task runs by adding fixed step times (drawer retrieve,
 * unclamp, store, clamp, prepare, roll, homing) in milliseconds. When no automatic sealer is used,
 * a filling time is also added. That filling time is the larger of the configured Filling value
 * and a time computed from the task's waypoints. The parameters are read through the cache-backed
 * parameters object on each access.
 */
using Flash.DataModel.Tasks;
using Flash.Features.Business.TaskRunTimeEstimators.Abstractions;

namespace Flash.Features.Business.TaskRunTimeEstimators.Core.Estimators.PrimeAndRoll;

public sealed class PrimeAndRollTimeEstimator : IPrimeAndRollTimeEstimator
{
    private readonly PrimerRollerEstimationParameters _estimationParameters;

    public PrimeAndRollTimeEstimator(PrimerRollerEstimationParameters estimationParameters)
    {
        _estimationParameters = estimationParameters;
    }

    public TimeSpan EstimateExecutionTime(PrimeAndRollTask task)
    {
        var result = _estimationParameters.RetrieveFromDrawer
                    + _estimationParameters.UnClamp
                    + _estimationParameters.Store
                    + _estimationParameters.Clamp;

        // With the sealer, only prepare and roll are added; without it, the filling term is added
        // as well. For example, a waypoint time of 3000 against a Filling of 5000 adds 5000, so
        // Filling acts as a lower bound.
        result += task.IsAutomaticSealerUsed
            ? _estimationParameters.PrepareToRoll + _estimationParameters.Roll
            : _estimationParameters.PrepareToRoll + _estimationParameters.Roll + Math.Max((int) CalculateFillingTime(task), _estimationParameters.Filling);

        result += _estimationParameters.Homing;

        return TimeSpan.FromMilliseconds(result);
    }

    /// <summary>
    /// Adds up travel time per segment: the distance from the previous position (starting at 0)
    /// divided by that waypoint's velocity, times 1000, truncated to int per segment. Positions 10
    /// then 4 at velocity 2 give 5000 + 3000 = 8000; no waypoints give 0, so Filling wins.
    /// </summary>
    private static double CalculateFillingTime(PrimeAndRollTask task)
    {
        var originalSpeed = 0;
        var fullTime = 0.0;
        foreach (var waypoint in task.Waypoints)
        {
            var plateDistance = Math.Abs(waypoint.Position - fullTime);
            fullTime = waypoint.Position;
            originalSpeed += (int) (1000 * plateDistance / waypoint.Velocity);
        }

        return originalSpeed;
    }
}
