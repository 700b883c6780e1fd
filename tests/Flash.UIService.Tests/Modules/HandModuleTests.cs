using Flash.Common.Coordinate;
using Flash.Common.ServiceResponse;
using Flash.DataModel.Plates;
using Flash.Module.Common.States;
using Flash.Module.Hand;
using Flash.Module.PrimerRoller;
using Talbetra.Flash.Driver.Arm;
using Talbetra.Flash.Driver.Sensor;
using Xunit;

namespace Flash.UIService.Tests.Modules;

[Collection("Config")]
public class HandModuleTests : IClassFixture<ModulesFixture>
{
    private readonly ModulesFixture _fixture;

    public HandModuleTests(ModulesFixture fixture) => _fixture = fixture;

    private HandModule ReadyHand()
    {
        var hand = _fixture.Hand();
        hand.Initialize();
        hand.Home();
        return hand;
    }

    [Fact]
    public void InitializeHomeMoveAndGrip()
    {
        var hand = ReadyHand();
        Assert.Equal(ModuleState.Idle, hand.CurrentState);

        hand.MoveTo(new Coordinates(Axis.X, 30, Axis.Y, 40, Axis.Z, 20));
        Assert.Equal(30, hand.Position[Axis.X], 1);
        Assert.Equal(20, hand.Position[Axis.Z], 1);

        hand.Grip();
        Assert.True(hand.GripperArm.Actuator.IsFullyActivated);
        hand.UnGrip();
        Assert.False(hand.GripperArm.Actuator.IsFullyActivated);
        Assert.Equal(ModuleState.Idle, hand.CurrentState);
    }

    [Fact]
    public void MoveOutsideTheTravelLimitsIsRefusedAndFaultsTheHand()
    {
        var hand = ReadyHand();
        var (_, upper) = hand.GetTravelLimits();

        var ex = Assert.Throws<ServiceResponseException>(() =>
            hand.MoveTo(new Coordinates(Axis.X, upper[Axis.X] + 10, Axis.Y, 0, Axis.Z, 0)));

        Assert.True(hand.HandArm.Motors[ArmAxes.X].Position <= upper[Axis.X]);
        Assert.Equal(ModuleState.Fault, hand.CurrentState);
    }

    [Fact]
    public void PicksAPlateFromADrawerSlotAndStoresItInThePrimerRoller()
    {
        var drawer = _fixture.Drawer();
        ((SensorSimulator<bool>)drawer.Slots[0].PlateSensor.BaseSensor).SetValue(true);
        drawer.Initialize();
        drawer.Home();
        drawer.SetPlateRecognitionInSlots(new bool?[] { true, false, false, false });
        var primerRoller = _fixture.PrimerRoller();
        var hand = ReadyHand();

        hand.Retrieve(new PlatePositionAtDrawer(drawer, 0));
        Assert.False(drawer.IsPlateExist(0));

        hand.Store(new PlatePosition(primerRoller));
        Assert.Equal(ModuleState.Idle, hand.CurrentState);
    }
}
