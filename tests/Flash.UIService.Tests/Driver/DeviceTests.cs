using Flash.Driver.DeviceDependency;
using Flash.Driver.Illuminator;
using Flash.Driver.Memory;
using Flash.Driver.Sensor;
using Flash.Driver.ThermoController;
using Flash.Driver.TwoStateActuator;
using Flash.Features.Business.HardwareStatistics.Abstractions;
using Flash.Storages.Cache.Abstractions;
using Flash.Utils.Time;
using InstrumentInterface;
using Microsoft.Extensions.DependencyInjection;
using Talbetra.Flash.Driver.Illuminator;
using Talbetra.Flash.Driver.Memory;
using Talbetra.Flash.Driver.Motor.PositionMapper;
using Talbetra.Flash.Driver.Sensor;
using Talbetra.Flash.Driver.ThermoController;
using Talbetra.Flash.Driver.TwoStateActuator;
using Xunit;

namespace Flash.UIService.Tests.Driver;

[Collection("Config")]
public class DeviceTests : IClassFixture<DriverFixture>
{
    private readonly DriverFixture _fixture;

    public DeviceTests(DriverFixture fixture) => _fixture = fixture;

    private FakeInstrumentFunction Bus => (FakeInstrumentFunction)_fixture.Bus;

    [Fact]
    public void DrawerActuatorOpensToItsLimitSwitchAndCloses()
    {
        var setting = DriverFixture.Setting<TsActuatorSetting>(DriverFixture.MotorJson("Teldedex", "Drawer1", upperLimit: 1500,
            extra: "\"TsMotorType\": \"Teldedex\", \"ActivationPosition\": \"standard\", \"ActivationVelocityFlag\": \"standard\","));
        var motor = _fixture.Motor("Teldedex", "Drawer1", upperLimit: 1500).BaseMotor;
        var drawer = new TwoStateActuatorFactory(_fixture.Provider, _fixture.Services.GetRequiredService<ICacheService>(), _fixture.Logger)
            .Create(setting, motor, new LinearMotorUnitMapper(setting.PositionMapper, setting.Movement));
        drawer.Initialize();
        drawer.Home();
        Assert.True(drawer.Wait(5000));

        // the drawer opens to the limit switch at the end of its travel (step 1500) and closes to the other one
        drawer.SetValue(true);
        Assert.Equal(1500, motor.Position, 3);
        Assert.True(SpinWait.SpinUntil(() => drawer.IsFullyActivated, 2000));

        drawer.SetValue(false);
        Assert.Equal(0, motor.Position, 3);
        Assert.True(SpinWait.SpinUntil(() => !drawer.IsFullyActivated, 2000));
    }

    [Fact]
    public void PlateSensorReadsThePlatePutOnIt()
    {
        var sensor = new SensorFactory(_fixture.Provider, _fixture.Logger).Create(DriverFixture.Setting<SensorSetting>(
            """{ "Name": "PlateSensor", "Type": "TeldedexPlateModule", "DeviceId": "Cycler2" }"""));
        var changed = new TaskCompletionSource<bool>();
        sensor.ReadingChanged += (_, present) => changed.TrySetResult(present);

        Assert.False(sensor.GetCurrentReading());
        Bus.SetPlatePresence(eDevice.Cycler2, true);

        Assert.True(changed.Task.Wait(2000) && changed.Task.Result);
        Assert.True(sensor.GetCurrentReading());
    }

    [Fact]
    public void HiPowerLedTakesThePowerAsCurrentInItsRange()
    {
        var led = new IlluminatorFactory(_fixture.Provider, _fixture.Logger, new ImagerStatistics()).Create(
            DriverFixture.Setting<IlluminatorSetting>("""
                { "Name": "Led", "Type": "Teldedex", "DeviceId": "LedDriver",
                  "LightSource": { "Power": { "MinCurrent": 0.5, "MaxCurrent": 2.5, "MaxAllowedCurrentDriftForLed": 0.05,
                                              "MinRelativePower": 0, "MaxRelativePower": 90 },
                                   "Fan": { "DeviceId": "LedDisk", "AutoOffTimeout": 60 }, "SafeOperatingTemperature": 80 } }
                """), new Delayer());

        led.SetPowerPercentage(50);
        Assert.Equal(1.5, led.GetPower(), 3);

        // above the relative power limit the LED stays at the limit
        led.SetPowerPercentage(100);
        Assert.Equal(90, led.GetPowerPercentage(), 3);
        led.Shutdown();
    }

    [Fact]
    public void EepromReadsTheStoredCalibrationWord()
    {
        var store = new StoreParameterData(eDevice.CamDisk) { ParameterIndex = 7, ParameterValue = 123456 };
        Bus.StoreParameter(ref store);

        var eeprom = EepromMemoryFactory.Create(DriverFixture.Setting<EEPROMSetting>(
            """{ "Name": "Eeprom", "Type": "Teldedex", "DeviceId": "CamDisk" }"""), _fixture.Provider, _fixture.Logger);

        Assert.Equal(123456u, eeprom.ReadUInt(7));
    }

    [Fact]
    public void SimulatedThermoControllerRampsToTheTargetAndRefusesOutOfRange()
    {
        var cycler = new ThermoControllerFactory(_fixture.Provider, _fixture.Logger).Create(DriverFixture.Setting<ThermoControllerSetting>("""
            { "Name": "TC", "Type": "Simulator", "DeviceId": "Cycler1", "MaxRampRate": 100, "MaxTemperature": 99,
              "MinAmbientTemperature": 25, "MinRampRate": 0.1, "MinTemperature": 4, "EnableTimeout": 10, "RampingTimeoutPercentage": 10 }
            """));
        var reached = new TaskCompletionSource<TCFinalTemperaturesDto>();
        cycler.TemperatureReached += (_, final) => reached.TrySetResult(final);
        cycler.Initialize();
        cycler.Enable();

        cycler.SetTargetTemperature(35, 50);

        Assert.True(reached.Task.Wait(3000));
        Assert.Equal(35, reached.Task.Result.FinalTemperatureForZoneL0, 1);
        Assert.Throws<TemperatureOutOfRangeException>(() => cycler.SetTargetTemperature(120, 50));
        cycler.Disable();
        cycler.Shutdown();
    }

    [Fact]
    public void SimulatedThermoControllerTakesANewTargetWhileRamping()
    {
        var cycler = new ThermoControllerFactory(_fixture.Provider, _fixture.Logger).Create(DriverFixture.Setting<ThermoControllerSetting>("""
            { "Name": "TC", "Type": "Simulator", "DeviceId": "Cycler1", "MaxRampRate": 100, "MaxTemperature": 99,
              "MinAmbientTemperature": 25, "MinRampRate": 0.1, "MinTemperature": 4, "EnableTimeout": 10, "RampingTimeoutPercentage": 10 }
            """));
        var reached = new TaskCompletionSource<TCFinalTemperaturesDto>();
        cycler.TemperatureReached += (_, final) => reached.TrySetResult(final);
        cycler.Initialize();
        cycler.Enable();

        cycler.SetTargetTemperature(95, 20);
        Thread.Sleep(300);
        cycler.SetTargetTemperature(10, 20);

        Assert.True(reached.Task.Wait(5000));
        Assert.Equal(10, reached.Task.Result.FinalTemperatureForZoneL0, 0);
        cycler.Disable();
        cycler.Shutdown();
    }

    private sealed class ImagerStatistics : IImagerStatisticsService
    {
        public void IncrementOnOffLedCycle()
        {
        }

        public void UpdateLedUpTime()
        {
        }

        public void IncrementFilterUsage(Flash.DataModel.Profile.OpticalFilter ledFilter, Flash.DataModel.Profile.OpticalFilter cameraFilter)
        {
        }

        public void IncrementModuleUsageCount(bool save = false)
        {
        }

        public void UpdateCalibrationDate(bool save = false)
        {
        }

        public void SaveStatistics()
        {
        }
    }
}
