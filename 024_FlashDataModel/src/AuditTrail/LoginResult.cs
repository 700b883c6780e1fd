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
        PASSWORD_EXPIRED = 5
    }
}
