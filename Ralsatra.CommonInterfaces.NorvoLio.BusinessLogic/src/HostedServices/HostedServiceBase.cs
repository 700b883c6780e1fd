/*
 * Base class for background services run by the generic host. StartAsync launches the derived
 * ExecuteAsync with a token linked to the host's token, and StopAsync cancels that token and then
 * waits for the work to end.
 */
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.HostedServices
{
    public abstract class HostedServiceBase : IHostedService
    {
        protected readonly ILogger<HostedServiceBase> Logger;

        private CancellationTokenSource _cts;
        private Task _executingTask;

        protected HostedServiceBase(ILogger<HostedServiceBase> logger)
        {
            Logger = logger;
        }

        protected abstract string ServiceName { get; }

        public Task StartAsync(CancellationToken cancellationToken)
        {
            Logger.LogInformation($"Starting {ServiceName} service");

            // A linked source lets StopAsync cancel the work even if the host's start token never
            // fires.
            _cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            _executingTask = ExecuteAsync(_cts.Token);

            // The task is returned only when it has already completed, so an early failure reaches
            // the host and long-running work does not block startup.
            return _executingTask.IsCompleted ? _executingTask : Task.CompletedTask;
        }

        protected abstract Task ExecuteAsync(CancellationToken cancellationToken);

        public async Task StopAsync(CancellationToken cancellationToken)
        {
            if (_executingTask == null)
            {
                return;
            }

            _cts.Cancel();
            // Task.Delay(-1, token) never ends on its own, so this waits until the work finishes
            // or the host's stop token is cancelled.
            await Task.WhenAny(_executingTask, Task.Delay(-1, cancellationToken));
            Logger.LogInformation($"Stopping {ServiceName} service");
        }
    }
}
