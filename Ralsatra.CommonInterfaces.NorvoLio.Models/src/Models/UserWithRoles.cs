using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Ralsatra.CommonInterfaces.NorvoLio.Models.Models
{
    /// <summary>
    ///     User with roles class.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class UserWithRoles
    {
        /// <summary>
        ///     Gets or sets email address.
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        ///     Gets or sets first name.
        /// </summary>
        public string FirstName { get; set; }

        /// <summary>
        ///     Gets or sets the Id.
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
        ///     Gets or sets a value indicating whether the user is local only.
        /// </summary>
        public bool IsLocal { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether the user password change is forced.
        /// </summary>
        public bool IsPasswordChangeForced { get; set; }

        /// <summary>
        ///     Gets or sets last name.
        /// </summary>
        public string LastName { get; set; }

        /// <summary>
        ///     Gets or sets phone number.
        /// </summary>
        public string PhoneNumber { get; set; }

        /// <summary>
        ///     Gets or sets the role groups.
        /// </summary>
        public IEnumerable<RoleGroup> RoleGroups { get; set; }

        /// <summary>
        ///     Gets or sets the roles.
        /// </summary>
        public IEnumerable<Role> Roles { get; set; }

        /// <summary>
        ///     Gets or sets the username.
        /// </summary>
        public string UserName { get; set; }
    }
}
