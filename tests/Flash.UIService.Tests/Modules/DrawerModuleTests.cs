using Flash.Common.ServiceResponse;
using Flash.DataModel.Modules;
using Xunit;

namespace Flash.UIService.Tests.Modules;

[Collection("Config")]
public class DrawerModuleTests : IClassFixture<ModulesFixture>
{
    private readonly ModulesFixture _fixture;

    public DrawerModuleTests(ModulesFixture fixture) => _fixture = fixture;

    [Fact]
    public void InitializeHomeEjectRetractAndReadSlots()
    {
        var drawer = _fixture.Drawer();
        drawer.Initialize();
        drawer.Home();
        Assert.Equal(DrawerModuleState.Homed, drawer.CurrentState);

        drawer.Eject();
        Assert.Equal(DrawerModuleState.Ejected, drawer.CurrentState);
        Assert.True(drawer.DrawerArm.Actuator.IsFullyActivated);

        drawer.Retract();
        Assert.Equal(DrawerModuleState.Homed, drawer.CurrentState);
        Assert.False(drawer.IsPlateExist(0, out var code));
        Assert.Equal(ServiceResponseCode.Success, code);
        Assert.False(drawer.IsTopSealExist(3, out _));
    }

    [Fact]
    public void RetractIsRefusedWhileHomed()
    {
        var drawer = _fixture.Drawer(1);
        drawer.Initialize();
        drawer.Home();

        Assert.Throws<ServiceResponseException>(drawer.Retract);
        Assert.Equal(DrawerModuleState.Homed, drawer.CurrentState);
    }
}
