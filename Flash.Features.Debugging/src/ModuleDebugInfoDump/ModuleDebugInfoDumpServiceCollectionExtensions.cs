using Microsoft.Extensions.DependencyInjection;

namespace Flash.Features.Debugging.ModuleDebugInfoDump;

public static class ModuleDebugInfoDumpServiceCollectionExtensions
{
    public static IServiceCollection AddModuleDebugInfoDumper(this IServiceCollection services)
    {
        services.AddSingleton<IModulesDebugInfosDumper, ModulesDebugInfosDumper>();
        return services;
    }
}
