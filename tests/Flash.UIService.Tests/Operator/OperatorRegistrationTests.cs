using Flash.DataModel.EventArguments;
using Flash.Features.Business.PlateProcessing.Abstractions;
using Flash.Infrastructure.Messaging.Abstractions.Messages;
using MediatR;
using Flash.Features.Business.PlateProcessing.Operator.Operator;
using Flash.Features.Business.PlateProcessing.Operator.Operator.Drawer;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Flash.UIService.Tests.Operator;

[Collection("Config")]
public class OperatorRegistrationTests
{
    [Fact]
    public void ProgramRegistrationsGiveOneOperatorUnderEachOfItsNamesAndOnePlateEventHub()
    {
        Directory.SetCurrentDirectory(AppContext.BaseDirectory);
        using var provider = ProgramServices.Add(new ServiceCollection()).BuildServiceProvider();

        var normalOperator = provider.GetRequiredService<INormalOperator>();

        Assert.Same(normalOperator, provider.GetRequiredService<NormalOperator>());
        Assert.Same(normalOperator, provider.GetRequiredService<INormalOperatorInitializer>());
        Assert.NotNull(provider.GetRequiredService<IDrawerService>());
        Assert.NotNull(provider.GetRequiredService<IAvailableSlotHelper>());
        // the plate event hub subscribes to the sequencer once: the run step messages go to that one instance
        Assert.Same(provider.GetRequiredService<IFlashPlateInfoDataEventHub>(),
            Assert.Single(provider.GetServices<INotificationHandler<RunStepStateChangedMessage<RunStepStateChangedData>>>()));
    }
}
