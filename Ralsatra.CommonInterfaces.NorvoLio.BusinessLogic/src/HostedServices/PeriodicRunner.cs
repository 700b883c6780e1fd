using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.HostedServices
{
    /// <summary>
    /// A runner doing its work every <see cref="IntervalInSeconds"/> until stopped; Start and Stop may be called again.
    /// </summary>
    public abstract class PeriodicRunner : HostedServiceBase
    {
        private const int DEFAULT_INTERVAL_IN_SECONDS = 60;

        protected PeriodicRunner(ILogger<HostedServiceBase> logger) : base(logger)
        {
        }

        public bool IsRunning { get; private set; }

        protected abstract int IntervalInSeconds { get; }

        public async Task Start()
        {
            if (IsRunning)
            {
                return;
            }

            IsRunning = true;
            await StartAsync(CancellationToken.None);
        }

        public async Task Stop()
        {
            if (!IsRunning)
            {
                return;
            }

            IsRunning = false;
            await StopAsync(CancellationToken.None);
        }

        protected abstract Task DoWork(CancellationToken cancellationToken);

        protected override async Task ExecuteAsync(CancellationToken cancellationToken)
        {
            await Task.Yield();
            var interval = TimeSpan.FromSeconds(IntervalInSeconds > 0 ? IntervalInSeconds : DEFAULT_INTERVAL_IN_SECONDS);
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    await DoWork(cancellationToken);
                    await Task.Delay(interval, cancellationToken);
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                catch (Exception e)
                {
                    Logger.LogError(e, $"{ServiceName} failed");
                    try
                    {
                        await Task.Delay(interval, cancellationToken);
                    }
                    catch (OperationCanceledException)
                    {
                        break;
                    }
                }
            }
        }
    }
}
