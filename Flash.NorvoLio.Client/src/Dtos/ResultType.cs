/*
 * Outcomes of a token request: one grant, one unexpected failure, and the denial reasons.
 */
namespace Flash.NorvoLio.Client.Dtos
{
    public enum ResultType
    {
        TokenGranted,
        InvalidCredentials,
        UnexpectedError,
        InsufficientPermission,
        AccountDeactivated,
        AccountLocked,
        PasswordExpired,
        Success = TokenGranted,
        Error = 7,
        ClientSideError = 8,
        InvalidClient = 9,
        InvalidGrant = 10
    }
}
