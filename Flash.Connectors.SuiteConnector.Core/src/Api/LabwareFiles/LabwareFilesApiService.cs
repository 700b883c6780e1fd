/*
 * Fetches the labware file list with a GET request and deserializes it into
 * LabwareFileDataFromSuite items, whose content is base64-decoded while being read. A JSON parse
 * failure is logged and rethrown as a ServiceResponseException with
 * HttpResponseHasErrorSpecificCode. Every other exception from the client reaches the caller
 * unchanged. The concrete array is returned through the read-only interface list.
 */
using Flash.Common.ServiceResponse;
using Flash.Connectors.SuiteConnector.Abstractions.Api.LabwareFiles;
using Flash.Connectors.SuiteConnector.Core.Client;
using Talbetra.Flash.Common.Logger;
using Newtonsoft.Json;

namespace Flash.Connectors.SuiteConnector.Core.Api.LabwareFiles
{
	internal class LabwareFilesApiService : ILabwareFilesApiService
	{
		private readonly ICommonHttpClient<SuiteApiClient, LabwareFilesApiService> _commonHttpClient;
		private readonly ICSWLogger _logger;
		private readonly UriService _uriService;

		public LabwareFilesApiService(ICommonHttpClient<SuiteApiClient, LabwareFilesApiService> commonHttpClient,
			ICSWLogger logger,
			UriService uriService)
		{
			_commonHttpClient = commonHttpClient;
			_logger = logger;
			_uriService = uriService;
		}

		public async Task<IReadOnlyList<ILabwareFileData>> GetLabwareFilesAsync()
		{
			// The "{0}" placeholder in the template is filled in by UriService.
			var uri = _uriService.CreateUri("{0}labwareFiles");
			try
			{
				var response = await _commonHttpClient.SendGetAsync<LabwareFileDataFromSuite[]>(uri, true);
				return response.Content;
			}
			catch (JsonReaderException ex)
			{
				// Only JsonReaderException is caught here, and that includes a
				// FormatException-free parse of bad JSON; a bad base64 value throws
				// FormatException and is not caught.
				_logger.LogException("Error occurred while trying to parse response", ex);
				throw new ServiceResponseException(ex.Message, ServiceResponseCode.HttpResponseHasErrorSpecificCode);
			}
		}
	}
}
