/*
 * Audited join entity linking one user, by string key, to one role group, by int key.
 */
using System.Diagnostics.CodeAnalysis;
using Ralsatra.CommonInterfaces.NorvoLio.Entities.Models.Base;

namespace Ralsatra.CommonInterfaces.NorvoLio.Entities.Models
{
    [ExcludeFromCodeCoverage]
    public class UserRoleGroup: AuditableEntity
    {
        public string UsersId { get; set; }
        public User User { get; set; }

        public int RoleGroupsId { get; set; }
        public RoleGroup RoleGroup { get; set; }
    }
}
