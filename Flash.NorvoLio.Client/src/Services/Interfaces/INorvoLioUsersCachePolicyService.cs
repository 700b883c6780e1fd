/*
 * Extends how long the service keeps its user cache.
 */
using System.Threading.Tasks;

namespace Flash.NorvoLio.Client.Services.Interfaces;

public interface INorvoLioUsersCachePolicyService
{
    Task ExtendUsersCachePolicyAsync();
}
