/*
 * Reports master connectivity as a health check. The status is Healthy when no master host is set
 * or the master reports healthy, and Unhealthy otherwise. Every result carries a Master property
 * holding the host or "not defined".
 */
using Microsoft.Extensions.Diagnostics.HealthChecks;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Helpers;

namespace Ralsatra.CommonInterfaces.NorvoLio.App.HealthChecks
{
    [ExcludeFromCodeCoverage]
    public class MasterStatusHealthCheck : IHealthCheck
    {
        public async Task<HealthCheckResult> CheckHealthAsync(HealthCheckContext context,
                                                              CancellationToken cancellationToken = new CancellationToken())
        {
            // Get runs on the thread pool. The token only prevents it from starting if it is
            // already cancelled and does not interrupt it once running.
            var masterUrlManager = await Task.Run(MasterUrlManager.Get, cancellationToken);
            // Here a whitespace-only Host counts as unset, while OnlineModeFilter treats only null
            // or empty as unset.
            var isHealthy = string.IsNullOrWhiteSpace(masterUrlManager.Host) ? HealthStatus.Healthy
                                                                             : masterUrlManager.IsHealthy ? HealthStatus.Healthy
                                                                                                          : HealthStatus.Unhealthy;

            var properties = new Dictionary<string, object>
            {
                { "Master", string.IsNullOrWhiteSpace(masterUrlManager.Host) ? "not defined" : masterUrlManager.Host }
            };
            // The description is fixed and no exception is attached, so the status and the Master
            // property carry all the information.
            return new HealthCheckResult(isHealthy, "Master status", null, new ReadOnlyDictionary<string, object>(properties));
        }
    }
}
