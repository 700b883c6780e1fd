using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;

namespace Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos
{
    /// <summary>
    ///     Current&lt;UserPassword&gt; class.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class CurrentUserPassword : UserPassword
    {
        /// <summary>
        ///     Gets the CurrentPassword.
        /// </summary>
        [Required]
        public string CurrentPassword { get; set; }
    }
}
