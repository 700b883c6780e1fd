using System.Threading.Tasks;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Models;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Common.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Proxy.Interfaces;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Proxy
{
    public class DiscoveryResponseProvider : IDiscoveryResponseProvider
    {
        private readonly ISettingsService _settingsService;

        public DiscoveryResponseProvider(ISettingsService settingsService)
        {
            _settingsService = settingsService;
        }

        public async Task<DiscoveryMessage> GetResponseMessage()
        {
            var settings = await _settingsService.GetMasterUrl();

            return new DiscoveryMessage
            {
                IsProxy = !string.IsNullOrEmpty(settings.Host),
                MasterHttpsPortNumber = settings.HttpsPortNumber,
                MasterHttpPortNumber = settings.HttpPortNumber,
                MasterHost = settings.Host,
                IsResponse = true,
                Message = "Hello, I am IDP",
            };
        }
    }
}
