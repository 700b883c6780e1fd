/*
 * Global permission names concerning password expiry and user lockout.
 */
namespace Flash.NorvoLio.Client.Permissions
{
    public enum NorvoLioGlobalPermission
    {
        GLOBAL_PREVENT_USER_PASSWORD_EXPIRATION,

        GLOBAL_PREVENT_USER_LOCK_OUT
    }
}
