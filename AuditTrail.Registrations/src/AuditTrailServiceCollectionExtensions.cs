using Flash.Features.LowLevel.AuditTrail;
using Flash.Features.LowLevel.AuditTrail.Abstractions;
using Microsoft.Extensions.DependencyInjection;

namespace AuditTrail.Registrations;

public static class AuditTrailServiceCollectionExtensions
{
    /// <summary>
    /// The audit-trail service (needs the database: ConfigureFlashEntitiesServices).
    /// </summary>
    public static IServiceCollection AddAuditTrail(this IServiceCollection services)
    {
        services.AddSingleton<IAuditTrailService, AuditTrailService>();
        return services;
    }
}
