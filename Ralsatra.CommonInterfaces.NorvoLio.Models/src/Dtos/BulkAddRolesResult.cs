/*
 * Collects one AddRoleResult for each role in a bulk add.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos
{
    [ExcludeFromCodeCoverage]
    public class BulkAddRolesResult
    {
        public IList<AddRoleResult> Results { get; set; }
    }
}
