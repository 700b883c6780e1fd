using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using Microsoft.AspNetCore.Identity;

namespace Ralsatra.CommonInterfaces.NorvoLio.Entities.Models
{
    [ExcludeFromCodeCoverage]
    public class User : IdentityUser
    {
        public User()
        {
            RoleGroups = new HashSet<UserRoleGroup>();
            UserRoles = new HashSet<UserRole>();
        }

        /// <summary>
        /// User FirstName
        /// </summary>
        public string FirstName { get; set; }

        /// <summary>
        /// User LastName
        /// </summary>
        public string LastName { get; set; }

        /// <summary>
        /// True if user is active
        /// </summary>
        public bool IsActive { get; set; }

        /// <summary>
        /// Specifies if user can be edited
        /// </summary>
        public bool IsEditable { get; set; }

        /// <summary>
        /// Specifies if user is hidden
        /// </summary>
        public bool IsHidden { get; set; }

        /// <summary>
        /// Specifies if user is local or domain user
        /// </summary>
        public bool IsLocal { get; set; }

        /// <summary>
        /// Logically removed user, stored for auditing user actions
        /// </summary>
        public bool IsDeleted { get; set; }

        /// <summary>
        /// Specifies if password change will be forced
        /// </summary>
        public bool IsPasswordChangeForced { get; set; }

        /// <summary>
        /// With this flag force user to change password on the next login
        /// </summary>
        public bool MustChangePassword { get; set; }

        /// <summary>
        /// Date of the last changing password
        /// </summary>
        public DateTime LastPasswordChangedDate { get; set; }

        /// <summary>
        /// Time when the user was cached
        /// </summary>
        public DateTimeOffset? CachedAt { get; set; }

        public ICollection<UserRoleGroup> RoleGroups { get; set; }
        public ICollection<UserRole> UserRoles { get; set; }
    }
}
