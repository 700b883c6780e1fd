/*
 * Outcome for one role add attempt: the role name and its AddRoleStatus, either Success or
 * AlreadyExists.
 */
using System.Diagnostics.CodeAnalysis;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Enums;

namespace Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos
{
    [ExcludeFromCodeCoverage]
    public class AddRoleResult
    {
        public string RoleName { get; set; }
        public AddRoleStatus Status { get; set; }
    }
}
