/*
 * Extends the ASP.NET Core Identity role with display text, a required flag and an optional link
 * to an IdentityServer4 client. It links to users through NorvoLioUserRole rows and also holds
 * role groups.
 */
using IdentityServer4.EntityFramework.Entities;
using Microsoft.AspNetCore.Identity;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Ralsatra.CommonInterfaces.NorvoLio.Entities.Models
{
    [ExcludeFromCodeCoverage]
    public class NorvoLioRole : IdentityRole
    {
        public virtual Client Client { get; set; }
        /// <summary>
        /// Nullable foreign key matching the int Id of Client, so a role need not belong to any
        /// client.
        /// </summary>
        public int? ClientId { get; set; }
        public string Description { get; set; }
        public string DisplayName { get; set; }
        public bool IsRequired { get; set; }
        public virtual ICollection<RoleGroup> RoleGroups { get; set; }
        public virtual ICollection<NorvoLioUserRole> UserRoles { get; set; }
    }
}
