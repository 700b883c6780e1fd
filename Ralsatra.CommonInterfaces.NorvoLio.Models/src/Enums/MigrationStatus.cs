/*
 * Outcome of migrating one user; Unknown is 0 and so is the default of an unset value.
 */
namespace Ralsatra.CommonInterfaces.NorvoLio.Models.Enums
{
    public enum MigrationStatus
    {
        Unknown,
        Success,
        Failed,
        SuccessWithoutRoles,
        UseridAlreadyExists,
        UsernameAlreadyExists
    }
}
