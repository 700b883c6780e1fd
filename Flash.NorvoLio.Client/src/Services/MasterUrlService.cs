/*
 * Reads, sets and clears NorvoLio's master URL setting through a single API path. Every call first
 * gets an "identity_setup" access token from the token store and passes it to the typed HTTP
 * client. Clearing posts a request whose host and ports are all null. Setting skips any localhost
 * host, and after a successful post it empties the token store and reports whether the master is
 * healthy and its certificate trusted. A memory-cache flag lets callers clear only until one clear
 * has succeeded.
 */
using Flash.NorvoLio.Client.Dtos;
using Flash.NorvoLio.Client.Services.Interfaces;
using System;
using System.Threading.Tasks;
using Talbetra.Flash.Common.Logger;
using Flash.Utils.Serialization.Json;
using Microsoft.Extensions.Caching.Memory;

namespace Flash.NorvoLio.Client.Services
{
    public class MasterUrlService : IMasterUrlService
    {
        private const string MASTER_URL_API_PATH = "/api/v1/Settings/master-url";
        private readonly ICSWLogger _logger;
        private readonly IJsonConverter _jsonConverter;
        private readonly INorvoLioHttpClient _httpClient;
        private readonly ITokenStore _tokenStore;
        private readonly IMemoryCache _memoryCache;

        public MasterUrlService(INorvoLioHttpClient httpClient, ITokenStore tokenStore, IJsonConverter jsonConverter, ICSWLogger logger, IMemoryCache memoryCache)
        {
            _httpClient = httpClient;
            _tokenStore = tokenStore;
            _jsonConverter = jsonConverter;
            _logger = logger;
            _memoryCache = memoryCache;
        }

        /// <summary>
        /// Returns false when the response has a non-success status or no data, and true otherwise.
        /// Exceptions are logged and rethrown, so callers such as ClearMasterUrlIfNeededAsync see
        /// them.
        /// </summary>
        public async Task<bool> ClearMasterUrl()
        {
            try
            {
                _logger.LogInfo("Starting clearing Master URL, getting access token.");

                string accessToken = await _tokenStore.GetAccessTokenAsync("identity_setup", false);
                // Sending host and both ports as null is how an empty master URL is expressed to
                // the endpoint.
                var nullMasterContent = new SetMasterUrlRequest
                {
                    Host = null,
                    HttpPortNumber = null,
                    HttpsPortNumber = null,
                };

                _logger.LogInfo("Sending new empty master URL.");
                var response = await _httpClient.SendPostAsync<SetMasterUrlRequest, SetMasterUrlResponse>(MASTER_URL_API_PATH, nullMasterContent, accessToken);

                if (!response.IsSuccessStatusCode || response.Data == null)
                {
                    _logger.LogError($"Failed to clear Master Url, status: {response.StatusCode}, error: {_jsonConverter.SerializeObject(response.Error)}");
                    return false;
                }

                _logger.LogInfo($"Master Url has been cleared, response: {_jsonConverter.SerializeObject(response.Data)}");
                return true;
            }
            catch (Exception e)
            {
                _logger.LogError("An error occurred while clearing Master Url.", e);
                throw;
            }
        }

        /// <summary>
        /// Returns the response data only for a success status. Any other status is logged and
        /// yields null, which callers in this document treat as a failed read.
        /// </summary>
        public async Task<GetMasterUrlResponse> GetMasterUrl()
        {
            string accessToken = await _tokenStore.GetAccessTokenAsync("identity_setup", false);
            var response = await _httpClient.SendGetAsync<GetMasterUrlResponse>(MASTER_URL_API_PATH, accessToken, "", true);

            if (response.IsSuccessStatusCode)
            {
                return response.Data;
            }
            else
            {
                _logger.LogError($"Could not retrieve master url from NorvoLio, status: {response.StatusCode}, error: {_jsonConverter.SerializeObject(response.Error)}");
            }

            return null;
        }

        public async Task<bool> SetMasterUrl(SetMasterUrlRequest setMasterUrlRequest)
        {
            _logger.LogInfo($"Trying to update Master Url with following data: {_jsonConverter.SerializeObject(setMasterUrlRequest)}");
            // The match is a substring test after lowercasing, so "LocalHost" and "db-localhost"
            // both stop here. Nothing is sent, yet the method returns true.
            if (setMasterUrlRequest.Host.ToLower().Contains("localhost"))
            {
                _logger.LogInfo("Cannot set localhost as master-url");
                return true;
            }

            string accessToken = await _tokenStore.GetAccessTokenAsync("identity_setup", false);
            var response = await _httpClient.SendPostAsync<SetMasterUrlRequest, SetMasterUrlResponse>(MASTER_URL_API_PATH, setMasterUrlRequest, accessToken);
            if (!response.IsSuccessStatusCode || response.Data == null)
            {
                _logger.LogError($"Failed to update Master Url, status: {response.StatusCode}, error: {_jsonConverter.SerializeObject(response.Error)}");
                return false;
            }

            _logger.LogInfo("Update Master Url response: " + _jsonConverter.SerializeObject(response.Data));

            // Reached only after a successful response with data; failed updates leave the cached
            // tokens in place.
            _tokenStore.ClearTokenStore();
            // Both flags must be exactly true. A false or null on either one returns false even
            // though the update itself was accepted.
            return response.Data.IsMasterHealthy == true && response.Data.IsMasterCertificateTrusted == true;
        }
        
        public async Task ClearMasterUrlIfNeededAsync()
        {
            // Clears when the flag is missing or false. A successful clear stores true, so later
            // calls skip the work; a failed clear stores false, so the next call tries again. If
            // ClearMasterUrl throws, neither the flag nor the token cache is touched.
            if (!_memoryCache.TryGetValue("masterUrlCleared", out bool cleared) || !cleared)
            {
                cleared = await ClearMasterUrl();
                _memoryCache.Set("masterUrlCleared", cleared);

                // The "identity_setup" token is dropped after every clear attempt that returns,
                // whether or not it succeeded.
                _tokenStore.RemoveTokenFromCache("identity_setup");
            }
        }
    }
}
