using System.Diagnostics.CodeAnalysis;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Models
{
    /// <summary>
    /// Identity server user configuration model
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class IdentityServerUserConfiguration
    {
        /// <summary>
        /// Allowed user name characters
        /// </summary>
        public string AllowedUserNameCharacters { get; set; }

        /// <summary>
        /// whether email must be uniqure
        /// </summary>
        public bool RequireUniqueEmail { get; set; }
    }
}
