/*
 * Handles a forwarded master URL settings request by rewriting the response object it is given. A
 * POST stores the master URL setting taken from the JSON request body, and a GET reads the current
 * setting. In both cases the settings service's result is serialized with the shared JSON options
 * and written with status 200. Requests with any other method leave the response untouched.
 */
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Ralsatra.CommonInterfaces.Common.Models.Helpers;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Common.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Proxy.Interfaces;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Proxy
{
    public class ForwardedSettingsResponseProcessor :
        IForwardedSettingsResponseProcessor
    {
        private readonly ISettingsService _settingsService;

        public ForwardedSettingsResponseProcessor(ISettingsService settingsService)
        {
            _settingsService = settingsService;
        }

        public async Task Process(HttpResponseMessage response, HttpRequestMessage request)
        {
            if (request.Method == HttpMethod.Post)
            {
                // A request without content is read as an empty string. JsonSerializer rejects an
                // empty string with an exception, so a POST without a body fails here before the
                // settings service is called.
                var content = request.Content != null ? await request.Content.ReadAsStringAsync() : string.Empty;
                var json = JsonSerializer.Deserialize<MasterUrlSetting>(content, JsonSerializerDefaultOptions.Get());

                var resultDto = await _settingsService.SetMasterUrl(json!);

                var result = JsonSerializer.Serialize(resultDto, JsonSerializerDefaultOptions.Get());

                response.StatusCode = HttpStatusCode.OK;
                response.Content = new StringContent(result, Encoding.UTF8, "application/json");
            }

            // The two checks are independent but cannot both match, since a request has a single
            // method. A method such as PUT or DELETE leaves the status and content exactly as they
            // arrived.
            if (request.Method.Equals(HttpMethod.Get))
            {
                var resultDto = await _settingsService.GetMasterUrl();

                var result = JsonSerializer.Serialize(resultDto, JsonSerializerDefaultOptions.Get());

                response.StatusCode = HttpStatusCode.OK;
                response.Content = new StringContent(result, Encoding.UTF8, "application/json");
            }
        }
    }
}
