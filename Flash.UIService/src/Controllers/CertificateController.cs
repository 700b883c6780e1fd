/*
 * Exposes one POST endpoint that asks the remote NorvoLio service to reset the instrument
 * certificate and then, on Linux, restarts the software. ResetCertificate runs its steps in a
 * fixed order: get an access token, send the reset request with it, check the status code, then
 * restart if needed. Replies of 400 or 401 are not treated as failures, so they still lead to the
 * restart and an OK response.
 */
using System.Net;
using Flash.Common.Services.Rebooting.Abstractions;
using Flash.Common.Services.SystemInfo.Abstractions;
using Flash.NorvoLio.Client.Dtos;
using Flash.NorvoLio.Client.Services.Interfaces;
using Talbetra.Flash.Common.Logger;

namespace Flash.UIService.Controllers;

[ApiController]
[Route("api/certificate")]
public class CertificateController : Common.ControllerBase.ControllerBase
{
    private readonly INorvoLioHttpClient _norvoLioHttpClient;
    private readonly IRebootingService _rebootingService;
    private readonly ISystemInformationProvider _systemInformationProvider;
    private readonly ITokenEndpointClient _tokenEndpointClient;

    public CertificateController(ICSWLogger logger, ISystemInformationProvider systemInformationProvider,
        INorvoLioHttpClient norvoLioHttpClient, IRebootingService rebootingService,
        ITokenEndpointClient tokenEndpointClient) : base(logger)
    {
        _systemInformationProvider = systemInformationProvider;
        _norvoLioHttpClient = norvoLioHttpClient;
        _rebootingService = rebootingService;
        _tokenEndpointClient = tokenEndpointClient;
    }

    [HttpPost("reset")]
    public async Task<Common.ServiceResponse.ServiceResponse> ResetCertificate()
    {
        // The token has to come first because its AccessToken is sent with the reset request; the
        // only entry requested is "application".
        var token = await _tokenEndpointClient.GetInstrumentAccessToken(new[]
        {
            "application"
        });

        // No body is sent (null payload), and the SetMasterUrlResponse payload is never read
        // afterwards; only the status fields decide the outcome.
        NorvoLioApiResponse<SetMasterUrlResponse?> response =
            await _norvoLioHttpClient.SendPostAsync<object, SetMasterUrlResponse>("/api/v1/certificate/reset",
                null, token.AccessToken);
        // Only non-success codes other than 400 and 401 abort. For example, a 500 returns
        // MitavikApiError with no restart, while a 401 falls through to the restart and OK.
        if (!response.IsSuccessStatusCode
            && response.StatusCode != HttpStatusCode.BadRequest
            && response.StatusCode != HttpStatusCode.Unauthorized)
        {
            Logger.LogError($"Reset certificate failed {Common.ServiceResponse.ServiceResponseCode.MitavikApiError}");
            return new Common.ServiceResponse.ServiceResponse(Common.ServiceResponse.ServiceResponseCode
                .MitavikApiError);
        }

        // On hosts that are not Linux the restart is skipped, and OK is returned right after the
        // reset call.
        if (_systemInformationProvider.IsLinux)
        {
            Logger.LogInfo("Reset certificate - restart software");
            // RestartSoftware is not awaited, and the OK response is built after it returns.
            _rebootingService.RestartSoftware();
        }

        return new Common.ServiceResponse.ServiceResponse(Common.ServiceResponse.ServiceResponseCode.OK);
    }
}
