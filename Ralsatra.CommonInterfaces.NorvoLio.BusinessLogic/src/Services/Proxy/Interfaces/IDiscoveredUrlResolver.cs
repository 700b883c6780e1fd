/*
 * Declares one asynchronous step that resolves a URL from a received discovery message, given the
 * current host as a string.
 */
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Models;
using System.Threading.Tasks;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Proxy.Interfaces
{
    public interface IDiscoveredUrlResolver
    {
        Task ResolveUrl(DiscoveryMessage receivedObject, string currentHost);
    }
}
