using Microsoft.Extensions.Logging;
using System.Net.Http;
using System.Threading.Tasks;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Proxy.Interfaces;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Proxy
{
    public class ForwardedResponseDispatcher : IForwardedResponseDispatcher
    {
        private const string TOKEN_ENDPOINT = "/connect/token";
        private readonly ILogger<ForwardedResponseDispatcher> _logger;
        private readonly IForwardedTokenResponseProcessor _tokenResponseProcessor;

        public ForwardedResponseDispatcher(IForwardedTokenResponseProcessor tokenResponseProcessor, ILogger<ForwardedResponseDispatcher> logger)
        {
            _logger = logger;
            _tokenResponseProcessor = tokenResponseProcessor;
        }

        public async Task<bool> ProcessResponse(HttpResponseMessage response)
        {
            var request = response.RequestMessage;

            if (request != null && request.RequestUri != null)
            {
                if (!response.IsSuccessStatusCode)
                {
                    return false;
                }

                _logger.LogInformation($"Processing forwarded request: '{request.RequestUri}'");
                if (request.RequestUri.ToString().ToLowerInvariant().Contains(TOKEN_ENDPOINT))
                {
                    await _tokenResponseProcessor.Process(response, request);
                    return true;
                }
            }
            return false;
        }
    }
}
