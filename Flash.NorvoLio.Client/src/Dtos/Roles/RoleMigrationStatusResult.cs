/*
 * Outcome of migrating one named role.
 */
using System.Diagnostics.CodeAnalysis;
using Flash.NorvoLio.Client.Dtos.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Flash.NorvoLio.Client.Dtos.Roles
{
    [ExcludeFromCodeCoverage]
    public class RoleMigrationStatusResult
    {
        /// <summary>
        /// StringEnumConverter writes and reads the status as its name, such as AlreadyExists,
        /// rather than as a number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public RoleMigrationStatus MigrationStatus { get; set; }
        public string RoleName { get; set; }
    }
}
