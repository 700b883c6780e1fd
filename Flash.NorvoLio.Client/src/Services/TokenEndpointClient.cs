using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Flash.Configuration;
using Flash.NorvoLio.Client.Dtos;
using Flash.NorvoLio.Client.Helpers.Interfaces;
using Flash.NorvoLio.Client.Services.Interfaces;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Talbetra.Flash.Common.Logger;
using Keys = Flash.Configuration.Constants.NorvoLio.DictionaryKeys;

namespace Flash.NorvoLio.Client.Services
{
    /// <summary>
    /// Posts the OAuth grants (client credentials, password, refresh token) to the NorvoLio token
    /// endpoint with the instrument's client id and secret.
    /// </summary>
    public class TokenEndpointClient : ITokenEndpointClient
    {
        private const string TOKEN_ENDPOINT = "connect/token";
        private readonly INorvoLioHttpClient _httpClient;
        private readonly ITokenEndpointHelper _tokenEndpointHelper;
        private readonly ICSWLogger _logger;
        private readonly NorvoLioSettings _settings;

        public TokenEndpointClient(INorvoLioHttpClient httpClient, ITokenEndpointHelper tokenEndpointHelper, ICacheService cacheService, ICSWLogger logger)
        {
            _httpClient = httpClient;
            _tokenEndpointHelper = tokenEndpointHelper;
            _logger = logger;
            _settings = cacheService.GetNorvoLioSettingsConfigJson();
        }

        public async Task<TokenResponse> GetInstrumentAccessToken(params string[] scopes)
        {
            var response = await RequestAsync("client_credentials", scopes);
            if (!response.IsSuccessStatusCode)
            {
                _logger.LogError($"Instrument token request failed, status: {response.StatusCode}, error: {response.Error?.ErrorType} {response.Error?.ErrorDescription}");
                return null;
            }

            return response.Data;
        }

        public async Task<TokenResult<TokenResponse>> GetUserAccessToken(string userName, string password, params string[] scopes)
        {
            var response = await RequestAsync(Keys.PASSWORD, scopes, new Dictionary<string, string>
            {
                { Keys.USERNAME, userName },
                { Keys.PASSWORD, password }
            });

            if (response.IsSuccessStatusCode)
            {
                return _tokenEndpointHelper.HasLoginPermission(response)
                    ? new TokenGrantedResult<TokenResponse>(response.Data)
                    : _tokenEndpointHelper.CreateAccessDeniedResult(ResultType.InsufficientPermission);
            }

            if (_tokenEndpointHelper.UserIsLocked(response))
            {
                return new AccessDeniedResult<TokenResponse>(ResultType.AccountLocked, ToIdentityError(response));
            }

            if (_tokenEndpointHelper.UserPasswordExpired(response))
            {
                return new AccessDeniedResult<TokenResponse>(ResultType.PasswordExpired, ToIdentityError(response));
            }

            return ToFailure(response);
        }

        public async Task<TokenResult<TokenResponse>> RefreshAccessToken(string refreshToken, params string[] scopes)
        {
            var response = await RequestAsync(Keys.REFRESH_TOKEN, scopes, new Dictionary<string, string>
            {
                { Keys.REFRESH_TOKEN, refreshToken }
            });

            return response.IsSuccessStatusCode
                ? new TokenGrantedResult<TokenResponse>(response.Data)
                : ToFailure(response);
        }

        private async Task<NorvoLioApiResponse<TokenResponse>> RequestAsync(string grantType, string[] scopes, Dictionary<string, string> grantData = null)
        {
            var data = new Dictionary<string, string>
            {
                { Keys.CLIENT_ID, _settings.ClientId },
                { Keys.CLIENT_SECRET, _settings.ClientSecret },
                { Keys.GRANT_TYPE, grantType }
            };
            if (scopes is { Length: > 0 } && grantType != Keys.REFRESH_TOKEN)
            {
                data.Add(Keys.SCOPE, string.Join(' ', scopes));
            }

            foreach (var (key, value) in grantData ?? new Dictionary<string, string>())
            {
                data.Add(key, value);
            }

            return await _httpClient.SendPostFormUrlEncodedAsync<TokenResponse>(TOKEN_ENDPOINT, data);
        }

        private static TokenResult<TokenResponse> ToFailure(NorvoLioApiResponse<TokenResponse> response)
        {
            var error = ToIdentityError(response);
            ResultType resultType = response.Error?.ErrorType switch
            {
                "invalid_grant" => ResultType.InvalidGrant,
                "invalid_client" => ResultType.InvalidClient,
                _ when (int)response.StatusCode >= 400 && (int)response.StatusCode < 500 => ResultType.ClientSideError,
                _ => ResultType.Error
            };

            return new AccessDeniedResult<TokenResponse>(resultType, error);
        }

        private static IdentityError ToIdentityError(NorvoLioApiResponse<TokenResponse> response) => new IdentityError
        {
            Error = response.Error?.ErrorType ?? response.StatusCode.ToString(),
            ErrorDescription = response.Error?.ErrorDescription
        };
    }
}
