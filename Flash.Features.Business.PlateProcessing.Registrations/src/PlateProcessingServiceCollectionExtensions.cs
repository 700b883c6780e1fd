using Flash.Features.Business.PlateProcessing.Abstractions;
using Flash.Features.Business.PlateProcessing.Core;
using Flash.Features.Business.PlateProcessing.Core.TaskSequencer;
using Flash.Features.Business.PlateProcessing.Operator.Operator.State;
using Microsoft.Extensions.DependencyInjection;

namespace Flash.Features.Business.PlateProcessing.Registrations;

public static class PlateProcessingServiceCollectionExtensions
{
    /// <summary>
    /// Plate processing: run steps made into tasks, and the buffer of plate updates that the hosted
    /// manager sends to the UI every second; the container of the plates' running commands.
    /// </summary>
    public static IServiceCollection AddPlateProcessingFeature(this IServiceCollection services)
    {
        services.AddSingleton<IRunStepToTaskConverter, RunStepToTaskConverter>();
        services.AddSingleton<IFlashPlateMessageBuffer, FlashPlateMessageBuffer>();
        services.AddSingleton<ICommandsContainer, CommandsContainer>();
        services.AddHostedService<FlashPlateMessageBufferManager>();
        return services;
    }
}
