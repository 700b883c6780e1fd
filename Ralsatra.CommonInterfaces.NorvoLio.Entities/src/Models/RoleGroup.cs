/*
 * Named, audited group of roles with an int key, optionally tied to one client, and linked to
 * roles and users through join entities.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using IdentityServer4.EntityFramework.Entities;
using Ralsatra.CommonInterfaces.NorvoLio.Entities.Models.Base;

namespace Ralsatra.CommonInterfaces.NorvoLio.Entities.Models
{
    [ExcludeFromCodeCoverage]
    public class RoleGroup : EntityBase<int>
    {
        /// <summary>
        /// Collections start empty so links can be added to a new group at once.
        /// </summary>
        public RoleGroup()
        {
            Roles = new HashSet<RoleRoleGroup>();
            Users = new HashSet<UserRoleGroup>();
        }

        public Client Client { get; set; }
        /// <summary>
        /// Nullable, so a group may exist without a client, unlike Role, whose ClientId is a
        /// required int.
        /// </summary>
        public int? ClientId { get; set; }

        [Required] public string Description { get; set; }

        /// <summary>
        /// Name is mandatory and limited to 40 characters, both in validation and in the mapped
        /// column length.
        /// </summary>
        [MaxLength(40)]
        [Required]
        public string Name { get; set; }

        public bool IsRequired { get; set; }
        public bool RequireAssignedUser { get; set; }

        public ICollection<RoleRoleGroup> Roles { get; set; }
        public ICollection<UserRoleGroup> Users { get; set; }
    }
}
