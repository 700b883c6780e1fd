using Flash.Features.Business.PlateProcessing.Abstractions;
using Flash.Features.Business.PlateProcessing.Operator.Commands.Concrete.Normal.ImagingCommand.ImageManager;
using Flash.Features.Business.PlateProcessing.Operator.Helpers;
using Flash.Features.Business.PlateProcessing.Operator.Operator;
using Flash.Features.Business.PlateProcessing.Operator.Operator.Drawer;
using Flash.Features.Business.PlateProcessing.Operator.Operator.State;
using Flash.Features.Business.PlateProcessing.Operator.Operator.Validation;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Flash.Features.Business.PlateProcessing.Registrations;

public static class OperatorServiceCollectionExtensions
{
    /// <summary>
    /// The normal operator (one instance: the task sequencer, the start-up and the drawer service take it
    /// under its interfaces or as itself), the drawer service, the running commands, the free-slot helper
    /// and what the operator's commands use: TC compatibility, profile validation, imaging channels, PNG metadata.
    /// </summary>
    public static IServiceCollection ConfigureFlashOperatorServices(this IServiceCollection services)
    {
        services.TryAddSingleton<ICommandsContainer, CommandsContainer>();
        services.AddSingleton<ITcCompatibilityChecker, TcCompatibilityChecker>();
        services.AddSingleton<IProfileValidator, ProfileValidator>();
        services.AddSingleton<IImagingChannelsProvider, ImagingChannelsProvider>();
        services.AddSingleton<IPngMetadataHelper, PngMetadataHelper>();
        services.AddSingleton<NormalOperator>();
        services.AddSingleton<INormalOperator>(provider => provider.GetRequiredService<NormalOperator>());
        services.AddSingleton<INormalOperatorInitializer>(provider => provider.GetRequiredService<NormalOperator>());
        services.AddSingleton<IDrawerService, DrawerService>();
        services.AddSingleton<IAvailableSlotHelper, AvailableSlotHelper>();
        return services;
    }
}
