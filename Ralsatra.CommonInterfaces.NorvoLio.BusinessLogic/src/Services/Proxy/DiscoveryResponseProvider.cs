/*
 * Builds the reply this node sends to a discovery request from the stored master settings. The
 * node reports itself as a proxy exactly when a master host is configured, and it passes on the
 * master's host and both ports. The message is built synchronously and returned as an already
 * completed task.
 */
using System.Threading.Tasks;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Models;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Master.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Proxy.Interfaces;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Proxy
{
    public class DiscoveryResponseProvider : IDiscoveryResponseProvider
    {
        private readonly IMasterService _masterService;

        public DiscoveryResponseProvider(IMasterService masterService)
        {
            _masterService = masterService;
        }

        public Task<DiscoveryMessage> GetResponseMessage()
        {
            var settings = _masterService.Get();

            // IsResponse marks the message as a reply, and the greeting text is fixed. When no
            // host is set, the host and port fields carry whatever empty values the settings hold.
            return Task.FromResult(new DiscoveryMessage
            {
                IsProxy = !string.IsNullOrEmpty(settings.Host),
                MasterHttpsPortNumber = settings.HttpsPortNumber,
                MasterHttpPortNumber = settings.HttpPortNumber,
                MasterHost = settings.Host,
                IsResponse = true,
                Message = "Hello, I am IDP",
            });
        }
    }
}
