using Flash.Features.Business.SupportPackages.Abstractions;
using Flash.Features.Business.SupportPackages.Core.Journal;
using Flash.Features.Business.SupportPackages.Core.Obfuscation;
using Flash.Features.Business.SupportPackages.Core.Obfuscation.Obfuscators;
using Flash.Features.Business.SupportPackages.Core.Obfuscation.Provider;
using Flash.Features.Business.SupportPackages.Core.Service;
using Flash.Features.Business.SupportPackages.Core.Service.Builder;
using Flash.Features.Business.SupportPackages.Core.Service.Generator;
using Flash.Features.Business.SupportPackages.Core.Worker;
using Flash.Storages.Entities.Repositories.Interfaces;
using Microsoft.Extensions.DependencyInjection;

namespace Flash.Features.Business.SupportPackages.Registrations;

public static class SupportPackagesServiceCollectionExtensions
{
    /// <summary>
    /// Support package building (logs, configuration with NorvoLio client id/secret masked, journal and command
    /// outputs zipped), export/upload service and the scheduled upload worker (started and stopped by the application lifecycle).
    /// </summary>
    public static IServiceCollection AddSupportPackages(this IServiceCollection services)
    {
        services.AddSingleton<IFileObfuscator, NorvoLioSettingsObfuscator>();
        services.AddSingleton<IFileObfuscatorProvider, FileObfuscatorProvider>();
        services.AddSingleton<IJournalLogConverter, JournalLogConverter>();
        services.AddSingleton<ISupportPackageBuilder, SupportPackageBuilder>();
        services.AddSingleton<ISupportPackageGenerator, SupportPackageGenerator>();
        services.AddSingleton<ISupportPackageService, SupportPackageService>();
        // The repository is scoped (database context): the worker's loop takes it from a scope of its own.
        services.AddSingleton<ISupportPackageUploadWorker>(sp => ActivatorUtilities.CreateInstance<SupportPackageUploadWorker>(sp,
            new Func<ISynchronizationTaskRepository>(() => sp.CreateScope().ServiceProvider.GetRequiredService<ISynchronizationTaskRepository>())));

        return services;
    }
}
