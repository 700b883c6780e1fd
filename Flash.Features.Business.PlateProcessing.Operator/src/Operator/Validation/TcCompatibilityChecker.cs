/*
 * Decides whether one thermocycler module can run a set of thermocycling cycles, using per-module
 * limits from the cycling feature in the cached system configuration, looked up by the module's
 * Name. The public method discards the explanatory text the private worker builds, so callers get
 * only the response code. The worker fails fast on a module error state or an empty profile, then
 * walks every cycle and step and returns the code of the first rule broken.
 */
using Flash.Common.ServiceResponse;
using Flash.Configuration;
using Flash.DataModel.Modules;
using Flash.DataModel.Profile;
using Flash.Module.Common;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;

namespace Flash.Features.Business.PlateProcessing.Operator.Operator.Validation;

public sealed class TcCompatibilityChecker : ITcCompatibilityChecker
{
    private readonly ICacheService _cacheService;

    public TcCompatibilityChecker(ICacheService cacheService)
    {
        _cacheService = cacheService;
    }
        
    /// <summary>
    /// Read from the cache on each access, so a check uses the configuration cached at that moment.
    /// </summary>
    private SystemFeatureConfigJson SystemFeature => _cacheService.GetSystemFeatureConfig();
    public ServiceResponseCode CheckTcModuleCapability(IEnumerable<ThermocycleProfileCycling>? cycles, IModule<TCModuleState> moduleToCheck)
    {
        return CheckTCModuleCapability(cycles, moduleToCheck, out _);
    }

    private ServiceResponseCode CheckTCModuleCapability(IEnumerable<ThermocycleProfileCycling>? cycles, IModule<TCModuleState> moduleToCheck, out string msg)
    {
        msg = string.Empty;
        // An error state without a specific error code is reported as the generic
        // ThermocyclingFailed.
        if (moduleToCheck.CurrentState == TCModuleState.Error)
        {
            return (moduleToCheck.ErrorCode == ServiceResponseCode.Success ? ServiceResponseCode.ThermocyclingFailed : moduleToCheck.ErrorCode);
        }

        // Null and empty cycle collections are both rejected by this one test.
        if (cycles?.Any() != true)
        {
            return ServiceResponseCode.ThermocyclingFailedInvalidProfile;
        }

        var feature = SystemFeature.CyclingFeature;
        foreach (var cycle in cycles)
        {
            if (cycle?.CyclingSteps == null || !cycle.CyclingSteps.Any())
            {
                return ServiceResponseCode.ThermocyclingFailedInvalidProfile;
            }
            foreach (var step in cycle.CyclingSteps)
            {
                if (step == null)
                {
                    return ServiceResponseCode.ThermocyclingFailedInvalidProfile;
                }
                // Steps whose temperatures differ per position get their own checks: an empty
                // array has a dedicated code, and any single value outside the module's inclusive
                // range fails the whole step.
                if (!step.IsAllTemperaturesSame)
                {
                    if (!step.TemperatureArray.Temperatures.Any())
                    {
                        return ServiceResponseCode.ThermocyclingFailedEmptyTemperatures;
                    }

                    if (step.TemperatureArray.Temperatures.Any(x =>
                        {
                            return
                                IsWithinLimitWithMsg(
                                    feature.CyclerFeatures[moduleToCheck.Name].MinCyclingTemperature,
                                    feature.CyclerFeatures[moduleToCheck.Name]
                                        .MaxCyclingTemperature,
                                    x, out _) == false;
                        }))
                    {
                        return ServiceResponseCode.ThermocyclingFailedTemperatureArrayOutOfRange;
                    }
                }

                // Only steps marked as having all temperatures the same are checked here, so an
                // out-of-range value gives TemperatureOutOfRange for uniform steps and
                // TemperatureArrayOutOfRange for the others.
                foreach (var temperatureSetpoint in step.TemperatureArray.Temperatures)
                {
                    if (step.IsAllTemperaturesSame && !IsWithinLimitWithMsg(
                            feature.CyclerFeatures[moduleToCheck.Name].MinCyclingTemperature,
                            feature.CyclerFeatures[moduleToCheck.Name].MaxCyclingTemperature, temperatureSetpoint, out msg))
                    {
                        return ServiceResponseCode.ThermocyclingFailedTemperatureOutOfRange;
                    }
                }

                // Ramping speed is checked for every step, whatever its temperature layout.
                if (!IsWithinLimitWithMsg(feature.CyclerFeatures[moduleToCheck.Name].MinRampingSpeed,
                        feature.CyclerFeatures[moduleToCheck.Name].MaxRampingSpeed, step.RampingSpeed, out msg))
                {
                    return ServiceResponseCode.ThermocyclingFailedRampingSpeedOutOfRange;
                }

            }
        }

        return ServiceResponseCode.Success;
    }
    private static bool IsWithinLimit(float min, float max, float value)
    {
        return min <= value && value <= max;
    }
    private static bool IsWithinLimitWithMsg(float min, float max,float value,out string msg)
    {
        var res = IsWithinLimit(min,max,value);
        if (!res)
        {
            msg = $"min={min},max={max},value={value}";
            return false;
        }

        msg=String.Empty;
        return true;
    }
}
