using Flash.Features.LowLevel.InstrumentBuilder.Abstractions;
using Microsoft.Extensions.DependencyInjection;

namespace Flash.Features.LowLevel.InstrumentBuilder.Registrations;

public static class InstrumentBuilderServiceCollectionExtensions
{
    /// <summary>
    /// The instrument's modules, built from their settings when first asked for (one set for the whole program).
    /// </summary>
    public static IServiceCollection AddInstrumentBuilderRegistration(this IServiceCollection services)
    {
        services.AddSingleton<IInstrumentModules>(sp => new InstrumentModules(sp));
        return services;
    }
}
