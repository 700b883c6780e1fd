using System.Collections.Generic;

namespace Ralsatra.CommonInterfaces.Common.Models.Interfaces
{
    /// <summary>
    /// Paths served locally even when requests are forwarded to a master server.
    /// </summary>
    public interface IExcludedEndpointsProvider
    {
        IList<Exclusion> ExcludedEndpoints { get; }

        bool IsExcluded(string value, bool includeDiscoveryEndpoint);
    }
}
