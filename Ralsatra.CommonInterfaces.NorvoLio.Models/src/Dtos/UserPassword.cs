using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;

namespace Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos
{
    /// <summary>
    ///     User password class.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class UserPassword
    {
        /// <summary>
        ///     Gets the NewPassword.
        /// </summary>
        [Required]
        public string NewPassword { get; set; }
    }
}
