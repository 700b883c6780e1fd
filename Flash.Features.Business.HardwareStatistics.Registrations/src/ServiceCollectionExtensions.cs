using Flash.Features.Business.HardwareStatistics.Abstractions;
using Flash.Features.Business.HardwareStatistics.Core;
using Microsoft.Extensions.DependencyInjection;

namespace Flash.Features.Business.HardwareStatistics.Registrations
{
    public static class ServiceCollectionExtensions
    {
        /// <summary>
        /// Registers the imager and primer roller statistics; each thermocycler's statistic is made
        /// with its module (<see cref="ThermocyclerStatisticsService"/>).
        /// </summary>
        public static IServiceCollection AddModulesStatistics(this IServiceCollection services)
        {
            services.AddSingleton<IImagerStatisticsService, ImagerStatisticsService>();
            services.AddSingleton<IPrimerRollerStatisticsService, PrimerRollerStatisticsService>();

            return services;
        }
    }
}
