using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.HostedServices.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Common.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Proxy.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Configurations;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.HostedServices
{
    /// <summary>
    /// Deletes the users and clients cached from a master server longer ago than the users-cache setting.
    /// </summary>
    public class CachedUsersCleaner : PeriodicRunner, ICachedUsersCleaner
    {
        private readonly IServiceScopeFactory _scopeFactory;
        private readonly HostedServiceSettings _settings;

        public CachedUsersCleaner(IServiceScopeFactory scopeFactory, IOptions<HostedServiceSettings> settings, ILogger<HostedServiceBase> logger)
            : base(logger)
        {
            _scopeFactory = scopeFactory;
            _settings = settings.Value;
        }

        protected override string ServiceName => "cached users cleaner";

        protected override int IntervalInSeconds => _settings.CachedUsersCleaner;

        protected override async Task DoWork(CancellationToken cancellationToken)
        {
            using var scope = _scopeFactory.CreateScope();
            var daysToLive = (await scope.ServiceProvider.GetRequiredService<ISettingsService>().GetUsersCacheSettings()).DaysToLive;
            var proxyUserClientService = scope.ServiceProvider.GetRequiredService<IProxyUserClientService>();
            await proxyUserClientService.DeleteOutdatedUsers(daysToLive);
            await proxyUserClientService.DeleteOutdatedClients(daysToLive);
        }
    }
}
