/*
 * Reports how much of its memory allowance the database file on disk uses, and restarts the
 * database cleaner when usage passes a threshold. Each run reads the current rollover policy and
 * measures the file size. It then publishes the allocation, the usage and the used fraction as
 * result data. The size decides the status, and can trigger a restart, only when the policy
 * targets memory (Memory or All) and both the allocation and the threshold are set. Otherwise the
 * result is Healthy.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Diagnostics.HealthChecks;
using Microsoft.Extensions.Logging;
using Ralsatra.CommonInterfaces.Common.Extensions;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Helpers;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.HostedServices.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.Entities.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.IO.Abstractions;
using System.Threading;
using System.Threading.Tasks;

namespace Ralsatra.CommonInterfaces.NorvoLio.App.HealthChecks
{
    [ExcludeFromCodeCoverage]
    public class AllocatedMemoryHealthCheck : IHealthCheck
    {
        private readonly IFileSystem _fileSystem;
        private readonly string _databaseFilepath;
        private readonly IDatabaseCleaner _databaseCleaner;
        private readonly ILogger<AllocatedMemoryHealthCheck> _logger;

        public AllocatedMemoryHealthCheck(IConfiguration configuration, IDatabaseCleaner databaseCleaner, IFileSystem fileSystem,
            ILogger<AllocatedMemoryHealthCheck> logger)
        {
            _logger = logger;
            _databaseCleaner = databaseCleaner;
            _fileSystem = fileSystem;
            // The path is resolved once, at construction, from the DefaultConnection entry, so
            // every run measures the same file.
            _databaseFilepath = configuration.GetDatabaseFilePath("DefaultConnection");
        }

        public async Task<HealthCheckResult> CheckHealthAsync(HealthCheckContext context,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            var policy = LogRolloverPolicyManager.GetViewModel();

            var allocatedMemory = policy?.AllocatedMemory;
            var fileInfo = _fileSystem.FileInfo.New(_databaseFilepath);
            // A missing file counts as 0 bytes. It is logged as a warning, so it yields Healthy
            // and never triggers a restart.
            long usedMemory = 0;
            if (!fileInfo.Exists)
            {
                _logger.LogWarning($"{_databaseFilepath} doesn't exist.");
            }
            else
            {
                usedMemory = fileInfo.Length;
            }

            var status = HealthStatus.Healthy;
            var data = new Dictionary<string, object>
            {
                { "AllocatedMemory", allocatedMemory },
                { "UsedMemory", usedMemory },
                { "FractionOfAllocatedMemoryUsed", (float)usedMemory / (float?)allocatedMemory }
            };
            if (((policy?.RolloverPolicy == LogRolloverPolicyFlags.Memory) ||
                (policy?.RolloverPolicy == LogRolloverPolicyFlags.All))
                && allocatedMemory != null && policy?.PercentageThresholdOfRemoving != null)
            {

                // The status is Unhealthy only when usage is strictly above the allocation; equal
                // usage stays Healthy.
                status = usedMemory > allocatedMemory ? HealthStatus.Unhealthy : HealthStatus.Healthy;

                // The threshold is multiplied directly by the allocation, so a value of 0.8 with
                // 1000 allocated restarts above 800. The restart repeats on every probe while
                // usage stays above that.
                if (usedMemory > (policy.PercentageThresholdOfRemoving * (decimal?)allocatedMemory))
                {
                    await _databaseCleaner.Restart();
                }
            }
            
            return new HealthCheckResult(
                               status,
                               $"Allocated Memory status",
                               null,
                               new ReadOnlyDictionary<string, object>(data));
        }

    }
}
