/*
 * Wraps an array of role names sent as one payload.
 */
using System.Diagnostics.CodeAnalysis;

namespace Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos
{
    [ExcludeFromCodeCoverage]
    public class MultipleRoleNames
    {
        public string[] RoleNames { get; set; }
    }
}
