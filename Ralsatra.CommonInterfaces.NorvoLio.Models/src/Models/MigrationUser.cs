using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;

namespace Ralsatra.CommonInterfaces.NorvoLio.Models.Models
{
    /// <summary>
    ///     Json bound class of a user to migrate.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class MigrationUser
    {
        /// <summary>
        ///     Gets or sets first name.
        /// </summary>
        public string FirstName { get; set; }

        /// <summary>
        ///     Gets or sets the user credentials id.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether the user is active.
        /// </summary>
        public bool IsActive { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether the user is editable.
        /// </summary>
        public bool IsEditable { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether the user is hidden.
        /// </summary>
        public bool IsHidden { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether the user password change is forced.
        /// </summary>
        public bool IsPasswordChangeForced { get; set; }

        /// <summary>
        ///     Gets or sets last name.
        /// </summary>
        public string LastName { get; set; }

        /// <summary>
        ///     Gets or sets the password hash.
        /// </summary>
        public string PasswordHash { get; set; }

        /// <summary>
        ///     Gets or sets the role Names.
        /// </summary>
        public IList<string> RoleNames { get; set; }

        /// <summary>
        ///     Gets or sets the username.
        /// </summary>
        public string UserName { get; set; }
    }
}
