/*
 * Full role group view: unlike RoleGroupLightModel it inherits the AuditableModel creation and
 * modification fields and adds IsRequired and RequireAssignedUser; ClientId is skipped by
 * Newtonsoft.Json.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Common;

namespace Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos
{
    [ExcludeFromCodeCoverage]
    public class RoleGroupViewModel : AuditableModel
    {
        public RoleGroupViewModel()
        {
            // Roles is initialised empty, so callers can add roles without a null check.
            Roles = new List<RoleViewModel>();
        }

        [JsonIgnore]
        public string ClientId { get; set; }

        public string Description { get; set; }

        public int Id { get; set; }

        public string Name { get; set; }

        public bool IsRequired { get; set; }

        public bool RequireAssignedUser { get; set; }

        public IList<RoleViewModel> Roles { get; set; }
    }
}
