/*
 * Login outcomes, each with a Description text. The PascalCase members from Success on reuse the
 * values of the upper-case ones, so Success equals SUCCESS and the two compare equal. Only Error,
 * ClientSideError and ServerSideError add new values, 6 to 8.
 */
using System.ComponentModel;

namespace Flash.DataModel.AuditTrail
{ 
    public enum LoginResult
    {
        [Description("ACCESS_GRANTED")]
        SUCCESS = 0,
        [Description("INVALID_CREDENTIALS")]
        INVALID_CREDENTIALS = 1,
        [Description("ACCOUNT_TEMPORARILY_BLOCKED")]
        ACCOUNT_LOCKED = 2,
        [Description("ACCOUNT_DEACTIVATED")]
        ACCOUNT_DEACTIVATED = 3,
        [Description("INSUFFICIENT_PERMISSIONS")]
        INSUFFICIENT_PERMISSIONS = 4,
        [Description("PASSWORD_EXPIRED")]
        PASSWORD_EXPIRED = 5,

        // Names callers use.
        [Description("ACCESS_GRANTED")]
        Success = SUCCESS,
        [Description("ACCOUNT_TEMPORARILY_BLOCKED")]
        AccountLocked = ACCOUNT_LOCKED,
        [Description("PASSWORD_EXPIRED")]
        PasswordExpired = PASSWORD_EXPIRED,
        [Description("LOGIN_ERROR")]
        Error = 6,
        [Description("CLIENT_SIDE_ERROR")]
        ClientSideError = 7,
        [Description("SERVER_SIDE_ERROR")]
        ServerSideError = 8
    }
}
