using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Helpers;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.HostedServices.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Master.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Configurations;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.HostedServices
{
    /// <summary>
    /// Checks the master server's health periodically (when one is set).
    /// </summary>
    public class MasterStatusCheckRunner : PeriodicRunner, IMasterStatusCheckRunner
    {
        private readonly IServiceScopeFactory _scopeFactory;
        private readonly HostedServiceSettings _settings;

        public MasterStatusCheckRunner(IServiceScopeFactory scopeFactory, IOptions<HostedServiceSettings> settings, ILogger<HostedServiceBase> logger)
            : base(logger)
        {
            _scopeFactory = scopeFactory;
            _settings = settings.Value;
        }

        protected override string ServiceName => "master status check";

        protected override int IntervalInSeconds => _settings.MasterStatusChecker;

        protected override async Task DoWork(CancellationToken cancellationToken)
        {
            var master = MasterUrlManager.Get();
            if (string.IsNullOrWhiteSpace(master.Host))
            {
                return;
            }

            using var scope = _scopeFactory.CreateScope();
            await scope.ServiceProvider.GetRequiredService<IMasterStatusChecker>().IsHealthy(master.Url);
        }
    }
}
