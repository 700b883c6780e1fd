/*
 * Input for changing a role group: Required description, Required name of at most 40 characters,
 * the two required flags and a ModifiedOn value.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos
{
    [ExcludeFromCodeCoverage]
    public class UpdateableRoleGroup
    {
        [Required]
        public string Description { get; set; }

        [Required]
        [MaxLength(40)]
        public string Name { get; set; }
        public bool IsRequired { get; set; }
        public bool RequireAssignedUser { get; set; }
        public DateTimeOffset ModifiedOn { get; set; }
        /// <summary>
        /// Skipped by Newtonsoft.Json, so ClientId is never read from a JSON body and code must set
        /// it.
        /// </summary>
        [JsonIgnore]
        public int ClientId { get; set; }
    }
}
