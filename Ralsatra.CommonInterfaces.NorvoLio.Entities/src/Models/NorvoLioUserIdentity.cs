/*
 * Extends the ASP.NET Core Identity user with name fields, status and password-change flags, and a
 * cache timestamp. Roles reach it through NorvoLioUserRole rows and groups through RoleGroups,
 * mirroring the collections on NorvoLioRole.
 */
using Microsoft.AspNetCore.Identity;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Ralsatra.CommonInterfaces.NorvoLio.Entities.Models
{
    [ExcludeFromCodeCoverage]
    public class NorvoLioUserIdentity : IdentityUser
    {
        /// <summary>
        /// Nullable, so a user may have no cache time recorded.
        /// </summary>
        public DateTimeOffset? CachedAt { get; set; }
        public string FirstName { get; set; }
        public bool IsActive { get; set; }
        public bool IsEditable { get; set; }
        public bool IsHidden { get; set; }
        public bool IsLocal { get; set; }
        public bool IsPasswordChangeForced { get; set; }
        public string LastName { get; set; }
        public bool MustChangePassword { get; set; }
        public virtual ICollection<RoleGroup> RoleGroups { get; set; }
        /// <summary>
        /// Same join rows that NorvoLioRole.UserRoles holds, seen from the user side.
        /// </summary>
        public virtual ICollection<NorvoLioUserRole> UserRoles { get; set; }
    }
}
