using Flash.DataModel.Converters;
using Flash.DataModel.Profile;
using Flash.DataModel.RunSteps;
using Flash.DataModel.Tasks;
using Flash.Common.Services.SystemInfo.Abstractions;
using Flash.Features.Business.PlateProcessing.Operator.Commands.Concrete.Normal.ImagingCommand.ImageManager;
using Flash.Infrastructure.DeviceAdapters.CameraAdapter.Abstraction.Models;
using Flash.Infrastructure.DeviceAdapters.CameraAdapter.Core;
using Flash.Features.Business.TaskRunTimeEstimators.Core;
using Flash.Features.Business.TaskRunTimeEstimators.Core.Estimators.PrimeAndRoll;
using Flash.Features.Business.TaskRunTimeEstimators.Core.Estimators.Thermocycle;
using Flash.Module.Thermocycler.FunctionalFeatures;
using Flash.Features.LowLevel.AutoFocus.Abstractions;
using Flash.Features.LowLevel.AutoFocus.Core.Enums;
using Flash.Features.LowLevel.AutoFocus.Core.Models;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Registrations;
using Koyashiro.PngChunkUtil;
using log4net;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Talbetra.Flash.Common.Logger;
using Talbetra.Flash.Driver.Motor;
using Xunit;

namespace Flash.UIService.Tests.Plates;

/// <summary>
/// The rules plate processing rests on: focus peak detection, time estimation, PNG metadata chunks.
/// </summary>
[Collection("Config")]
public class PlateRulesTests
{
    private static readonly ICSWLogger Logger = new CSWLogger(LogManager.GetLogger(typeof(PlateRulesTests)));

    public PlateRulesTests() => Directory.SetCurrentDirectory(AppContext.BaseDirectory);

    private static FocusPointCollection Samples(params double[] scores)
    {
        var collection = new FocusPointCollection();
        for (var i = 0; i < scores.Length; i++)
        {
            collection.Add(new FocusPoint(10 + i * 0.1, scores[i]));
        }

        return collection;
    }

    [Fact]
    public void FocusPeakInsideTheSamplesIsDetected()
    {
        var best = Samples(1, 3, 7, 4, 2).GetBestFocusPoint(out var result);

        Assert.Equal(BestFocusResult.PeakDetected, result);
        Assert.Equal(10.2, best.Z, 3);
    }

    [Fact]
    public void FocusStillRisingAtTheLastSampleAsksForMore()
    {
        Samples(1, 2, 3).GetBestFocusPoint(out var result);

        Assert.Equal(BestFocusResult.IncreasingSlope, result);
    }

    [Fact]
    public void FlatFocusFromTheSimulatedCameraEndsTheSearchInTheMiddle()
    {
        var best = Samples(5, 5, 5, 5, 5).GetBestFocusPoint(out var result);

        Assert.Equal(BestFocusResult.SimulationDetected, result);
        Assert.Equal(10.2, best.Z, 3);
    }

    [Fact]
    public void PrimeAndRollTimeTakesTheLongerOfWaypointFillingAndTheSetFilling()
    {
        var services = new ServiceCollection();
        services.AddSingleton(Logger);
        services.AddCacheService();
        var parameters = new PrimerRollerEstimationParameters(services.BuildServiceProvider().GetRequiredService<ICacheService>());
        var estimator = new TaskRunTimeEstimator(null, new PrimeAndRollTimeEstimator(parameters), null);
        var waypoints = new List<FlashMotorTarget> { new(100, 1, 1) };
        var task = new PrimeAndRollTask(0, false, waypoints, new TaskProgressInfo(), null);

        var time = estimator.EstimateExecutionTime(task);

        // handling 25000 + 3000 + 15000 + 3000, roll 5000 + 20000, filling 100 mm at 1 mm/s, homing 10000
        Assert.Equal(TimeSpan.FromMilliseconds(181000), time);
    }

    /// <summary>No over/undershoot steps; blocks start at 25 °C.</summary>
    private sealed class PlainCycles : IOverUndershootFunction
    {
        public IReadOnlyList<ThermocycleProfileCycling> GetCyclesWithOverUndershoot(IReadOnlyList<ThermocycleProfileCycling> cycles) => cycles;
        public float MinAmbientTemperature => 25;
    }

    [Fact]
    public void ThermocycleTimeRampsWithTheFormulaForLargeStepsAndAtTheStepSpeedForSmallOnes()
    {
        var services = new ServiceCollection();
        services.AddSingleton(Logger);
        services.AddCacheService();
        var parameters = new ThermocycleEstimationParameters(services.BuildServiceProvider().GetRequiredService<ICacheService>());
        var estimator = new ThermocycleTimeEstimator(Logger, parameters, new PlainCycles());
        var runStep = new ThermocycleRunStep
        {
            Cycles = new List<ThermocycleProfileCycling>
            {
                new() { NumberOfCycles = 1, CyclingSteps = new List<ThermocycleProfileStep> { new(95, 10, 2), new(93, 5, 2) } }
            }
        };

        var time = estimator.EstimateExecutionTime(new ThermocycleTask(runStep, new TaskProgressInfo(), null));

        // handling 25000 + 20000, start 8000 + 2000, end 2000 + 60000;
        // 25 -> 95 °C: 70 / (0.9 * 70^0.3 + 0.5) s + 10 s; 95 -> 93 °C: 2 / 2 * 1.22 s + 5 s
        var ramp = 70 / (0.9 * Math.Pow(70, 0.3) + 0.5);
        Assert.Equal(117000 + (ramp + 10) * 1000 + 6220, time.TotalMilliseconds, 0);
    }

    [Fact]
    public void ThermocycleStepConverterReadsASingleStepAsOneStep()
    {
        var step = JsonConvert.DeserializeObject<ThermocycleProfileStep>(
            "{ \"index\": 0, \"temperature\": 60.0, \"duration\": 30, \"rampingSpeed\": 2.0 }", new ThermocycleProfileStepConverter());

        Assert.Equal((60f, 30), (step.Temperature, step.Duration));
    }

    private sealed class Linux : ISystemInformationProvider
    {
        public bool IsLinux => true;
        public bool IsWindows => false;
        public string GetSystemInformation() => "Linux";
        public void ThrowIfNotLinux() { }
    }

    [Fact]
    public void CapturedImageIsSavedAsPngWithItsMetadataInTextChunksBeforeTheImageData()
    {
        var wellPath = Path.Combine(Path.GetTempPath(), $"plate-rules-{Guid.NewGuid():N}");
        var imagePath = Path.Combine(wellPath, "FAM.png");
        var frame = new DefaultFrame(Enumerable.Range(0, 12).Select(i => (byte)(i * 20)).ToArray(), 4, 3, 8, RotationFlag.No,
            DateTime.UtcNow, DateTime.UtcNow, 20000, 6, new BlackLevels(), new Sharpening());
        var helper = new PngMetadataHelper(Logger);
        var metadata = new Dictionary<string, string> { ["Barcode"] = "PLATE-1", ["Channel"] = "FAM" };
        try
        {
            using (var manager = new ImagingCapturedImageManager(Logger, helper, new Linux()))
            {
                manager.AddRange(new List<ImagingCapturedImageData>
                {
                    new() { Frame = frame, WellPath = wellPath, ImagePath = imagePath, Metadata = new(metadata) }
                });
                manager.SaveToDiskAndCleanBuffer();
            }

            Assert.Equal(metadata, helper.ReadMetadata(imagePath));
            var types = PngReader.ReadBytes(File.ReadAllBytes(imagePath)).Select(c => c.ChunkType).ToList();
            Assert.Equal("IHDR", types[0]);
            Assert.True(types.LastIndexOf("tEXt") < types.IndexOf("IDAT"));
        }
        finally
        {
            Directory.Delete(wellPath, true);
        }
    }
}
