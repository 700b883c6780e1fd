/*
 * Minimal user view with identity and contact fields only, without the flags, roles, password or
 * concurrency stamp found in UserViewModel.
 */
using System.Diagnostics.CodeAnalysis;

namespace Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos
{
    [ExcludeFromCodeCoverage]
    public class UserLightModel
    {
        public string Email { get; set; }

        public string FirstName { get; set; }

        public string Id { get; set; }

        public string PhoneNumber { get; set; }

        public string UserName { get; set; }

        public string LastName { get; set; }
    }
}
