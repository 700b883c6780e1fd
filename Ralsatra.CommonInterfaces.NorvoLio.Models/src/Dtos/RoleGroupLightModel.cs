/*
 * Compact role group view with its roles but without audit or required flags; ClientId is skipped
 * by Newtonsoft.Json, so it never appears in JSON.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos
{
    [ExcludeFromCodeCoverage]
    public class RoleGroupLightModel
    {
        public RoleGroupLightModel()
        {
            // Roles starts empty so Newtonsoft.Json writes [] rather than null when a group has no
            // roles.
            Roles = new List<RoleViewModel>();
        }

        [JsonIgnore]
        public string ClientId { get; set; }

        public string Description { get; set; }

        public int Id { get; set; }

        public string Name { get; set; }

        public IList<RoleViewModel> Roles { get; set; }
    }
}
