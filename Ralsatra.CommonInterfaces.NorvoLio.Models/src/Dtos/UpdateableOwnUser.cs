/*
 * Editable profile fields without Id or UserName, unlike UpdateableUser; first and last names are
 * capped at 30 characters and a ConcurrencyStamp is carried along.
 */
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;

namespace Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos
{
    [ExcludeFromCodeCoverage]
    public class UpdateableOwnUser
    {
        public string Email { get; set; }
        [MaxLength(30)]
        public string FirstName { get; set; }
        [MaxLength(30)]
        public string LastName { get; set; }
        public string PhoneNumber { get; set; }
        public string ConcurrencyStamp { get; set; }
    }
}
