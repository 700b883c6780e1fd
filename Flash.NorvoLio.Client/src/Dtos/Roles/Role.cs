/*
 * Role definition exchanged with the service; DefaultValue only informs serialization and does not
 * set the property, so a new Role starts with both flags false and ClientId 0.
 */
using Newtonsoft.Json;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace Flash.NorvoLio.Client.Dtos.Roles
{
    [ExcludeFromCodeCoverage]
    public class Role
    {
        [DefaultValue(true)]
        public bool IsRequired { get; set; }
        [DefaultValue(true)]
        public bool RequireAssignedUser { get; set; }
        [DefaultValue(0)]
        public int ClientId { get; set; }
        public string Description { get; set; }
        public string DisplayName { get; set; }
        public string Name { get; set; }
    }
}
