using Flash.Features.Business.LabwareFiles.Abstractions;
using Flash.Features.Business.LabwareFiles.Core;
using Microsoft.Extensions.DependencyInjection;

namespace Flash.Features.Business.LabwareFiles.Registrations;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddLabwareFiles(this IServiceCollection services)
    {
        services.AddTransient<ILabwareSynchronizingService, LabwareSynchronizingService>();
        return services;
    }
}
