using System.Diagnostics.CodeAnalysis;

namespace Ralsatra.CommonInterfaces.NorvoLio.Models.Models
{
    /// <summary>
    ///     Json bound class of the UserRole
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class UserRole
    {
        /// <summary>
        ///     Gets or sets role id.
        /// </summary>
        public string RoleId { get; set; }

        /// <summary>
        ///     Gets or sets user id.
        /// </summary>
        public string UserId { get; set; }
    }
}
