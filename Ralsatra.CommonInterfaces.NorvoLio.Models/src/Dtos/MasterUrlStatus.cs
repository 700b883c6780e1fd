using System;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;

namespace Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos
{
    /// <summary>
    ///     Gets the finding MasterUrlStatus
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class MasterUrlStatus
    {
        /// <summary>
        ///     Gets or sets the Error.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string Error { get; set; }

        /// <summary>
        ///     Gets a value indicating whether this instance has status.
        /// </summary>
        [JsonIgnore]
        public bool HasStatus => Valid.HasValue;

        /// <summary>
        ///     Gets the NoStatus.
        /// </summary>
        public static MasterUrlStatus NoStatus => new MasterUrlStatus();

        // ReSharper disable once InconsistentNaming

        /// <summary>
        ///     Gets or sets a value indicating whether is Valid.
        /// </summary>
        public bool? Valid { get; set; }

        /// <summary>
        ///     Gets the ValidStatus.
        /// </summary>
        public static MasterUrlStatus ValidStatus => new MasterUrlStatus { Valid = true };

        /// <summary>
        ///     Returns InvalidStatus
        /// </summary>
        public static MasterUrlStatus InvalidStatus(Exception ex) => new MasterUrlStatus { Valid = false, Error = ex.Message };
    }
}
