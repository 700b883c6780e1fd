using System.Diagnostics.CodeAnalysis;

// ReSharper disable InconsistentNaming
namespace Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos
{
    /// <summary>
    /// Class SettingPath.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class SettingPath
    {
        /// <summary>
        ///     Gets or sets the LogsDirectory.
        /// </summary>
        public string LogsDirectory { get; set; }
    }
}
