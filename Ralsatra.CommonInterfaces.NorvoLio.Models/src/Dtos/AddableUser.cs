/*
 * Input for creating a user with optional profile, password, role names and role group ids; only
 * UserName is marked Required by annotation.
 */
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;

namespace Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos
{
    [ExcludeFromCodeCoverage]
    public class AddableUser
    {
        public string Email { get; set; }
        /// <summary>
        /// FirstName and LastName are capped at 30 characters, and AddableUserValidator also
        /// rejects them when null or empty.
        /// </summary>
        [MaxLength(30)]
        public string FirstName { get; set; }
        public bool? ForceChangePassword { get; set; }
        public string Id { get; set; }
        [MaxLength(30)]
        public string LastName { get; set; }
        public string Password { get; set; }
        public string PhoneNumber { get; set; }
        public string[] Roles { get; set; }
        public int[] RoleGroups { get; set; }
        [Required]
        public string UserName { get; set; }
    }
}
