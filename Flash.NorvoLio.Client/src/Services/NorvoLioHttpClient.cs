/*
 * Sends JSON and form requests to the NorvoLio service and wraps each reply in a
 * NorvoLioApiResponse. Typed calls build an https URI from the host and HTTPS port in the cached
 * settings, and serialize bodies with camelCase Newtonsoft settings. They then go through
 * SendAsync, which logs the request and adds a bearer header when a token is given. GetResult
 * copies the status, then deserializes the body into Data on success or into Error otherwise.
 * Exceptions thrown by HttpClient are not caught and reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Authentication;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Flash.Configuration;
using Flash.NorvoLio.Client.Dtos;
using Flash.NorvoLio.Client.Services.Interfaces;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Flash.Utils.Serialization.Json;
using Talbetra.Flash.Common.Logger;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace Flash.NorvoLio.Client.Services
{
    public class NorvoLioHttpClient : INorvoLioHttpClient
    {
        private readonly HttpClient _httpClient;
        private readonly ICSWLogger _logger;
        private readonly IJsonConverter _jsonConverter;
        private readonly NorvoLioSettings _settings;

        /// <summary>
        /// URIs ending in one of these suffixes are logged at debug instead of info, so health
        /// checks and token requests do not appear at info level.
        /// </summary>
        private readonly IList<string> _loggingEndpointExclusions = new List<string>
        {
            "health/local",
            "connect/token"
        };

        public NorvoLioHttpClient(HttpClient httpClient, ICSWLogger logger, ICacheService cacheService, IJsonConverter jsonConverter)
        {
            _httpClient = httpClient;
            _logger = logger;
            _jsonConverter = jsonConverter;
            // The settings are fetched once here and reused by every BuildUri call.
            _settings = cacheService.GetNorvoLioSettingsConfigJson();
        }
        
        // Designed to be used as port check. Must not be any http transport security checks (to connect on unsecured port)
        public async Task<NorvoLioApiResponse> SendGetAsync(string uri, CancellationToken cancellationToken = default)
        {
            using var request = new HttpRequestMessage(HttpMethod.Get, uri);
            // The uri is sent as given, without BuildUri, and only the status is returned. The
            // body is never read.
            var result = await SendAsync(request, cancellationToken: cancellationToken);
            return GetResult(result);
        }
        
        public async Task<NorvoLioApiResponse<TResponse>> SendGetAsync<TResponse>(string path, string accessToken = null, string query = "", bool isHttps = true,
            CancellationToken cancellationToken = default)
        {
            var uri = BuildUri(path, query);
            using var request = new HttpRequestMessage(HttpMethod.Get, uri);
            var result = await SendAsync(request, accessToken: accessToken, cancellationToken: cancellationToken);
            return await GetResult<TResponse>(result);
        }

        public async Task<NorvoLioApiResponse<TResponse>> SendPostAsync<TRequest, TResponse>(string path, TRequest data,
            string accessToken = null, CancellationToken cancellationToken = default)
        {
            var uri = BuildUri(path);
            using var request = new HttpRequestMessage(HttpMethod.Post, uri);
            
            // A null payload is sent as an empty string that is still labelled application/json.
            // Non-null data is serialized with GetJsonSettings.
            var payloadData = data is null ? string.Empty : _jsonConverter.SerializeObject(data, GetJsonSettings());
            request.Content = GetStringContent(payloadData);
            
            var result = await SendAsync(request, accessToken, cancellationToken);
            return await GetResult<TResponse>(result);
        }

        public async Task<NorvoLioApiResponse<TResponse>> SendPostFormUrlEncodedAsync<TResponse>(string path,
            IDictionary<string, string> data, CancellationToken cancellationToken = default)
        {
            var uri = BuildUri(path);
            using var request = new HttpRequestMessage(HttpMethod.Post, uri);
            // This overload takes no access token, so no Authorization header is ever added.
            request.Content = new FormUrlEncodedContent(data);
            var result = await SendAsync(request, cancellationToken: cancellationToken);
            return await GetResult<TResponse>(result);
        }

        public async Task<NorvoLioApiResponse<TResponse>> SendPutAsync<TRequest, TResponse>(string path, TRequest data,
            string accessToken = null, CancellationToken cancellationToken = default)
        {
            var uri = BuildUri(path);
            using var request = new HttpRequestMessage(HttpMethod.Put, uri);
            
            // Unlike SendPostAsync, there is no null check here: data goes straight to the
            // serializer.
            var serializedData = _jsonConverter.SerializeObject(data, GetJsonSettings());
            request.Content = GetStringContent(serializedData);
            var result = await SendAsync(request, accessToken, cancellationToken);
            return await GetResult<TResponse>(result);
        }

        private string BuildUri(string path, string query = "")
        {
            var builder = new UriBuilder
            {
                Host = _settings.Host,
                Port = _settings.HttpsPortNumber,
                Scheme = "https",
                Path = path,
                Query = query
            };

            return builder.ToString();
        }
        private async Task<T> DeserializeContent<T>(HttpResponseMessage result)
        {
            string content = await result.Content.ReadAsStringAsync();
            // An empty body yields default(T), which is null for reference types. So a success
            // with no content leaves Data null.
            T deserializeObject = string.IsNullOrEmpty(content) ? default : _jsonConverter.DeserializeObject<T>(content, GetJsonSettings());
            return deserializeObject;
        }

        private static JsonSerializerSettings GetJsonSettings()
        {
            // A new settings object is built on each call. It uses camelCase property names,
            // leaves dictionary keys as they are, writes enums as strings, and omits default and
            // null values. For example, UsersCacheSettings { DaysToLive = 0 } serializes as {}
            // because 0 is the int default, and a false bool is likewise omitted.
            return new JsonSerializerSettings
            {
                ContractResolver = new DefaultContractResolver
                {
                    NamingStrategy = new CamelCaseNamingStrategy { ProcessDictionaryKeys = false }
                },
                Formatting = Formatting.Indented,
                DefaultValueHandling = DefaultValueHandling.Ignore,
                NullValueHandling = NullValueHandling.Ignore,
                Converters = { new StringEnumConverter() }
            };
        }

        private async Task<NorvoLioApiResponse<TResponse>> GetResult<TResponse>(HttpResponseMessage result)
        {
            var response = new NorvoLioApiResponse<TResponse>
            {
                IsSuccessStatusCode = result.IsSuccessStatusCode,
                StatusCode = result.StatusCode
            };

            // Only success bodies are read as TResponse. An exception while deserializing them is
            // not caught here.
            if (result.IsSuccessStatusCode)
            {
                response.Data = await DeserializeContent<TResponse>(result);
            }
            else
            {
                try
                {
                    // If reading the error body throws JsonException, Error stays null instead of
                    // failing the call, so callers must accept a null Error.
                    response.Error = await DeserializeContent<NorvoLioErrorResponse>(result);
                }
                catch (JsonException)
                {
                    response.Error = null;
                }
            }

            return response;
        }
        
        /// <summary>
        /// Builds a status-only result for the raw GET overload. The response content is not
        /// touched.
        /// </summary>
        private NorvoLioApiResponse GetResult(HttpResponseMessage result)
        {
            var response = new NorvoLioApiResponse
            {
                IsSuccessStatusCode = result.IsSuccessStatusCode,
                StatusCode = result.StatusCode
            };

            return response;
        }

        private static HttpContent GetStringContent(string serializedData)
        {
            return new StringContent(serializedData, Encoding.UTF8, "application/json");
        }

        private bool LoggingExclusionListContainsUrl(HttpRequestMessage request)
        {
            // Matches against the end of the full URI text. A URI ending in connect/token matches,
            // but the same path followed by a query string does not. A null RequestUri never
            // matches.
            return _loggingEndpointExclusions.Any(x=> request.RequestUri != null && request.RequestUri.ToString().EndsWith(x));
        }
        
        private async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request,
            string accessToken = null, CancellationToken cancellationToken = default)
        {
            if (!LoggingExclusionListContainsUrl(request))
            {
                _logger.LogInfo($"Sending {request.Method} request to {request.RequestUri}");
            }
            else
            {
                _logger.LogDebug($"Sending {request.Method} request to {request.RequestUri}");
            }

            if (!string.IsNullOrEmpty(accessToken))
            {
                // The header is added only for a non-empty token, so calls without one, such as
                // the health check, go out without Authorization.
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            }

            // Cancellation, timeouts and network errors surface from here as exceptions to the
            // caller.
            return await _httpClient.SendAsync(request, cancellationToken);
        }
    }
}
