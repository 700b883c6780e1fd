using System.Diagnostics.CodeAnalysis;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Models
{
    /// <summary>
    /// Identity server password configuration model
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class IdentityServerPasswordConfiguration
    {
        /// <summary>
        /// Required length of the password
        /// </summary>
        public int RequiredLength { get; set; }

        /// <summary>
        /// Required unique character count
        /// </summary>
        public int RequiredUniqueChars { get; set; }

        /// <summary>
        /// Whether the password must have non alpha numeric character
        /// </summary>
        public bool RequireNonAlphanumeric { get; set; }

        /// <summary>
        /// Whether the password must have lowercase character
        /// </summary>
        public bool RequireLowercase { get; set; }

        /// <summary>
        /// Whether the password must have uppercase character
        /// </summary>
        public bool RequireUppercase { get; set; }

        /// <summary>
        /// Whether the password must have digit character
        /// </summary>
        public bool RequireDigit { get; set; }
    }
}
