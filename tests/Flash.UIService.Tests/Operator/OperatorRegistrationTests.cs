using Flash.Features.Business.PlateProcessing.Abstractions;
using Flash.Features.Business.PlateProcessing.Operator.Operator;
using Flash.Features.Business.PlateProcessing.Operator.Operator.Drawer;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Flash.UIService.Tests.Operator;

[Collection("Config")]
public class OperatorRegistrationTests
{
    [Fact]
    public void ProgramRegistrationsGiveOneOperatorUnderEachOfItsNames()
    {
        Directory.SetCurrentDirectory(AppContext.BaseDirectory);
        using var provider = ProgramServices.Add(new ServiceCollection()).BuildServiceProvider();

        var normalOperator = provider.GetRequiredService<INormalOperator>();

        Assert.Same(normalOperator, provider.GetRequiredService<NormalOperator>());
        Assert.Same(normalOperator, provider.GetRequiredService<INormalOperatorInitializer>());
        Assert.NotNull(provider.GetRequiredService<IDrawerService>());
        Assert.NotNull(provider.GetRequiredService<IAvailableSlotHelper>());
    }
}
