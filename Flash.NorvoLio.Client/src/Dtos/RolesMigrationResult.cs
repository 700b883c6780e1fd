/*
 * Holds the per-role outcome list returned when roles are migrated to the service.
 */
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using Flash.NorvoLio.Client.Dtos.Roles;

namespace Flash.NorvoLio.Client.Dtos
{
    [ExcludeFromCodeCoverage]
    public class RolesMigrationResult
    {
        public IList<RoleMigrationStatusResult> Results { get; set; }
    }
}
