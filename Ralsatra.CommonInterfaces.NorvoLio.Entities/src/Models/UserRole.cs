/*
 * Identity user-role link, keyed by the user and role string ids, with navigations to both sides
 * and its own audit fields.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Microsoft.AspNetCore.Identity;
using Ralsatra.CommonInterfaces.NorvoLio.Entities.Models.Base;

namespace Ralsatra.CommonInterfaces.NorvoLio.Entities.Models
{
    [ExcludeFromCodeCoverage]
    public class UserRole : IdentityUserRole<string>, IAuditableEntity
    {
        public Role Role { get; set; }
        public User User { get; set; }

        #region IAuditableEntity

        /// <summary>
        /// Audit members are declared here because the class already derives from IdentityUserRole
        /// and cannot also inherit AuditableEntity; unlike there, ModifiedOn carries no concurrency
        /// check.
        /// </summary>
        public string CreatedByUser { get; set; }
        public DateTimeOffset CreatedOn { get; set; }
        public string ModifiedByUser { get; set; }
        public DateTimeOffset ModifiedOn { get; set; }
        public string CreatedByClient { get; set; }
        public string ModifiedByClient { get; set; }

        #endregion
    }
}
