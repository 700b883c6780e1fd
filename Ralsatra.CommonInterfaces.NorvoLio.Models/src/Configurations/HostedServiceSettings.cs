/*
 * Holds one integer setting for each of four named background jobs, with no unit or range fixed by
 * this class.
 */
using System.Diagnostics.CodeAnalysis;

namespace Ralsatra.CommonInterfaces.NorvoLio.Models.Configurations
{
    [ExcludeFromCodeCoverage]
    public class HostedServiceSettings
    {
        public int MasterStatusChecker { get; set; }

        public int CachedUsersCleaner { get; set; }

        public int DatabaseCleaner { get; set; }

        public int UdpDiscovery { get; set; }
    }
}
