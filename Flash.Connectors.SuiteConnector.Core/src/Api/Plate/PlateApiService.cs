/*
 * Calls the suite's plate REST endpoints: each method builds a URL through UriService, sends it
 * with the shared HTTP client and hands the raw response to the response converter, which turns it
 * into FlashPlateInfo or throws. Reading plates wraps failures in ServiceResponseException, while
 * locking and unlocking turn HTTP failures into ServiceResponseCode values instead of throwing.
 * Posting a plate and setting a barcode add a userName header from the logged-in user. When a lock
 * request is redirected and the configuration allows it, the lock falls back to a plain read of
 * the plate.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Flash.Common.Services.LoggedUser.Abstractions;
using Flash.Connectors.SuiteConnector.Abstractions.Api.Plate;
using Flash.Connectors.SuiteConnector.Abstractions.Dtos.Exceptions;
using Flash.Connectors.SuiteConnector.Core.Client;
using Flash.Features.Business.SuiteConnectionConfigurator.Abstractions;
using Flash.DataModel.Suite;
using Flash.Utils.Serialization.Json;
using Flash.Common.ServiceResponse;
using Talbetra.Flash.Common.Logger;
using Newtonsoft.Json;

namespace Flash.Connectors.SuiteConnector.Core.Api.Plate
{
    internal class PlateApiService : IPlateApiService
    {
        private readonly ICommonHttpClient<SuiteApiClient, PlateApiService> _commonHttpClient;
        private readonly ICSWLogger _logger;
        private readonly IJsonConverter _jsonConverter;
        private readonly IPlatesApiServiceResponseConverter _platesApiServiceResponseConverter;
        private readonly ISoftwareSuiteConfiguration _suiteConfig;
        private readonly ILoggedUserService _loggedUserService;
        private readonly UriService _uriService;

        public PlateApiService(
            ICommonHttpClient<SuiteApiClient, PlateApiService> commonHttpClient,
            IJsonConverter jsonConverter,
            ICSWLogger logger,
            UriService uriService,
            ISoftwareSuiteConfiguration suiteConfig,
            IPlatesApiServiceResponseConverter platesApiServiceResponseConverter,
            ILoggedUserService loggedUserService)
        {
            _commonHttpClient = commonHttpClient;
            _jsonConverter = jsonConverter;
            _logger = logger;
            _uriService = uriService;
            _suiteConfig = suiteConfig;
            _platesApiServiceResponseConverter = platesApiServiceResponseConverter;
            _loggedUserService = loggedUserService;
        }

        public async Task<IReadOnlyList<FlashPlateInfo>> GetPlatesAsync(PlateQueryParameter param)
        {
            // The query object is serialized only for the log, with request-logger settings; the
            // URL is built from the same parameter object by UriService.
            var jsonPostData = _jsonConverter.SerializeObject(param, CustomizedJsonSerializerSettings.SettingsForRequestLogger);
            _logger.LogInfo(jsonPostData ?? string.Empty);
            var url = _uriService.CreateUri("{0}v2/plate{1}", param);
            var response = await _commonHttpClient.SendGetAsync<string>(url, true, true, null, true);
            // A non-success status or unparsable JSON ends in ServiceResponseException from the
            // converter, and an empty or "null" body yields null rather than an empty list.
            return await _platesApiServiceResponseConverter.GetPlatesConvertResultAsync(response);
        }

        public async Task<FlashPlateInfo> GetPlateUuidAsync(string id)
        {
            var url = _uriService.CreateUri("{0}v2/plate/{1}", id);
            try
            {
                var response = await _commonHttpClient.SendGetAsync<string>(url, true, true, null, true);
                return _platesApiServiceResponseConverter.GetPlateUuidConvertResult(response);
            }
            catch (HttpRequestException ex)
            {
                // Only HttpRequestException is translated here; its status code text, or null when
                // none is known, becomes the message. Converter exceptions pass through unchanged.
                throw new ServiceResponseException(ex.StatusCode?.ToString(), ServiceResponseCode.InvalidResponseFromSoftwareSuite);
            }
        }

        public async Task<FlashPlateInfo> LockPlateAsync(FlashPlateInfo plate)
        {
            // Delegates to the uuid overload, so the plate passed in must not be null.
            return await LockPlateAsync(plate.Uuid);
        }

        public async Task<FlashPlateInfo> LockPlateAsync(string id)
        {
            var url = _uriService.CreateUri("{0}v2/lockPlate/{1}", id);
            // Starts as GeneralError so that a caught HTTP failure still returns a plate object
            // that carries only an error status.
            var flashPlateInfo = new FlashPlateInfo { ErrorStatus = ServiceResponseCode.GeneralError };
            _logger.LogDebug("Locking plate " + id);
            try
            {
                var response = await _commonHttpClient.SendGetAsync<string>(url, true, true, null, true);
                flashPlateInfo = await _platesApiServiceResponseConverter.LockUnlockConvertResultAsync(response);
                // The converted result replaces the placeholder. Ok is set only for a success
                // status; otherwise the result keeps the ErrorStatus it came with.
                if (response.IsSuccessStatusCode)
                {
                    flashPlateInfo.ErrorStatus = ServiceResponseCode.Ok;
                }
            }
            catch (HttpRequestException ex)
            {
                // Conflict (409) is reported as an ownership rejection, and PreconditionFailed
                // (412) as a general error, since the log treats it as locking being disabled.
                // Every other status is also reported as an ownership rejection.
                switch (ex.StatusCode)
                {
                    case HttpStatusCode.Conflict:
                        flashPlateInfo.ErrorStatus = ServiceResponseCode.ResultRejectedByOwnershipControl;
                        _logger.LogError($"Lock rejected, plate already locked by different instrument (err: {ex.StatusCode})");

                        break;
                    case HttpStatusCode.PreconditionFailed:
                        flashPlateInfo.ErrorStatus = ServiceResponseCode.GeneralError;
                        _logger.LogError($"Lock rejected, plate locking feature disabled. (err: {ex.StatusCode})");

                        break;
                    default:
                        flashPlateInfo.ErrorStatus = ServiceResponseCode.ResultRejectedByOwnershipControl;
                        _logger.LogError($"Request ended with result code: {ex.StatusCode}");

                        break;
                }
            }
            catch (RedirectedWebException)
            {
                // The converter raises RedirectedWebException when the body is an HTML page. With
                // IgnoreLockApiFailure set, the lock result is replaced by a plain read of the
                // plate whose ErrorStatus is not set here, and that read can itself throw
                // ServiceResponseException.
                if (_suiteConfig.IgnoreLockApiFailure)
                {
                    flashPlateInfo = await GetPlateUuidAsync(id);
                    _logger.LogWarn("Request had been redirected; fetching latest plate_info as workaround");
                }
                else
                {
                    flashPlateInfo.ErrorStatus = ServiceResponseCode.GeneralError;
                    _logger.LogError("Request had been redirected.");
                }
            }

            return flashPlateInfo;
        }

        public async Task<FlashPlateInfo> PostPlateAsync(FlashPlateInfoParamHelper param)
        {
            var url = _uriService.CreateUri("{0}v2/plate");
            var content = param.GetJsonString();
            // The leading newline puts the posted JSON on its own line in the log.
            _logger.LogInfoForLogAnalyzer("\n" + content);
            var response = await _commonHttpClient.SendPostAsync<string>(url, content, AdditionalHeaders());
            // The status code is not checked here; the converter only parses the body, and an
            // empty or "null" body gives null.
            return _platesApiServiceResponseConverter.PostPlateConvertResult(response);
        }

        public async Task<ServiceResponseCode> UnlockPlateAsync(string id)
        {
            // Stays Ok unless a handled exception changes it; the parsed body is discarded, so
            // success means only that nothing was thrown.
            var respCode = ServiceResponseCode.Ok;
            _logger.LogDebug("Id: " + id);
            var url = _uriService.CreateUri("{0}lockPlate/{1}", id);
            try
            {
                var response = await _commonHttpClient.SendDeleteAsync<string>(url, null);
                await _platesApiServiceResponseConverter.LockUnlockConvertResultAsync(response);
            }
            catch (HttpRequestException ex) when (ex.StatusCode is HttpStatusCode.Conflict)
            {
                // The when filter sends only Conflict here; every other HttpRequestException falls
                // to the next handler.
                respCode = ServiceResponseCode.ResultRejectedByOwnershipControl;
                _logger.LogError($"Lock rejected, plate already locked by different instrument (err: {ex.StatusCode})");
            }
            catch (HttpRequestException ex)
            {
                _logger.LogError($"During unlock plate unhandled HttpStatus came from Software Suite {ServiceResponseCode.HttpBaseCodeFromSoftwareSuite}", ex);
                respCode = ServiceResponseCode.HttpBaseCodeFromSoftwareSuite;
            }
            catch (RedirectedWebException ex)
            {
                // Unlike locking, a redirect never falls back to reading the plate and maps to the
                // same code as other HTTP failures.
                respCode = ServiceResponseCode.HttpBaseCodeFromSoftwareSuite;
                _logger.LogError($"Request ended with result: RedirectedWebException {ServiceResponseCode.HttpBaseCodeFromSoftwareSuite}", ex);
            }

            return respCode;
        }

        public async Task<ServiceResponseCode> SetPlateBarcodeAsync(FlashPlateInfo flashPlateInfo)
        {
            var uri = _uriService.CreateUri("{0}plate-barcode/{1}", flashPlateInfo.Uuid);
            // The body is a JSON object with a single barcode property, e.g. {"barcode":"P123"}.
            var content = JsonConvert.SerializeObject(new { barcode = flashPlateInfo.Barcode });

            try
            {
                // The response is not inspected, and any exception is logged and rethrown
                // unchanged, so Ok only means the send did not throw.
                await _commonHttpClient.SendPutAsync(uri, content, AdditionalHeaders());
            }
            catch (Exception ex)
            {
                _logger.LogException("Cannot send http request to Software Suite 'set-plate-barcode' endpoint. See exception for more details", ex);
                throw;
            }

            return ServiceResponseCode.Ok;
        }

        private Dictionary<string, string> AdditionalHeaders()
        {
            // A new dictionary is built per request, so the header carries whichever user is
            // logged in at send time.
            return new Dictionary<string, string> { { "userName", _loggedUserService.UserName } };
        }
    }
}
