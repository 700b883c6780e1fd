/*
 * Configuration pairing a retry count with a retry timeout for health checks; no unit is fixed by
 * this class.
 */
using System.Diagnostics.CodeAnalysis;

namespace Ralsatra.CommonInterfaces.NorvoLio.Models.Configurations
{
    [ExcludeFromCodeCoverage]
    public class HealthCheck
    {
        public int RetryCount { get; set; }

        public int RetryTimeout { get; set; }
    }
}
