using System.Net.Http;
using System.Threading.Tasks;
using Ralsatra.CommonInterfaces.Common.Models.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Helpers;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Proxy.Interfaces;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Proxy
{
    /// <summary>
    /// Points the requests proxy at the master server while it is healthy; forwarded answers go to the dispatcher.
    /// </summary>
    public class MasterProxyTarget : IRequestsProxyTarget
    {
        private readonly IForwardedResponseDispatcher _dispatcher;

        public MasterProxyTarget(IForwardedResponseDispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        public string GetTargetUrl()
        {
            var master = MasterUrlManager.Get();
            return master.IsHealthy ? master.Url : null;
        }

        public Task ProcessResponse(HttpResponseMessage response)
        {
            return _dispatcher.ProcessResponse(response);
        }
    }
}
