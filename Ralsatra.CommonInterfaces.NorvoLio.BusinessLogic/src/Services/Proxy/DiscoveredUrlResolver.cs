using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System.Threading.Tasks;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Models;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Master.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Proxy.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Proxy
{
    public class DiscoveredUrlResolver : IDiscoveredUrlResolver
    {
        private readonly ILogger<DiscoveredUrlResolver> _logger;
        private readonly IMasterService _masterService;

        public DiscoveredUrlResolver(ILogger<DiscoveredUrlResolver> logger, IMasterService masterService)
        {
            _logger = logger;
            _masterService = masterService;
        }

        public async Task ResolveUrl(DiscoveryMessage receivedObject, string currentHost)
        {
            if (string.IsNullOrEmpty(currentHost) && receivedObject.IsProxy == true)
            {
                var masterUrl = "https://" + receivedObject.MasterHost;
                if (receivedObject.MasterHttpsPortNumber != null)
                {
                    masterUrl = string.Format("{0}:{1}", masterUrl, receivedObject.MasterHttpsPortNumber);
                }

                _logger.LogInformation("Setting '" + masterUrl + "' (received from the UDP discovery) as the Master URL");

                var setMasterUrl = await _masterService.Set(new MasterUrlSetting()
                {
                    Host = receivedObject.MasterHost,
                    HttpsPortNumber = receivedObject.MasterHttpsPortNumber,
                    HttpPortNumber = receivedObject.MasterHttpPortNumber
                }, null);
                _logger.LogInformation("Master response: " + JsonConvert.SerializeObject(setMasterUrl));
            }
        }
    }
}
