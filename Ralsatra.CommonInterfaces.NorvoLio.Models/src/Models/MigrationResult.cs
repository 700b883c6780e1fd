using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;

// ReSharper disable once CheckNamespace
namespace Ralsatra.CommonInterfaces.NorvoLio.Models.Models
{
    /// <summary>
    ///     Store status of the particular user migration result.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class MigrationResult
    {
        /// <summary>
        ///  Gets a value indicating whether it is a successful result or not.
        /// </summary>
        [JsonIgnore]
        public bool IsSuccessfulResult => Status is MigrationStatus.Success or MigrationStatus.SuccessWithoutRoles;

        /// <summary>
        ///     Gets or sets a result message.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        ///     Gets or sets a migration status specified for the particular user.
        /// </summary>
        public MigrationStatus Status { get; set; }

        /// <summary>
        ///     Gets or sets a userid of this creation result.
        /// </summary>
        public string UserId { get; set; }
    }
}
