using Flash.Features.Business.LabwareFiles.Abstractions;
using Flash.Storages.MicroplateStore;
using Flash.Storages.MicroplateStore.Abstractions;
using Microsoft.Extensions.DependencyInjection;

namespace Flash.Storages.Registrations;

public static class MicroplateStoreServiceCollectionExtensions
{
    /// <summary>
    /// The plate-type definitions and their loading from the labware files.
    /// </summary>
    public static IServiceCollection AddMicroplateStore(this IServiceCollection services)
    {
        services.AddSingleton<IMicroplateReferenceRepository, MicroplateReferenceRepository>();
        services.AddSingleton<IMicroplateReferenceRepositoryUpdater, MicroplateReferenceRepositoryUpdater>();
        return services;
    }
}
