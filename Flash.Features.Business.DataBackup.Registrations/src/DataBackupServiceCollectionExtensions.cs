using Flash.Features.Business.DataBackup.Abstractions;
using Microsoft.Extensions.DependencyInjection;

namespace Flash.Features.Business.DataBackup.Registrations;

public static class DataBackupServiceCollectionExtensions
{
    public static IServiceCollection AddDataBackup(this IServiceCollection services)
    {
        services.AddSingleton<IBackupService, BackupService>();
        return services;
    }
}
