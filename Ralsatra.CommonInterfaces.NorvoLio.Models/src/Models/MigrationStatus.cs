// ReSharper disable once CheckNamespace
namespace Ralsatra.CommonInterfaces.NorvoLio.Models.Models
{
    /// <summary>
    ///     Status of the user migration.
    /// </summary>
    public enum MigrationStatus
    {
        /// <summary>
        ///     Unknown status
        /// </summary>
        Unknown = 0,

        /// <summary>
        ///     Successful user migration
        /// </summary>
        Success = 1,

        /// <summary>
        ///     Erroneous user migration
        /// </summary>
        Failed = 2,

        /// <summary>
        ///     If migration fails because of existed user with the same UserName.
        /// </summary>
        UsernameAlreadyExists = 3,

        /// <summary>
        ///     Successful user migration, but migration of the roles failed.
        /// </summary>
        SuccessWithoutRoles = 4,

        /// <summary>
        ///     If migration fails because of existed user with the same UserId.
        /// </summary>
        UseridAlreadyExists = 5
    }
}
