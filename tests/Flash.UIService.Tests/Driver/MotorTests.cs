using Flash.Common.Configuration.InstrumentSettings;
using Flash.Driver;
using Flash.Driver.DeviceDependency;
using InstrumentFunctions;
using Flash.Driver.Motor;
using Talbetra.Flash.Driver.Motor;
using Talbetra.Flash.Driver.Motor.Simulation;
using Xunit;

namespace Flash.UIService.Tests.Driver;

[Collection("Config")]
public class MotorTests : IClassFixture<DriverFixture>
{
    private readonly DriverFixture _fixture;

    public MotorTests(DriverFixture fixture) => _fixture = fixture;

    [Fact]
    public void TheShippedSettingsStartTheFakeBus()
    {
        Assert.True(_fixture.Started);
        Assert.IsType<FakeInstrumentFunction>(_fixture.Bus);
    }

    [Fact]
    public void SimulatedMotorHomesAndMoves()
    {
        var motor = _fixture.Motor("Simulator", "HandZ");
        motor.Initialize();

        motor.Home();
        Assert.True(motor.Wait(5000));
        motor.MoveAbsolute(12, double.NaN, double.NaN, true);

        Assert.True(motor.IsHomed);
        Assert.Equal(12, motor.Position, 3);
    }

    [Fact]
    public void SimulatedMotorMovesRelativeByTheDistanceInUserUnits()
    {
        var motor = _fixture.Motor("Simulator", "HandZ");
        motor.Initialize();
        motor.Home();
        Assert.True(motor.Wait(5000));
        motor.MoveAbsolute(10, double.NaN, double.NaN, true);

        motor.MoveRelative(2, double.NaN, double.NaN, true);

        // the 5 mm offset of the mapper counts for positions, not for distances
        Assert.Equal(12, motor.Position, 3);
    }

    [Fact]
    public void TeldedexMotorHomesAndMovesOnTheFakeBusInUserUnits()
    {
        var motor = _fixture.Motor("Teldedex", "HandX");
        motor.Initialize();

        motor.Home();
        Assert.True(motor.Wait(5000));
        motor.MoveAbsolute(10, 100, 500, false);
        Assert.True(motor.Wait(5000));

        Assert.True(motor.IsHomed);
        // (10 mm - 5 mm offset) / 0.01 mm per step
        Assert.Equal(500, motor.PositionN, 3);
        Assert.Equal(10, motor.Position, 3);
    }

    [Fact]
    public void MoveBeyondTheTravelLimitIsRefused()
    {
        var motor = _fixture.Motor("Teldedex", "HandY", upperLimit: 1000);
        motor.Initialize();
        motor.Home();
        Assert.True(motor.Wait(5000));

        // 5 mm + 1000 steps * 0.01 mm = 15 mm is the upper limit
        Assert.ThrowsAny<Exception>(() => motor.MoveAbsolute(16, double.NaN, double.NaN, true));
        Assert.Equal(0, motor.PositionN, 3);
    }

    [Fact]
    public void TravelLimitSetAfterItWasReadIsTheOneReadNext()
    {
        var motor = _fixture.Motor("Teldedex", "HandY", upperLimit: 1000);
        motor.Initialize();
        motor.GetTravelLimits(out _, out var before);

        ((TeldedexMotor)motor.BaseMotor).MaxTravel = 1500;

        motor.GetTravelLimits(out _, out var after);
        // 5 mm offset + 1000 or 1500 steps * 0.01 mm
        Assert.Equal((15, 20), (before, after));
    }

    [Fact]
    public void SimulatedMotionTimeShrinksWithTheTimeModifier()
    {
        // every update of the simulation (10 ms apart) advances the motion by 10 ms times the modifier
        int Updates(int timeModifier)
        {
            var motor = new MotorSimulator(DriverFixture.Setting<MotorSetting>(DriverFixture.MotorJson("Simulator", "Fill", timeModifier: timeModifier)), _fixture.Logger);
            var updates = 0;
            motor.PositionChanged += _ => Interlocked.Increment(ref updates);
            motor.Initialize();
            // 2000 steps at 4000 steps/s and 40000 steps/s²: 600 ms of simulated motion
            motor.MoveAbsolute(2000, 4000, 40000, true);
            return updates;
        }

        Assert.InRange(Updates(1), 58, 62);
        Assert.InRange(Updates(5), 12, 13);
    }

    [Fact]
    public void ShuttingDownAMovingSimulatedMotorReleasesItsWaiters()
    {
        var motor = _fixture.Motor("Simulator", "HandZ", timeModifier: 1);
        motor.Initialize();
        motor.Home();
        Assert.True(motor.Wait(5000));
        motor.MoveAbsolute(20, double.NaN, double.NaN, false);

        motor.Shutdown();

        Assert.True(motor.Wait(1000));
        Assert.False(motor.IsMoving);
    }

    [Fact]
    public void TheCanOpenBusDoesNotStartWithoutItsNativeLibrary()
    {
        var canOpen = new InstrumentFunctionFactory().Create(InstrumentInterfaceType.LinuxCanOpen);

        Assert.IsType<LinuxCanOpenInstrument>(canOpen);
        Assert.False(new InstrumentFunctionLifecycleService(new Bus(canOpen), _fixture.Logger).Initialize());
    }

    [Fact]
    public void CommandsFailWhileTheBusIsNotStarted()
    {
        var setting = DriverFixture.Setting<MotorSetting>(DriverFixture.MotorJson("Teldedex", "PrimingZ"));
        var motor = new TeldedexMotor(new FakeInstrumentFunction(), setting, _fixture.Logger);

        var error = Assert.ThrowsAny<Exception>(() => motor.Initialize());
        Assert.Contains("not been initialized", error.Message);
    }

    private sealed class Bus : Flash.Driver.ITeldedexDependenciesProvider
    {
        public Bus(InstrumentInterface.InstrumentFunction instrumentFunction) => InstrumentFunction = instrumentFunction;

        public InstrumentInterface.InstrumentFunction InstrumentFunction { get; }
    }
}
