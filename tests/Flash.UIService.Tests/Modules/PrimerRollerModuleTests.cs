using Flash.Common.ServiceResponse;
using Flash.DataModel.Modules;
using Talbetra.Flash.Driver.Motor;
using Xunit;

namespace Flash.UIService.Tests.Modules;

[Collection("Config")]
public class PrimerRollerModuleTests : IClassFixture<ModulesFixture>
{
    private readonly ModulesFixture _fixture;

    public PrimerRollerModuleTests(ModulesFixture fixture) => _fixture = fixture;

    [Fact]
    public void ClampsFillsAndRolls()
    {
        var primerRoller = _fixture.PrimerRoller();
        primerRoller.Initialize();
        primerRoller.Home();
        primerRoller.UnClamp();
        Assert.Equal(PrimerRollerModuleState.PressureArmUnClamped, primerRoller.CurrentState);

        primerRoller.Clamp();
        Assert.Equal(PrimerRollerModuleState.RollClamped, primerRoller.CurrentState);
        primerRoller.PrepareToRoll();
        primerRoller.Fill(new FlashMotorTarget(12, 100, 500), new FlashMotorTarget(30, 100, 500));
        Assert.Equal(30, primerRoller.GetCurrentFillArmPosition(), 1);
        primerRoller.Roll();

        Assert.Equal(PrimerRollerModuleState.PrimerRollRolled, primerRoller.CurrentState);
        Assert.True(primerRoller.IsReadyToUnclamp());
        primerRoller.IncrementModuleUsageCount();
        primerRoller.SaveStatistics();
        Assert.True(File.Exists(Path.Combine(AppContext.BaseDirectory, "Config", "PrimerRoller", "PrimerRoller.var.json")));
    }

    [Fact]
    public void ClampNeedsAnOpenPressureArm()
    {
        var primerRoller = _fixture.PrimerRoller();
        primerRoller.Initialize();
        primerRoller.Home();

        Assert.Throws<ServiceResponseException>(primerRoller.Clamp);
        Assert.Equal(PrimerRollerModuleState.Initialized, primerRoller.CurrentState);
    }
}
