/*
 * Identity role extended with an owning identity server client, display data and two requirement
 * flags, linked to role groups and users through join entities.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using IdentityServer4.EntityFramework.Entities;
using Microsoft.AspNetCore.Identity;
using Client = IdentityServer4.EntityFramework.Entities.Client;

namespace Ralsatra.CommonInterfaces.NorvoLio.Entities.Models
{
    [ExcludeFromCodeCoverage]
    public class Role : IdentityRole
    {
        /// <summary>
        /// Collections start empty so links can be added to a new role without null checks.
        /// </summary>
        public Role()
        {
            RoleGroups = new HashSet<RoleRoleGroup>();
            UserRoles = new HashSet<UserRole>();
        }

        public Client Client { get; set; }
        /// <summary>
        /// Holds the numeric Id of the persisted client entity, not its string ClientId; the seeder
        /// looks up the client and stores its Id here.
        /// </summary>
        public int ClientId { get; set; }
        public string Description { get; set; }
        public string DisplayName { get; set; }
        public bool IsRequired { get; set; }
        public bool RequireAssignedUser { get; set; }

        public ICollection<RoleRoleGroup> RoleGroups { get; set; }
        public ICollection<UserRole> UserRoles { get; set; }
    }
}
