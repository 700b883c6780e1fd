/*
 * Holds one user migration's outcome (status, message, user id) plus a success flag derived from
 * the status and left out of JSON.
 */
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Enums;

namespace Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos
{
    [ExcludeFromCodeCoverage]
    public class MigrationResult
    {
        /// <summary>
        /// Both Success and SuccessWithoutRoles count as success; any other status is a failure.
        /// </summary>
        [JsonIgnore]
        public bool IsSuccessfulResult => Status is MigrationStatus.Success or MigrationStatus.SuccessWithoutRoles;

        public string Message { get; set; }

        public MigrationStatus Status { get; set; }

        public string UserId { get; set; }
    }
}
