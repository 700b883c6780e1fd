/*
 * Gives thermocycler step timings and ramp-speed formula coefficients as properties, re-reading
 * the time estimation config through the cache service on every access. Changed config values
 * therefore reach the estimator without rebuilding this object. The RampingUpFormula and
 * RampingDownFormula arrays feed the fitted ramp-speed formulas in ThermocycleTimeEstimator.
 */
using Flash.Configuration;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;

namespace Flash.Features.Business.TaskRunTimeEstimators.Core.Estimators.Thermocycle;

public class ThermocycleEstimationParameters
{
    private readonly ICacheService _cacheService;

    public ThermocycleEstimationParameters(ICacheService cacheService)
    {
        _cacheService = cacheService;
    }

    public int StoreWithShortUnclamp => ThermocyclerEstimations.StoreWithShortUnclamp;
    public int RetrieveFromTcWithUnClamp => ThermocyclerEstimations.RetrieveFromTcWithUnClamp;
    public int RetrieveFromPrimerRoller => ThermocyclerEstimations.RetrieveFromPrimerRoller;
    public int RetrieveFromPrimerRollerServiceUnClamp => ThermocyclerEstimations.RetrieveFromPrimerRollerServiceUnclamp;
    public int Clamp => ThermocyclerEstimations.Clamp;
    public int EnableTC => ThermocyclerEstimations.EnableTC;
    public int DisableTC => ThermocyclerEstimations.DisableTC;
    public int CoolingDown => ThermocyclerEstimations.CoolingDown;
    /// <summary>
    /// ThermocycleTimeEstimator reads indices 0 to 2 of each formula array, so both arrays need at
    /// least three entries.
    /// </summary>
    public double[] RampingUpFormula => ThermocyclerEstimations.RampingUpFormula;
    public double[] RampingDownFormula => ThermocyclerEstimations.RampingDownFormula;

    private ThermocyclerEstimations ThermocyclerEstimations => _cacheService.GetTimeEstimationConfigJson().ThermocyclerEstimations;
}
