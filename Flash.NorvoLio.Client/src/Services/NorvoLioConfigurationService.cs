/*
 * Reads and updates NorvoLio service settings through INorvoLioHttpClient: password expiration,
 * the log rollover policy and the users-cache lifetime. Each public method first asks the token
 * store for an access token and sends it as a bearer token. The read methods return null when the
 * status fails or the body is empty. The write methods return a bool. All of them log the error
 * body serialized back to JSON. TurnOnPasswordExpirationIfNeededAsync reads the current value,
 * compares it with the day count in the cached settings, and posts a new setting only when they
 * differ.
 */
using System;
using System.Threading.Tasks;
using Flash.NorvoLio.Client.Dtos;
using Flash.NorvoLio.Client.Services.Interfaces;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Flash.Utils.Serialization.Json;
using Talbetra.Flash.Common.Logger;

namespace Flash.NorvoLio.Client.Services
{
    public class NorvoLioConfigurationService : INorvoLioConfigurationService
    {    
        /// <summary>
        /// The same path serves the GET in GetRolloverPoliciesAsync and the PUT in
        /// SetRolloverPolicyAsync.
        /// </summary>
        private const string LOG_ROLLOVER_API_PATH = "/api/v1/Logs/configuration";
        /// <summary>
        /// This path is read with GET and written with POST, while the rollover path is written
        /// with PUT.
        /// </summary>
        private const string USER_EXPIRATION_API_PATH = "/api/v1/settings/password-expiration";
        private const string USER_CACHE_API_PATH = "/api/v1/settings/users-cache";
        private readonly ICacheService _cacheService;
        private readonly ICSWLogger _logger;
        private readonly IJsonConverter _jsonConverter;
        private readonly INorvoLioHttpClient _httpClient;
        private readonly ITokenStore _tokenStore;

        public NorvoLioConfigurationService(ICSWLogger logger,
            INorvoLioHttpClient httpClient,
            ITokenStore tokenStore,
            IJsonConverter jsonConverter,
            ICacheService cacheService)
        {
            _logger = logger;
            _httpClient = httpClient;
            _tokenStore = tokenStore;
            _jsonConverter = jsonConverter;
            _cacheService = cacheService;
        }

        public async Task<PasswordExpirationSetting> GetPasswordExpirationSettingsAsync()
        {
            var accessToken = await _tokenStore.GetAccessTokenAsync();
            var response = await
                _httpClient.SendGetAsync<PasswordExpirationSetting>(path: USER_EXPIRATION_API_PATH,
                    accessToken: accessToken);
            // The HTTP client turns an empty success body into null Data, so that case counts as a
            // failure too. Callers must handle null, and TurnOnPasswordExpirationIfNeededAsync
            // treats it as no setting.
            if (!response.IsSuccessStatusCode || response.Data == null)
            {
                _logger.LogWarn(
                    $"Failed to get user password expiration: {_jsonConverter.SerializeObject(response.Error)}");
                return null;
            }

            return response.Data;
        }

        public async Task<LogRolloverPolicy> GetRolloverPoliciesAsync()
        {
            string accessToken = await _tokenStore.GetAccessTokenAsync();
            NorvoLioApiResponse<LogRolloverPolicy> response = await
                _httpClient.SendGetAsync<LogRolloverPolicy>(LOG_ROLLOVER_API_PATH, accessToken);
            // A policy that is not set (empty body) and a failed request both yield null. The
            // logged status code tells them apart.
            if (!response.IsSuccessStatusCode || response.Data == null)
            {
                _logger.LogWarn(
                    $"Failed to get log rollover policy or rollover policy not set yet, status: {response.StatusCode}, error: {_jsonConverter.SerializeObject(response.Error)}");
                return null;
            }

            return response.Data;
        }

        public async Task<bool> SetRolloverPolicyAsync(LogRolloverPolicy logRolloverPolicy)
        {
            string accessToken = await _tokenStore.GetAccessTokenAsync();
            // The response type is object because only the status is checked. Exceptions from the
            // token store or the transport are not caught here and reach the caller.
            NorvoLioApiResponse<object> result = await _httpClient.SendPutAsync<LogRolloverPolicy, object>(
                path: LOG_ROLLOVER_API_PATH,
                data: logRolloverPolicy,
                accessToken: accessToken);

            if (result.IsSuccessStatusCode)
                return true;

            _logger.LogError(
                $"NorvoLio Rollover Policy update failed, status: {result.StatusCode}, error: {_jsonConverter.SerializeObject(result.Error)}");
            return false;
        }

        public async Task<bool> TurnOnPasswordExpirationIfNeededAsync()
        {
            // Any exception from the read, the token store, the cache lookup or the POST is caught
            // and reported as false.
            try
            {
                var currentPasswordExpirationSettings = await GetPasswordExpirationSettingsAsync();
                var accessToken = await _tokenStore.GetAccessTokenAsync();
                // The target day count comes from the cached NorvoLio settings, not from a
                // parameter.
                var daysToExpire = _cacheService.GetNorvoLioSettingsConfigJson().PasswordExpirationInDays;
                // A write happens when no setting was read, the days differ, or expiration is off.
                // For example, the server has {DaysToExpire 90, IsEnable true}. With 90
                // configured, the POST is skipped and the method returns true. With 60 configured,
                // it posts {60, true}.
                if (currentPasswordExpirationSettings is null || currentPasswordExpirationSettings.DaysToExpire != daysToExpire
                                                              || !currentPasswordExpirationSettings.IsEnable)
                {
                    currentPasswordExpirationSettings = new PasswordExpirationSetting()
                    {
                        DaysToExpire = daysToExpire,
                        IsEnable = true
                    };
                    // This replaces the whole setting. Under the client's JSON settings a
                    // DaysToExpire of 0 is a default value and is left out of the body.
                    var result = await
                        _httpClient.SendPostAsync<PasswordExpirationSetting, object>(path: USER_EXPIRATION_API_PATH,
                            data: currentPasswordExpirationSettings, accessToken: accessToken);

                    if (result.IsSuccessStatusCode)
                        return true;
                    _logger.LogError(
                        $"NorvoLio password expiration settings update failed, status: {result.StatusCode}, error: {_jsonConverter.SerializeObject(result.Error)}");
                    return false;
                }

                _logger.LogInfo($"NorvoLio password expiration setting already turned on");
                return true;
            }
            catch (Exception ex)
            {
                _logger.LogError($"Update NorvoLio password expiration failed", ex);
                return false;
            }
        }

        /// <summary>
        /// Posts the lifetime as UsersCacheSettings.DaysToLive and reports success by status only.
        /// A failed status is logged, while exceptions propagate to the caller.
        /// </summary>
        public async Task<bool> SetUsersCacheAsync(int numberOfDays)
        {
            var accessToken = await _tokenStore.GetAccessTokenAsync();

            var result = await _httpClient.SendPostAsync<UsersCacheSettings, object>(path: USER_CACHE_API_PATH,
                data: new UsersCacheSettings { DaysToLive = numberOfDays }, accessToken: accessToken);

            if (result.IsSuccessStatusCode)
                return true;
            _logger.LogError(
                $"NorvoLio set users cache failed: {result.StatusCode}, error: {_jsonConverter.SerializeObject(result.Error)}");
            return false;
        }
    }
}
