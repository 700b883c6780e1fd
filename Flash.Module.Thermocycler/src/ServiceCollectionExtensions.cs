using Flash.Features.Business.HardwareStatistics.Core;
using Flash.Module.Thermocycler;
using Flash.Module.Thermocycler.FunctionalFeatures;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Flash.Utils.Time;
using Microsoft.Extensions.DependencyInjection;
using Talbetra.Flash.Common.Logger;
using Flash.Driver;

// Program.cs imports this namespace (capital C); the module's types stay in Flash.Module.Thermocycler.
namespace Flash.Module.ThermoCycler
{
    public static class ServiceCollectionExtensions
    {
        /// <summary>
        /// Registers the two thermocycler modules (settings Thermocycler0 and Thermocycler1), each built by
        /// <see cref="TCModuleBuilder"/> with its own hardware statistic and named after its settings.
        /// </summary>
        public static IServiceCollection ConfigureFlashModuleThermocyclerServices(this IServiceCollection services)
        {
            foreach (var moduleName in new[] { "Thermocycler0", "Thermocycler1" })
            {
                services.AddSingleton<ITCModule>(sp => Build(sp, moduleName));
            }

            return services;
        }

        private static TCModule Build(System.IServiceProvider sp, string moduleName)
        {
            var cache = sp.GetRequiredService<ICacheService>();
            var logger = sp.GetRequiredService<ICSWLogger>();
            var (settings, key) = cache.GetThermocyclerModuleSettings(moduleName);
            var statistics = new ThermocyclerStatisticsService(key, cache, sp.GetRequiredService<IConfigFileSaver>(),
                sp.GetRequiredService<ISystemClock>(), logger);

            var module = new TCModuleBuilder(settings, sp.GetRequiredService<ITeldedexDependenciesProvider>(), statistics,
                sp.GetService<IOverUndershootFunction>(), cache, sp.GetRequiredService<IDelayer>(), logger).Build();
            // Named after its settings, as the code that finds a cycler's settings or plate by module name reads it.
            module.Name = moduleName;
            return module;
        }
    }
}
