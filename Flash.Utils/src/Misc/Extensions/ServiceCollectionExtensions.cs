/*
 * Registers a service whose implementation is chosen by a flag: both concrete types are registered
 * as transients, and the TService factory resolves one of them.
 */
using Microsoft.Extensions.DependencyInjection;

namespace Flash.Utils.Misc.Extensions
{
    public static class ServiceCollectionExtensions
    {
        /// <summary>
        /// simulationMode is captured at registration, so the choice is fixed for the container's
        /// lifetime; each resolve of TService builds a new instance of the chosen type.
        /// </summary>
        public static void ChooseImplementation<TService, TSimulationImplementation, TRealImplementation>(this IServiceCollection services, bool simulationMode) where TService : class where TSimulationImplementation : class, TService where TRealImplementation : class, TService
        {
            services.AddTransient<TSimulationImplementation>();
            services.AddTransient<TRealImplementation>();
            services.AddTransient<TService>(service => simulationMode
                ? (TService) service.GetRequiredService<TSimulationImplementation>()
                : (TService) service.GetRequiredService<TRealImplementation>());
        }
    }
}
