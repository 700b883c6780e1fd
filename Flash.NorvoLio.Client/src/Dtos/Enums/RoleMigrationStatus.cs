/*
 * Per-role migration outcome; it is serialized by name, so renaming a member changes the JSON
 * exchanged.
 */
namespace Flash.NorvoLio.Client.Dtos.Enums
{
    public enum RoleMigrationStatus
    {
        /// <summary>
        ///     Successfully migrated role
        /// </summary>
        Success,

        /// <summary>
        ///     Role not migrated, because role with the same name already exists
        /// </summary>
        AlreadyExists
    }
}
