/*
 * Sends files to the suite as multipart POSTs through the shared suite client. Plate images go to
 * a plate, run-step and image path, and support packages go to the service log endpoint with a
 * checksum header taken from GetSHA1ChecksumData. Each upload hands its parameter object and a
 * path template to UriService and builds its content in a helper. It disposes that content after
 * the send. Errors from the send are not caught here.
 */
using Talbetra.Flash.Common.Logger;
using Flash.Common.ServiceResponse;
using Flash.Connectors.SuiteConnector.Abstractions.Api.Upload;
using Flash.Connectors.SuiteConnector.Core.Client;
using Flash.Connectors.SuiteConnector.Core.Api.Plate;
using Flash.DataModel.Database.Interface;
using Flash.Utils.Cryptography;
using System.Net.Http;
using System.Net.Http.Headers;


namespace Flash.Connectors.SuiteConnector.Core.Api.Upload
{
    internal class UploadApiService : IUploadApiService
    {
        private readonly ICommonHttpClient<SuiteApiClient, PlateApiService> _commonHttpClient;
        private readonly ICSWLogger _logger;
        private readonly UriService _uriService;

        public UploadApiService(ICommonHttpClient<SuiteApiClient, PlateApiService> commonHttpClient,
                                ICSWLogger logger,
                                UriService uriService)
        {
            _commonHttpClient = commonHttpClient;
            _logger = logger;
            _uriService = uriService;
        }

        public async Task UploadImageAsync(IFlashImageToUpload parameter)
        {
            _logger.LogDebug($"Started transfer for {parameter.CanonicalPath}");

            var uri = _uriService.CreateUri("{0}plate/{1}/run-step/{2}/image/{3}", parameter);
            using var imageContent = GenerateFlashImageMultipartContent(parameter);

            // The response is discarded, so this method completes whenever SendPostAsync returns
            // without throwing.
            await _commonHttpClient.SendPostAsync<string>(uri, imageContent);
        }

        public async Task<ServiceResponse> UploadSupportPackageAsync(IFlashSupportPckgToUpload parameter)
        {
            _logger.LogInfo($"Upload Support Package from {parameter.FromDate} to {parameter.ToDate}");

            // Create the request URI  
            var uri = _uriService.CreateUri("{0}service/log?logsStartTime={1}&logsEndTime={2}", parameter);
            using var supportPackageContent = GenerateRequestBody(parameter);
            var headers = new Dictionary<string, string>
                {
                    { "checksum", parameter.GetSHA1ChecksumData() },
                };

            await _commonHttpClient.SendPostAsync<string>(uri, supportPackageContent, headers);

            // Success is returned whenever the send returns without throwing; the response itself
            // is not read.
            return new ServiceResponse(ServiceResponseCode.Success);
        }
        private HttpContent GenerateFlashImageMultipartContent(IFlashImageToUpload param)
        {

            // The memory stream only buffers the image into an array. ByteArrayContent keeps that
            // array, so disposing the stream on return leaves the content intact.
            using (var memoryStream = new MemoryStream())
            {

                // Hex UTC ticks give a boundary that changes from call to call. The leading dashes
                // are part of the boundary value, and the wire delimiter adds two more in front.
                var boundary = "--" + DateTime.UtcNow.Ticks.ToString("x");
                var multipartContent = new MultipartFormDataContent(boundary);

                var imageStream = param.FileData.Value;
                var checksum = MD5Calculator.GetMD5ChecksumRaw(imageStream);

                _logger.LogDebug($"Sending image to suite. ContentType: {multipartContent.Headers.ContentType}");
                _logger.LogInfo($"Checksum: {checksum}");
                _logger.LogDebug($"CanonicalPath: {param.CanonicalPath}");
                _logger.LogDebug($"Bytes in stream: {imageStream.Length}");
                _logger.LogDebug($"CreationDate: {param.CreatedDate}");
                _logger.LogDebug($"Position: {param.Position}");
                _logger.LogDebug($"TotalWell: {param.TotalWell}");

                // This rewinds the stream after the checksum read, because CopyTo copies only from
                // the current position.
                imageStream.Seek(0, SeekOrigin.Begin);
                imageStream.CopyTo(memoryStream);
                var arrImage = memoryStream.ToArray();

                var fileContent = new ByteArrayContent(arrImage);
                fileContent.Headers.ContentType = new MediaTypeHeaderValue("application/zip");
                multipartContent.Add(fileContent, "file", "\"" + string.Empty + "\"");

                // Text fields follow the zip part, and the checksum sent is the same MD5 value
                // logged above.
                multipartContent.Add(new StringContent(checksum), "checksum");
                multipartContent.Add(new StringContent(param.CanonicalPath), "cannonicalPath");
                multipartContent.Add(new StringContent(param.CreatedDate), "creationDate");

                return multipartContent;
            }
        }

        private HttpContent GenerateRequestBody(IFlashSupportPckgToUpload param)
        {
            var boundary = "----" + DateTime.UtcNow.Ticks.ToString("x");
            var multipartContent = new MultipartFormDataContent(boundary);

            // StreamContent reads FileData from its current position when sent. Disposing the
            // multipart content after the send also disposes this stream.
            var fileContent = new StreamContent(param.FileData);
            fileContent.Headers.ContentType = new MediaTypeHeaderValue("application/zip");

            multipartContent.Add(fileContent, "file", param.FileName);

            return multipartContent;
        }
    }
}
