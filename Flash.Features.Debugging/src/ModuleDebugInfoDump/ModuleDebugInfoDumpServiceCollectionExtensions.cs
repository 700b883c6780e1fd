using Flash.Common.Services.HardwareInfo.Abstractions;
using Flash.DataModel.Modules;
using Microsoft.Extensions.DependencyInjection;

namespace Flash.Features.Debugging.ModuleDebugInfoDump;

public static class ModuleDebugInfoDumpServiceCollectionExtensions
{
    public static IServiceCollection AddModuleDebugInfoDumper(this IServiceCollection services)
    {
        services.AddSingleton<IModulesDebugInfosDumper>(sp => new ModulesDebugInfosDumper(
            sp.GetRequiredService<IHardwareInfo>().AllModules.OfType<IModuleWithDebugInfos>()));
        return services;
    }
}
