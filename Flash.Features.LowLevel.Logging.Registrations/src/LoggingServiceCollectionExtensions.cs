using log4net;
using Microsoft.Extensions.DependencyInjection;
using Talbetra.Flash.Common.Logger;

namespace Flash.Features.LowLevel.Logging.Registrations;

public static class LoggingServiceCollectionExtensions
{
    public const string CswLoggerName = "CSWLogger";

    /// <summary>
    /// The control software's logger (<see cref="ICSWLogger"/>), one for the whole program.
    /// </summary>
    public static IServiceCollection AddCswLogging(this IServiceCollection services)
    {
        services.AddSingleton<ICSWLogger>(_ => new CSWLogger(LogManager.GetLogger(typeof(CSWLogger).Assembly, CswLoggerName)));
        return services;
    }
}
