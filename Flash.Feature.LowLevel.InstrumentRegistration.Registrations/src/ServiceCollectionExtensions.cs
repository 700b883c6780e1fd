using Flash.Feature.LowLevel.InstrumentRegistration.Abstractions;
using Flash.Feature.LowLevel.InstrumentRegistration.Core;
using Microsoft.Extensions.DependencyInjection;

namespace Flash.Feature.LowLevel.InstrumentRegistration.Registrations;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddInstrumentRegistration(this IServiceCollection services)
    {
        services.AddTransient<IInstrumentRegistrationService, InstrumentRegistrationService>();
        return services;
    }
}
