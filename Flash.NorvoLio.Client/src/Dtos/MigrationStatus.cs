namespace Flash.NorvoLio.Client.Dtos
{
    /// <summary>
    ///     User migration status
    /// </summary>
    public enum MigrationStatus
    {
        /// <summary>
        ///     Unknown user migration status
        /// </summary>
        Unknown,

        /// <summary>
        ///     Successfully migrated user
        /// </summary>
        Success,

        /// <summary>
        ///     Failed user migration
        /// </summary>
        Failed,

        /// <summary>
        ///     User not migrated, because user with the same name already exists
        /// </summary>
        UsernameAlreadyExists,

        /// <summary>
        ///     User successfully migrated, but one or more roles were not found and couldn't be created
        /// </summary>
        SuccessWithoutRoles
    }
}
