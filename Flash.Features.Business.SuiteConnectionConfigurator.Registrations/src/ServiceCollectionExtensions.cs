using Flash.Features.Business.SuiteConnectionConfigurator.Abstractions;
using Flash.Features.Business.SuiteConnectionConfigurator.Core;
using Microsoft.Extensions.DependencyInjection;

namespace Flash.Features.Business.SuiteConnectionConfigurator.Registrations;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddSuiteConnectionConfigurator(this IServiceCollection services)
    {
        services.AddTransient<ISoftwareSuiteConfiguration, SoftwareSuiteConfiguration>();
        return services;
    }
}
