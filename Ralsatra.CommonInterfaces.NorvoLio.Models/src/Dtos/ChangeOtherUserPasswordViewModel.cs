/*
 * Holds only a Required new password, unlike ChangeUserPasswordViewModel, which also asks for the
 * current password and user name.
 */
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;

namespace Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos
{
    [ExcludeFromCodeCoverage]
    public class ChangeOtherUserPasswordViewModel
    {
        [Required]
        public string NewPassword { get; set; }
    }
}
