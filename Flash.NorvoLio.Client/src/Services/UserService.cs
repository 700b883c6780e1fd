using System.Threading.Tasks;
using Flash.NorvoLio.Client.Models;
using Flash.NorvoLio.Client.Services.Interfaces;
using Flash.Utils.Serialization.Json;
using Talbetra.Flash.Common.Logger;
using Scopes = Flash.Configuration.Constants.NorvoLio.Scopes;

namespace Flash.NorvoLio.Client.Services
{
    public class UserService : IUserService
    {
        private const string USERS_API_PATH = "/api/v1/Users/";
        private readonly INorvoLioHttpClient _httpClient;
        private readonly ITokenStore _tokenStore;
        private readonly IJsonConverter _jsonConverter;
        private readonly ICSWLogger _logger;

        public UserService(INorvoLioHttpClient httpClient, ITokenStore tokenStore, IJsonConverter jsonConverter, ICSWLogger logger)
        {
            _httpClient = httpClient;
            _tokenStore = tokenStore;
            _jsonConverter = jsonConverter;
            _logger = logger;
        }

        public async Task<User> GetUserAsync(string userId)
        {
            var accessToken = await _tokenStore.GetAccessTokenAsync(Scopes.IDENTITY);
            var response = await _httpClient.SendGetAsync<User>(USERS_API_PATH + userId, accessToken);
            if (response.IsSuccessStatusCode)
            {
                return response.Data;
            }

            _logger.LogWarn($"Could not get user {userId} from NorvoLio, status: {response.StatusCode}, error: {_jsonConverter.SerializeObject(response.Error)}");
            return null;
        }
    }
}
