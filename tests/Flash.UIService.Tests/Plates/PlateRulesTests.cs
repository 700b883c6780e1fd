using Flash.DataModel.Profile;
using Flash.DataModel.RunSteps;
using Flash.DataModel.Tasks;
using Flash.Features.Business.PlateProcessing.Operator.Commands.Concrete.Normal.ImagingCommand.ImageManager;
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
    public void ImageMetadataIsStoredInTextChunksBeforeTheImageDataAndReadBack()
    {
        var path = Path.Combine(Path.GetTempPath(), $"plate-rules-{Guid.NewGuid():N}.png");
        try
        {
            File.WriteAllBytes(path, PngWriter.WriteBytes(new[]
            {
                Chunk("IHDR", new byte[] { 0, 0, 0, 1, 0, 0, 0, 1, 8, 0, 0, 0, 0 }),
                Chunk("IDAT", new byte[] { 0x78, 0x9C, 0x63, 0x60, 0x00, 0x00, 0x00, 0x02, 0x00, 0x01 }),
                Chunk("IEND", Array.Empty<byte>())
            }));
            var helper = new PngMetadataHelper(Logger);

            helper.InsertMetadata(path, new Dictionary<string, string> { ["Barcode"] = "PLATE-1", ["Channel"] = "FAM" });

            Assert.Equal("PLATE-1", helper.ReadMetadata(path)["Barcode"]);
            Assert.Equal("FAM", helper.ReadMetadata(path)["Channel"]);
            var types = PngReader.ReadBytes(File.ReadAllBytes(path)).Select(c => c.ChunkType).ToList();
            Assert.True(types.LastIndexOf("tEXt") < types.IndexOf("IDAT"));
        }
        finally
        {
            File.Delete(path);
        }
    }

    private static Chunk Chunk(string type, byte[] data)
    {
        Koyashiro.PngChunkUtil.Chunk.TryCreate(System.Text.Encoding.ASCII.GetBytes(type), data, out var chunk);
        return chunk;
    }
}
