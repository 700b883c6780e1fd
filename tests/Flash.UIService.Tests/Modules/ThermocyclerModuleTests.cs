using Flash.Common.ServiceResponse;
using Flash.DataModel.Modules;
using Talbetra.Flash.Driver.ThermoController;
using Xunit;

namespace Flash.UIService.Tests.Modules;

[Collection("Config")]
public class ThermocyclerModuleTests : IClassFixture<ModulesFixture>
{
    private readonly ModulesFixture _fixture;

    public ThermocyclerModuleTests(ModulesFixture fixture) => _fixture = fixture;

    [Fact]
    public void ClampsRunsATemperatureProfileAndUnclamps()
    {
        var tc = _fixture.Thermocycler();
        tc.Initialize();
        tc.Home();
        var reached = new List<float>();
        tc.TemperatureReached += (_, e) => reached.Add(e.FinalTemperatureForZoneL0);

        tc.Clamp();
        Assert.Equal(TCModuleState.Clamped, tc.CurrentState);
        tc.EnableThermoControl();
        foreach (var target in new[] { 30f, 26f })
        {
            var count = reached.Count;
            tc.SetTemperature(target, 40);
            Assert.True(SpinWait.SpinUntil(() => reached.Count > count, 5000));
            Assert.Equal(target, reached[^1], 0);
        }
        tc.DisableThermoControl();
        tc.UnClamp();

        Assert.Equal(TCModuleState.UnClamped, tc.CurrentState);
        Assert.True(reached.Count >= 2);
    }

    [Fact]
    public void TemperatureIsSetOnlyWhenThermoControlIsEnabled()
    {
        var tc = _fixture.Thermocycler(1);
        tc.Initialize();
        tc.Home();
        tc.Clamp();

        Assert.Throws<ServiceResponseException>(() => tc.SetTemperature(40, 10));
        Assert.Equal(TCModuleState.Idle, tc.CurrentState);
    }
}
