/*
 * Input for creating a role; Description and Name are marked Required, while DisplayName and the
 * flags are optional.
 */
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos
{
    [ExcludeFromCodeCoverage]
    public class AddableRole
    {
        [Required]
        public string Description { get; set; }
        public string DisplayName { get; set; }
        public bool IsRequired { get; set; }
        public bool RequireAssignedUser { get; set; }
        [Required]
        public string Name { get; set; }
        /// <summary>
        /// Skipped by Newtonsoft.Json, so a JSON body never fills ClientId and code must set it
        /// before use.
        /// </summary>
        [JsonIgnore]
        public int ClientId { get; set; }
    }
}
