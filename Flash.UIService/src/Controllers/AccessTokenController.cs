/*
 * Exposes anonymous HTTP endpoints under api/access-token that get tokens from the injected token
 * endpoint client, either from user credentials or from a refresh token. Sign-in turns each result
 * type from the client into an audit trail entry and a response. It marks the user as logged in
 * only when sign-in succeeds. Logout reads and clears that same logged-in state through the
 * logged-user service. During sign-in, network failures and timeouts also send an
 * identity-server-down notice, and every exception raised inside the sign-in call is logged and
 * ends in an error status response.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Flash.Common.ControllerBase;
using Flash.DataModel.AuditTrail;
using Flash.Features.LowLevel.AuditTrail.Abstractions;
using Flash.Common.Services.LoggedUser.Abstractions;
using Flash.NorvoLio.Client.Attributes;
using Flash.NorvoLio.Client.Dtos;
using Flash.NorvoLio.Client.Permissions;
using Talbetra.Flash.Common.Logger;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Flash.NorvoLio.Client.Services;
using Flash.NorvoLio.Client.Services.Interfaces;
using Flash.UIService.Models;
using Flash.Utils;
using ServiceResponse = Flash.Common.ServiceResponse;
namespace Flash.UIService.Controllers
{
    /// <summary>
    /// Class-level anonymous access covers every action; only logout carries its own permission
    /// attribute on top of it.
    /// </summary>
    [AllowAnonymous]
    [ApiController]
    [Route("api/access-token")]
    public class AccessTokenController : Flash.Common.ControllerBase.ControllerBase
    {
        private readonly IAuditTrailService _auditTrailService;
        private readonly ILoggedUserService _loggedUserService;
        private readonly IServiceStatusNotifier _serviceStatusNotifier;
        
        private readonly ITokenEndpointClient _tokenEndpointClient;

        public AccessTokenController(
            ITokenEndpointClient tokenEndpointClient,
            IServiceStatusNotifier serviceStatusNotifier,
            ICSWLogger logger,
            IAuditTrailService auditTrailService,
            ILoggedUserService loggedUserService
        ) : base(logger)
        {
            _tokenEndpointClient = tokenEndpointClient;
            _serviceStatusNotifier = serviceStatusNotifier;
            _auditTrailService = auditTrailService;
            _loggedUserService = loggedUserService;
        }

        [HttpGet("refresh")]
        public async Task<ActionResult<TokenResponse>> RefreshToken([FromQuery] string refreshToken)
        {
            // A blank or whitespace refresh token is rejected before the token client is called.
            if (string.IsNullOrWhiteSpace(refreshToken))
            {
                return BadRequest();
            }

            // Any result other than Success becomes a 400 with no body, whatever its result type.
            TokenResult<TokenResponse> refreshAccessTokenResult = await _tokenEndpointClient
                .RefreshAccessToken(refreshToken, new[] { "refresh_token" });
            if (refreshAccessTokenResult.ResultType is not ResultType.Success)
            {
                return BadRequest();
            }
        
            return new JsonResult(refreshAccessTokenResult.Data);
        }

        [NorvoLioAuthorization(NorvoLioPermission.CswLogin)]
        [HttpPost("logout")]
        public ServiceResponse.ServiceResponse UserLogout([FromBody] LogOutParameters parameters)
        {
            // The audit entry and state change happen only for a logged-in user with a name, so a
            // repeated logout writes no second audit entry and still returns an empty response.
            if (_loggedUserService.IsLoggedToCsw && _loggedUserService.UserName != null)
            {
                string oldUsername = _loggedUserService.UserName;
                // The audit entry is written before the logged-in state is cleared.
                _auditTrailService.AuditLogOutAction(oldUsername, parameters.OnUserDemand);
                _loggedUserService.SetUserAsLoggedOut();
            }
            return new();
        }

        [HttpPost("user")]
        public async Task<ActionResult<TokenResponse>> UserToken([FromBody] UserCredentials user)
        {
            // This check sits outside the try below, so its exception reaches the caller instead
            // of being turned into an error status response.
            if (user == null!)
            {
                Logger.LogError($"User is null {ServiceResponse.ServiceResponseCode.UserIdIsNull}");
                throw new ServiceResponse.ServiceException(ServiceResponse.ServiceResponseCode.UserIdIsNull,
                    $"User is null {ServiceResponse.ServiceResponseCode.UserIdIsNull}");
            }
            try
            {
                // All three scopes are passed as one space-separated string in a single array
                // element.
                TokenResult<TokenResponse> result = await _tokenEndpointClient
                    .GetUserAccessToken(user.UserName, user.Password, 
                        new[] { "profile roles offline_access" });
                switch (result.ResultType)
                {
                    case ResultType.Success:
                        _auditTrailService.AuditLogInAction(user.UserName, LoginResult.Success);
                        // This is the only branch that marks the user as logged in.
                        _loggedUserService.SetUserAsLoggedIn();
                        return new JsonResult(result.Data);
                    case ResultType.Error:
                        _auditTrailService.AuditLogInAction(user.UserName, LoginResult.Error);
                        return BadRequest(new { result.Error?.Error });
                    case ResultType.ClientSideError:
                        _auditTrailService.AuditLogInAction(user.UserName, LoginResult.ClientSideError);
                        return BadRequest(new { result.Error?.Error });
                    
                    case ResultType.InvalidClient:
                        // An InvalidClient result is recorded under the server-side error category
                        // of the audit trail.
                        _auditTrailService.AuditLogInAction(user.UserName, LoginResult.ServerSideError);
                        return BadRequest(new { result.Error?.Error });
                    
                    case ResultType.AccountLocked:
                        _auditTrailService.AuditLogInAction(user.UserName, LoginResult.AccountLocked);
                        return BadRequest(new { result.Error?.Error });
                    
                    // Both this case and InvalidGrant add the error description to the error code
                    // in the response body.
                    case ResultType.PasswordExpired:
                        _auditTrailService.AuditLogInAction(user.UserName, LoginResult.PasswordExpired);
                        return BadRequest(new
                        {
                            result.Error?.Error,
                            result.Error?.ErrorDescription
                        });
                    
                    // InvalidGrant is the only handled result that writes no audit entry.
                    case ResultType.InvalidGrant:
                        return BadRequest(new
                        {
                            result.Error?.Error,
                            result.Error?.ErrorDescription
                        });
                    // This exception is thrown inside the try, so the generic catch below logs it
                    // and returns an error status.
                    default:
                        Logger.LogError($"Unknown error {ServiceResponse.ServiceResponseCode.UserIdIsNull}");
                        throw new ServiceResponse.ServiceException(ServiceResponse.ServiceResponseCode.UserIdIsNull,
                            $"Unknown error {ServiceResponse.ServiceResponseCode.UserIdIsNull}");
                }
            }
            catch (Exception e) when (e is HttpRequestException or TaskCanceledException)
            {
                Logger.LogException(
                    "Can not get or process user access token due to Http request or timeout exception.", e);
                // The down notice is sent only for HTTP request failures and timeouts, not for
                // other exceptions.
                _serviceStatusNotifier.NotifyNorvoLioIsDown();

                return StatusCode(503);
            }
            catch (Exception e)
            {
                // This also catches the ServiceException from the default branch, so unknown
                // result types are logged twice and end in an error status response.
                Logger.LogException(
                    "Can not get or process user access token. Generic error." , e);
                
                return StatusCode(500);
            }
        }

    }
}
