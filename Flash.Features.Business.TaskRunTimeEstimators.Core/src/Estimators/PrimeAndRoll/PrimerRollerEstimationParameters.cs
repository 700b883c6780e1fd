/*
 * Gives primer-roller step timings as integer properties, each re-reading the time estimation
 * config through the cache service on every access. PrimeAndRollTimeEstimator and
 * SchedulerParameters add these values together and convert the sums from milliseconds.
 */
using Flash.Configuration;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;

namespace Flash.Features.Business.TaskRunTimeEstimators.Core.Estimators.PrimeAndRoll;

public class PrimerRollerEstimationParameters
{
    private readonly ICacheService _cacheService;

    public PrimerRollerEstimationParameters(ICacheService cacheService)
    {
        _cacheService = cacheService;
    }

    public int UnClamp => PrimerRollerEstimations.UnClamp;
    public int Clamp => PrimerRollerEstimations.Clamp;
    public int Filling => PrimerRollerEstimations.Filling;
    public int Roll => PrimerRollerEstimations.Roll;
    public int RetrieveFromDrawer => PrimerRollerEstimations.RetrieveFromDrawer;
    public int Store => PrimerRollerEstimations.Store;
    public int PrepareToRoll => PrimerRollerEstimations.PrepareToRoll;
    public int Homing => PrimerRollerEstimations.Homing;

    private PrimerRollerEstimations PrimerRollerEstimations => _cacheService.GetTimeEstimationConfigJson().PrimerRollerEstimations;
}
