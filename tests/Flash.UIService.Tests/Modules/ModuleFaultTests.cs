using Flash.Common.ServiceResponse;
using Flash.Module.Common.States;
using Xunit;

namespace Flash.UIService.Tests.Modules;

[Collection("Config")]
public class ModuleFaultTests : IClassFixture<ModulesFixture>
{
    private readonly ModulesFixture _fixture;

    public ModuleFaultTests(ModulesFixture fixture) => _fixture = fixture;

    [Fact]
    public void FaultIsSeenInTheStateBlocksMovesAndIsCleared()
    {
        var hand = _fixture.Hand();
        hand.Initialize();
        hand.Home();

        hand.SetFault(ServiceResponseCode.HandMovingFault);
        Assert.True(hand.IsFaulted);
        Assert.Equal(ModuleState.Fault, hand.CurrentState);
        Assert.Equal(ServiceResponseCode.HandMovingFault, hand.ErrorCode);
        Assert.Throws<ServiceResponseException>(hand.Grip);

        hand.ClearFault();
        Assert.False(hand.IsFaulted);
        Assert.Equal(ServiceResponseCode.NoError, hand.ErrorCode);
        hand.Home();
        Assert.Equal(ModuleState.Idle, hand.CurrentState);
    }
}
