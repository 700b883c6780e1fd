/*
 * Wraps an array of role group ids sent as one payload.
 */
using System.Diagnostics.CodeAnalysis;

namespace Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos
{
    [ExcludeFromCodeCoverage]
    public class MultipleRoleGroups
    {
        public int[] RoleGroupsIds { get; set; }
    }
}
