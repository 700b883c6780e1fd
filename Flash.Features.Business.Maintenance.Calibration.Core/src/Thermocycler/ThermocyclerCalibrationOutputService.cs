/*
 * Turns a finished calibration run into pass/fail results for each nominal temperature. For each
 * index i of the nominal temperatures, it logs every zone sensor's reading at i. It then runs five
 * checks in a fixed order: average accuracy, minimum deviation, maximum deviation, standard
 * deviation, and max-min spread. Each check compares against the limit at index i in settings read
 * once from the cache in the constructor. Reported numbers are rounded to three decimals, but
 * pass/fail uses the unrounded values.
 */
using Flash.Configuration;
using Flash.Features.Business.Maintenance.Calibration.Abstractions;
using Flash.Features.Business.Maintenance.Calibration.Abstractions.Models;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver.ThermoController;

namespace Flash.Features.Business.Maintenance.Calibration.Core.Thermocycler;

public class ThermocyclerCalibrationOutputService : IThermocyclerCalibrationOutputService
{
    /// <summary>
    /// Decimal places used when rounding every reported number.
    /// </summary>
    private const int ROUND_PRECISION = 3;
    private readonly ICSWLogger _logger;
    private readonly ThermocycleCalibrationSettings _setting;

    public ThermocyclerCalibrationOutputService(ICSWLogger logger,
        ICacheService cacheService)
    {
        // Read once here, so settings changed in the cache later do not affect this instance.
        _setting = cacheService.GetCyclerCalibrationSettings();
        _logger = logger;
    }

    public CyclerMaintenanceOutput[] Calculate(CyclerMaintenanceCompletedEventArgs maintenanceResult)
    {
        var output = new List<CyclerMaintenanceOutput>();
        // A null result gives an empty array rather than an exception.
        if (maintenanceResult is null)
        {
            return output.ToArray();
        }

        // Index i must be valid for every zone's MeasuredTemp and for the Tolerance and
        // Homogeneity arrays, or indexing throws.
        for (var i = 0; i < maintenanceResult.CalibrationTemperature.MeasuredTemp.Length; i++)
        {
            // Log measured temp
            _logger.LogInfo($"Peltier Zones at Nominal Temperature {maintenanceResult.CalibrationTemperature.MeasuredTemp[i]} degC");
            for (var x = 0; x < maintenanceResult.Zones.Length; x++)
            {
                _logger.LogInfo($"Sensor {x + 1}: {maintenanceResult.Zones[x].MeasuredTemp[i]} degC");
            }

            // The order here is the order of Values in each output entry.
            var values = new List<CyclerMaintenanceTempOutput>
            {
                CalculateAccuracy(maintenanceResult, i),
                CalculateMin(maintenanceResult, i),
                CalculateMax(maintenanceResult, i),
                CalculateHomogeneityStd(maintenanceResult, i),
                CalculateHomogeneityMinMax(maintenanceResult, i),
            };
            output.Add(new CyclerMaintenanceOutput
            {
                Temperature = maintenanceResult.CalibrationTemperature.MeasuredTemp[i],
                Values = values.ToArray()
            });
        }

        return output.ToArray();
    }

    private CyclerMaintenanceTempOutput CalculateAccuracy(CyclerMaintenanceCompletedEventArgs maintenanceResult, int i)
    {
        _logger.LogInfo("Temperature Accuracy:");
        // Temperature Accuracy relative to set point
        var averageTemp = maintenanceResult.Zones.Sum(x => x.MeasuredTemp[i]) / maintenanceResult.Zones.Length;
        var diff = Math.Abs(maintenanceResult.CalibrationTemperature.MeasuredTemp[i] - averageTemp);
        var allowedDeviation = _setting.Tolerance[i];
        var result = new CyclerMaintenanceTempOutput
        {
            TempType = CyclerMaintenanceTempType.Accuracy,
            Measured = Math.Round(averageTemp, ROUND_PRECISION),
            AllowedDeviation = Math.Round(allowedDeviation, ROUND_PRECISION),
            Difference = Math.Round(diff, ROUND_PRECISION),
            Passed = diff <= allowedDeviation
        };
        _logger.LogInfo(
            $"Result {(result.Passed ? "PASS" : "FAIL")}. Measured: {result.Measured}, Difference: {result.Difference}, Allowed Deviation: {result.AllowedDeviation}");
        return result;
    }
    private CyclerMaintenanceTempOutput CalculateHomogeneityMinMax(CyclerMaintenanceCompletedEventArgs maintenanceResult, int i)
    {
        _logger.LogInfo("Temperature Homogeneity (StdDev):");
        // Min and Max throw on an empty Zones array.
        var minTemp = maintenanceResult.Zones.Min(x => x.MeasuredTemp[i]);
        var maxTemp = maintenanceResult.Zones.Max(x => x.MeasuredTemp[i]);
        // The spread is max minus min, e.g. 95.3 − 94.8 = 0.5, checked against Homogeneity[i]
        // rather than Tolerance[i].
        var difference = maxTemp - minTemp;
        // Temperature Homogeneity
        var result = new CyclerMaintenanceTempOutput
        {
            TempType = CyclerMaintenanceTempType.Homogeneity,
            Measured = Math.Round(difference, ROUND_PRECISION),
            AllowedDeviation = Math.Round(_setting.Homogeneity[i], ROUND_PRECISION),
            Passed = difference <= _setting.Homogeneity[i]
        };
        _logger.LogInfo(
            $"Result {(result.Passed ? "PASS" : "FAIL")}. Measured: {result.Measured}, Difference: {result.Difference}, Allowed Deviation: {result.AllowedDeviation}");
        return result;
    }

    private CyclerMaintenanceTempOutput CalculateHomogeneityStd(CyclerMaintenanceCompletedEventArgs maintenanceResult,int i)
    {
        _logger.LogInfo("Temperature Homogeneity (StdDev):");
        var avg = maintenanceResult.Zones.Sum(x => x.MeasuredTemp[i]) / maintenanceResult.Zones.Length;
        // Sample variance divides by n−1. For 94.8, 95.1 and 95.3: the squared deviations sum to
        // about 0.1267, divided by 2 that is about 0.0633, and the square root is about 0.252. A
        // single zone gives 0/0, which is NaN, so the check fails.
        var variance = maintenanceResult.Zones.Sum(x => Math.Pow(x.MeasuredTemp[i] - avg, 2)) / (maintenanceResult.Zones.Length - 1);
        var diff = (float)Math.Sqrt(variance);
        var allowedDeviation = _setting.Tolerance[i];
        // Temperature Homogeneity
        var result = new CyclerMaintenanceTempOutput
        {
            TempType = CyclerMaintenanceTempType.DeviationStd,
            Measured = Math.Round(diff, ROUND_PRECISION),
            AllowedDeviation = Math.Round(allowedDeviation, ROUND_PRECISION),
            Passed = diff <= allowedDeviation
        };
        _logger.LogInfo(
            $"Result {(result.Passed ? "PASS" : "FAIL")}. Measured: {result.Measured}, Difference: {result.Difference}, Allowed Deviation: {result.AllowedDeviation}");
        return result;
    }

    private CyclerMaintenanceTempOutput CalculateMax(CyclerMaintenanceCompletedEventArgs maintenanceResult, int i)
    {
        _logger.LogInfo("Temperature Accuracy Deviation Max:");
        // Only the hottest zone is compared with the nominal. With 95.3 against 95.0, the
        // difference of 0.3 fails a tolerance of 0.25.
        var maxTemp = maintenanceResult.Zones.Max(x => x.MeasuredTemp[i]);
        var diff = Math.Abs(maintenanceResult.CalibrationTemperature.MeasuredTemp[i] - maxTemp);
        var allowedDeviation = _setting.Tolerance[i];
        var result = new CyclerMaintenanceTempOutput
        {
            TempType = CyclerMaintenanceTempType.DeviationMax,
            Measured = Math.Round(maxTemp, ROUND_PRECISION),
            AllowedDeviation = Math.Round(allowedDeviation, ROUND_PRECISION),
            Difference = Math.Round(diff, ROUND_PRECISION),
            Passed = diff <= allowedDeviation
        };
        _logger.LogInfo(
            $"Result {(result.Passed ? "PASS" : "FAIL")}. Measured: {result.Measured}, Difference: {result.Difference}, Allowed Deviation: {result.AllowedDeviation}");
        return result;
    }

    private CyclerMaintenanceTempOutput CalculateMin(CyclerMaintenanceCompletedEventArgs maintenanceResult, int i)
    {
        _logger.LogInfo("Temperature Accuracy Deviation Min:");
        // Only the coldest zone is compared with the nominal. With 94.8 against 95.0, the
        // difference of 0.2 passes a tolerance of 0.25.
        var minTemp = maintenanceResult.Zones.Min(x => x.MeasuredTemp[i]);
        var diff = Math.Abs(maintenanceResult.CalibrationTemperature.MeasuredTemp[i] - minTemp);
        var allowedDeviation = _setting.Tolerance[i];
        // Temperature Accuracy relative to set point
        var result = new CyclerMaintenanceTempOutput
        {
            TempType = CyclerMaintenanceTempType.DeviationMin,
            Measured = Math.Round(minTemp, ROUND_PRECISION),
            AllowedDeviation = Math.Round(allowedDeviation, ROUND_PRECISION),
            Difference = Math.Round(diff, ROUND_PRECISION),
            Passed = diff <= allowedDeviation
        };
        _logger.LogInfo(
            $"Result {(result.Passed ? "PASS" : "FAIL")}. Measured: {result.Measured}, Difference: {result.Difference}, Allowed Deviation: {result.AllowedDeviation}");
        return result;
    }
}
