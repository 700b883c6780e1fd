using Flash.DataModel.EventArguments;
using Flash.Features.Business.PlateProcessing.Abstractions;
using Flash.Features.Business.PlateProcessing.Abstractions.TaskSequencer;
using Flash.Features.Business.PlateProcessing.Abstractions.TaskSequencer.PlatePriority;
using Flash.Features.Business.PlateProcessing.Core;
using Flash.Features.Business.PlateProcessing.Core.TaskSequencer;
using Flash.Features.Business.PlateProcessing.Operator.Operator.State;
using Flash.Infrastructure.Messaging.Abstractions.Messages;
using MediatR;
using Microsoft.Extensions.DependencyInjection;

namespace Flash.Features.Business.PlateProcessing.Registrations;

public static class PlateProcessingServiceCollectionExtensions
{
    /// <summary>
    /// Plate processing: the task sequencer (plates and their tasks), the event hub that hands its plate events
    /// on (one instance, subscribed once), run steps made into tasks, and the buffer of plate updates that the hosted
    /// manager sends to the UI every second; the container of the plates' running commands.
    /// </summary>
    public static IServiceCollection AddPlateProcessingFeature(this IServiceCollection services)
    {
        services.AddSingleton<IRunStepToTaskConverter, RunStepToTaskConverter>();
        services.AddSingleton<IFlashPlateMessageBuffer, FlashPlateMessageBuffer>();
        services.AddSingleton<ICommandsContainer, CommandsContainer>();
        services.AddSingleton<TaskSequencer>();
        services.AddSingleton<ITaskSequencer>(provider => provider.GetRequiredService<TaskSequencer>());
        services.AddSingleton<IPlatePriorityController>(provider => provider.GetRequiredService<TaskSequencer>());
        services.AddSingleton<FlashPlateInfoDataEventHub>();
        services.AddSingleton<IFlashPlateInfoDataEventHub>(provider => provider.GetRequiredService<FlashPlateInfoDataEventHub>());
        // the same instance handles the run step messages: AddMessaging's scan then adds no other (each would subscribe again)
        services.AddSingleton<INotificationHandler<RunStepStateChangedMessage<RunStepStateChangedData>>, FlashPlateInfoDataEventHub>(
            provider => provider.GetRequiredService<FlashPlateInfoDataEventHub>());
        services.AddHostedService<FlashPlateMessageBufferManager>();
        return services;
    }
}
