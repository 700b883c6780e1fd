/*
 * Inspects a token endpoint reply to classify it as invalid credentials, deactivated, locked with
 * a lock duration, expired password, or missing login permission or scopes;
 * CreateAccessDeniedResult then wraps the chosen ResultType as a denial.
 */
using Flash.NorvoLio.Client.Dtos;

namespace Flash.NorvoLio.Client.Helpers.Interfaces;

public interface ITokenEndpointHelper
{
    AccessDeniedResult<TokenResponse> CreateAccessDeniedResult(ResultType result);
    bool CredentialsAreInvalid(NorvoLioApiResponse<TokenResponse> tokenResponse);
    LockDuration GetLockDuration(NorvoLioApiResponse<TokenResponse> tokenResponse);
    bool HasLoginPermission(NorvoLioApiResponse<TokenResponse> tokenResponse);
    bool HasScope(NorvoLioApiResponse<TokenResponse> tokenResponse, params string[] scopes);
    bool UserIsDeactivated(NorvoLioApiResponse<TokenResponse> tokenResponse);
    bool UserIsLocked(NorvoLioApiResponse<TokenResponse> tokenResponse);
    bool UserPasswordExpired(NorvoLioApiResponse<TokenResponse> tokenResponse);
}
