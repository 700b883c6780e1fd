/*
 * Input for a password change that supplies the user name, current password and new password, all
 * marked Required.
 */
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;

namespace Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos
{
    [ExcludeFromCodeCoverage]
    public class ChangeUserPasswordViewModel
    {
        [Required]
        public string NewPassword { get; set; }
        [Required]
        public string CurrentPassword { get; set; }
        [Required]
        public string Username { get; set; }
    }
}
