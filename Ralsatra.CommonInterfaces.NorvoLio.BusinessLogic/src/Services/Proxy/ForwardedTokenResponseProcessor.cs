using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using Ralsatra.CommonInterfaces.Common.Models.Exceptions;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Models;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Clients.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Proxy.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Users.Interfaces;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Proxy
{
    public class ForwardedTokenResponseProcessor : IForwardedTokenResponseProcessor
    {
        private const string GRANT_TYPE = "grant_type";
        private const string GRANT_TYPE_PASSWORD = "password";
        private const string GRANT_TYPE_CLIENT_CREDENTIALS = "client_credentials";
        private const string PASSWORD = "password";
        private const string USERNAME = "username";
        private const string CLIENT_SECRET = "client_secret";
        private const string CLIENT_ID = "client_id";
        private readonly ILogger<ForwardedTokenResponseProcessor> _logger;
        private readonly IProxyUserClientService _proxyUserClientService;
        private readonly IUserFactory _userFactory;
        private readonly IClientFactory _clientFactory;

        public ForwardedTokenResponseProcessor(IProxyUserClientService proxyUserService, IUserFactory userFactory, IClientFactory clientFactory, ILogger<ForwardedTokenResponseProcessor> logger)
        {
            _proxyUserClientService = proxyUserService;
            _userFactory = userFactory;
            _clientFactory = clientFactory;
            _logger = logger;
        }

        public async Task Process(HttpResponseMessage response, HttpRequestMessage request)
        {
            // gets a request content
            string requestContent;
            if (request.Content != null)
            {
                requestContent = await request.Content.ReadAsStringAsync();
            }
            else
            {
                requestContent = string.Empty;
            }

            // parses a request content into a dictionary(parameterName, parameterValue)
            var parsedRequestParams = HttpUtility.ParseQueryString(requestContent);
            var grantType = parsedRequestParams[GRANT_TYPE];
            if (grantType == null || grantType != GRANT_TYPE_PASSWORD && grantType != GRANT_TYPE_CLIENT_CREDENTIALS)
            {
                _logger.LogInformation("Request skipped, grant_type is empty or different than password or client_credentials");
                return;
            }

            // gets the response body as a string
            var responseContent = await response.Content.ReadAsStringAsync();

            // deserialized the response body as JSON
            var tokenResponse = JsonConvert.DeserializeObject<TokenResponse>(responseContent);

            var clientSecret = parsedRequestParams[CLIENT_SECRET];
            var clientId = parsedRequestParams[CLIENT_ID];

            if (clientSecret != null && clientId != null)
            {
                var client = _clientFactory.CreateClientFromToken(tokenResponse, clientSecret);

                ValidateCreatedClient(clientId, client);

                await _proxyUserClientService.AddClient(client);
            }

            var username = parsedRequestParams[USERNAME];
            var password = parsedRequestParams[PASSWORD];

            if (username != null && password != null)
            {
                var userWithRoles = _userFactory.CreateUserFromToken(tokenResponse);

                ValidateCreatedUser(username, userWithRoles);

                // let user to be created by this service, since proper plain password is needed
                await _proxyUserClientService.AddUser(clientId, userWithRoles, password);
            }
        }

        private void ValidateCreatedUser(string userName, UserWithRoles userWithRoles)
        {
            if (!string.Equals(userName, userWithRoles.User.UserName))
            {
                var errorMessage = $"User name from a token ('{userWithRoles.User.UserName}') is different then user name from the request ('{userName}').";
                _logger.LogError(errorMessage);
                throw new ValidationException(errorMessage);
            }
        }

        private void ValidateCreatedClient(string clientId, IdentityServer4.EntityFramework.Entities.Client client)
        {
            if (!string.Equals(clientId, client.ClientId))
            {
                var errorMessage = $"Client id from a token ('{client.ClientId}') is different then client id from the request ('{clientId}').";
                _logger.LogError(errorMessage);
                throw new ValidationException(errorMessage);
            }
        }
    }
}
