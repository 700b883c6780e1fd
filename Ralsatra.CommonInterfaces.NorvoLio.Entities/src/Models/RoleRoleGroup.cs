/*
 * Audited join entity linking one role, by its string key, to one role group, by its int key.
 */
using System.Diagnostics.CodeAnalysis;
using Ralsatra.CommonInterfaces.NorvoLio.Entities.Models.Base;

namespace Ralsatra.CommonInterfaces.NorvoLio.Entities.Models
{
    [ExcludeFromCodeCoverage]
    public class RoleRoleGroup: AuditableEntity
    {
        public int RoleGroupsId { get; set; }
        public RoleGroup RoleGroup { get; set; }

        public string RolesId { get; set; }
        public Role Role { get; set; }
    }
}
