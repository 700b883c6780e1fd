/*
 * Estimates a thermocycle task's duration in milliseconds as the sum of plate handling, cycling
 * start, the soaking sequence and cycling end, logging each part before returning the total. The
 * soaking sequence first expands the cycles through the over/undershoot function. It then walks
 * every step of every repetition in order, keeping a running six-zone temperature state that
 * starts at the minimum ambient temperature. Each step costs its ramp time, taken from the largest
 * zone change, plus its hold duration. Because each step overwrites that temperature state, step
 * order changes the result.
 */
using Flash.DataModel.Profile;
using Flash.DataModel.Tasks;
using Flash.Features.Business.TaskRunTimeEstimators.Abstractions;
using Flash.Module.Thermocycler.FunctionalFeatures;
using Flash.Utils.Time;
using Talbetra.Flash.Common.Logger;
using System;
using System.Linq;

namespace Flash.Features.Business.TaskRunTimeEstimators.Core.Estimators.Thermocycle;

public sealed class ThermocycleTimeEstimator : IThermocycleTimeEstimator
{
    private readonly ICSWLogger _logger;
    private readonly ThermocycleEstimationParameters _parameters;
    private readonly IOverUndershootFunction _overUndershootFunction;

    public ThermocycleTimeEstimator(
        ICSWLogger logger,
        ThermocycleEstimationParameters parameters,
        IOverUndershootFunction overUndershootFunction)
    {
        _logger               = logger;
        _parameters           = parameters;
        _overUndershootFunction = overUndershootFunction;
    }

    public TimeSpan EstimateExecutionTime(ThermocycleTask task)
    {
        // With the automatic sealer, the service-unclamp retrieve time replaces the plain
        // primer-roller retrieve time.
        var plateHandling = task.IsAutomaticSealerUsed
            ? _parameters.RetrieveFromPrimerRollerServiceUnClamp + _parameters.StoreWithShortUnclamp
            : _parameters.RetrieveFromPrimerRoller + _parameters.StoreWithShortUnclamp;

        var cyclingProcessStart = _parameters.Clamp + _parameters.EnableTC;

        var soakingSequence = EstimateSoakingSequenceDuration(task);

        var cyclingProcessEnd = _parameters.DisableTC + _parameters.CoolingDown;

        _logger.LogInfo($"TC time estimation: plateHandling(servicePrimerUnclamp:{task.IsAutomaticSealerUsed}):{TimeSpan.FromMilliseconds(plateHandling).ToHhMmSs()}," +
                        $" cyclingProcessStart:{TimeSpan.FromMilliseconds(cyclingProcessStart).ToHhMmSs()}," +
                        $" soakingSequence:{TimeSpan.FromMilliseconds(soakingSequence).ToHhMmSs()}," +
                        $" cyclingProcessEnd:{TimeSpan.FromMilliseconds(cyclingProcessEnd).ToHhMmSs()}");

        return TimeSpan.FromMilliseconds(plateHandling + cyclingProcessStart + soakingSequence + cyclingProcessEnd);
    }

    private double EstimateSoakingSequenceDuration(ThermocycleTask task)
    {
        var cycles = _overUndershootFunction.GetCyclesWithOverUndershoot(task.Cycles);
        // This state is updated by FindMaxDelta after every step, so each step ramps from the
        // previous step's targets rather than from ambient.
        var startingTemperatures = new TemperatureArray(_overUndershootFunction.MinAmbientTemperature);

        var totalTimeSpan = 0.0;
        foreach (var profileCycling in cycles)
        {
            // A cycle with NumberOfCycles of zero or less adds nothing.
            for (var i = 0; i < profileCycling.NumberOfCycles; i++)
            {
                foreach (var step in profileCycling.CyclingSteps)
                {
                    float estimationOfStep = GetEstimationOfStep(step, startingTemperatures);
                    totalTimeSpan += estimationOfStep;
                }
            }
        }

        return totalTimeSpan;
    }

    private float GetEstimationOfStep(ThermocycleProfileStep step, TemperatureArray startingTemperatures)
    {
        var (delta, isRampingUp) = FindMaxDelta(step, startingTemperatures);

        float estimatedStepTime;
        // Below 5 degrees the step's own ramping speed is used with a 1.22 factor: delta 4 at
        // speed 2 gives 4 / 2 * 1.22 = 2.44 s. At 5 degrees or more the fitted formula gives the
        // speed instead.
        if (delta < 5)
        {
            estimatedStepTime = delta / (float) step.RampingSpeed * 1.22f;
        }
        else
        {
            var rampingSpeed = EstimateRampingSpeed(isRampingUp, delta);

            estimatedStepTime = delta / rampingSpeed;
        }

        // The ramp time plus Duration is treated as seconds and scaled to milliseconds: 2.44 + 30
        // gives 32440.
        return (estimatedStepTime + step.Duration) * 1000;
    }

    /// <summary>
    /// Subtracts the current state from the step targets for all six zones and keeps the signed
    /// delta with the larger magnitude. It returns the absolute value of that delta and whether it
    /// was positive. Deltas {3, -7, 0, 1, 2, 0} give max 3 and min -7, so the result is (7, false).
    /// </summary>
    private (float Delta, bool IsRampingUp) FindMaxDelta(ThermocycleProfileStep step, TemperatureArray startTempArray)
    {
        var tempArray = step.TemperatureArray.Temperatures;
        var deltas = new[]
        {
            tempArray[0] - startTempArray.Temperatures[0],
            tempArray[1] - startTempArray.Temperatures[1],
            tempArray[2] - startTempArray.Temperatures[2],
            tempArray[3] - startTempArray.Temperatures[3],
            tempArray[4] - startTempArray.Temperatures[4],
            tempArray[5] - startTempArray.Temperatures[5],
        };

        var max = deltas.Max();
        var min = deltas.Min();
        // On equal magnitudes the minimum wins, so it counts as ramping down; all-zero deltas give
        // 0 and so no ramp time.
        var maxOrMin = Math.Abs(max) > Math.Abs(min) ? max : min;

        // The state now holds this step's targets, which the next step measures from.
        startTempArray.Temperatures = tempArray;

        return (Math.Abs(maxOrMin), maxOrMin > 0);
    }

    /// <summary>
    /// Ramping up uses the power law p1 * delta^p2 + p3, and ramping down uses the quadratic x1 *
    /// delta^2 + x2 * delta + x3. Dividing delta by the result gives seconds: coefficients 0.5,
    /// 0.5, 1 with delta 16 give 3, so the ramp takes about 5.33 s.
    /// </summary>
    private float EstimateRampingSpeed(bool isRampingUp, float delta)
    {
        if (isRampingUp)
        {
            var p1 = _parameters.RampingUpFormula[0];
            var p2 = _parameters.RampingUpFormula[1];
            var p3 = _parameters.RampingUpFormula[2];
            return (float) (p1 * Math.Pow(delta, p2) + p3);
        }

        var x1 = _parameters.RampingDownFormula[0];
        var x2 = _parameters.RampingDownFormula[1];
        var x3 = _parameters.RampingDownFormula[2];
        return (float)(x1 * Math.Pow(delta, 2) + x2 * delta + x3);
    }
}
