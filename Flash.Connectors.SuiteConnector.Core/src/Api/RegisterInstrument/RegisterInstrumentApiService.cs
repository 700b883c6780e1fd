/*
 * Registers this instrument with the suite. It posts an empty body to the register endpoint,
 * carries every identifying value as a request header, and reports the outcome as a bool. Request
 * and other exceptions are logged and turned into false, so callers get no exception from this
 * call.
 */
using Talbetra.Flash.Common.Logger;
using Flash.Connectors.SuiteConnector.Abstractions.Api.RegisterInstrument;
using Flash.Connectors.SuiteConnector.Core.Client;
using System.Net.Http;


namespace Flash.Connectors.SuiteConnector.Core.Api.RegisterInstrument;

internal class RegisterInstrumentApiService : IRegisterInstrumentApiService
{
    private readonly ICommonHttpClient<SuiteApiClient, RegisterInstrumentApiService> _commonHttpClient;
    private readonly ICSWLogger _logger;
    private readonly UriService _uriService;

    public RegisterInstrumentApiService(ICommonHttpClient<SuiteApiClient, RegisterInstrumentApiService> commonHttpClient,
                                        ICSWLogger logger,
                                        UriService uriService)
    {
        _commonHttpClient = commonHttpClient;
        _logger = logger;
        _uriService = uriService;
    }

    public async Task<bool> RegisterInstrumentAsync(RegisterInstrumentRequest param)
    {
        // The {0} slot is not filled here; CreateUri receives the raw template.
        var uri = _uriService.CreateUri("{0}register");
        // Both nickname and deviceName take DeviceName, and the two typed values are sent as their
        // ToString text.
        var headers = new Dictionary<string, string>
        {
            { "nickname", param.DeviceName },
            { "serialNumber", param.SerialNumber },
            { "deviceName", param.DeviceName },
            { "cswVersion", param.ControlSoftwareVersion },
            { "instrumentType", param.InstrumentType.ToString() },
            { "instrumentVersion", param.InstrumentVersion.ToString() }
        };

        try
        {
            // The result is only the response's success flag; the response body is ignored.
            var response = await _commonHttpClient.SendPostAsync<string>(uri, string.Empty, headers);
            return response.IsSuccessStatusCode;
        }
        catch (HttpRequestException httpEx)
        {
            // HttpRequestException gets its own log text so request failures can be told apart
            // from other errors in the log; both paths return false.
            _logger.LogException("RegisterInstrument request exception.", httpEx);
            return false;
        }
        catch (Exception ex)
        {
            _logger.LogException("RegisterInstrument generic exception.", ex);
            return false;
        }        
    }
}
