/*
 * Queries the NorvoLio local health endpoint and returns the parsed HealthResponse, or null after
 * logging an error when the status fails or the body is empty.
 */
using System.Threading.Tasks;
using Flash.NorvoLio.Client.Dtos.HealthStatus;
using Flash.NorvoLio.Client.Services.Interfaces;
using Flash.Utils.Serialization.Json;
using Talbetra.Flash.Common.Logger;

namespace Flash.NorvoLio.Client.Services
{
    public class NorvoLioHealthService : INorvoLioHealthService
    {
        private const string LOCAL_ENDPOINT = "health/local";
        private readonly ICSWLogger _logger;
        private readonly IJsonConverter _jsonConverter;
        private readonly INorvoLioHttpClient _httpClient;

        public NorvoLioHealthService(ICSWLogger logger, INorvoLioHttpClient httpClient, IJsonConverter jsonConverter)
        {
            _logger = logger;
            _httpClient = httpClient;
            _jsonConverter = jsonConverter;
        }

        public async Task<HealthResponse> GetAsync()
        {
            // No access token is sent. The path still goes through BuildUri, so the request uses
            // https with the configured host and port. The client logs it only at debug level
            // because the path is on its exclusion list.
            var response = await _httpClient.SendGetAsync<HealthResponse>(LOCAL_ENDPOINT);
            if (response.IsSuccessStatusCode && response.Data != null)
                return response.Data;

            _logger.LogError(
                $"Failed to get Health status: {_jsonConverter.SerializeObject(response.Error)}");
            return null;
        }
    }
}
