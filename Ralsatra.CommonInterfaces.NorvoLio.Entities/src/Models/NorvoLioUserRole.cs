/*
 * Join entity for the many-to-many link between users and roles, keyed by the string UserId and
 * RoleId it inherits.
 */
using Microsoft.AspNetCore.Identity;
using System.Diagnostics.CodeAnalysis;

namespace Ralsatra.CommonInterfaces.NorvoLio.Entities.Models
{
    [ExcludeFromCodeCoverage]
    public class NorvoLioUserRole : IdentityUserRole<string>
    {
        public virtual NorvoLioRole Role { get; set; }
        public virtual NorvoLioUserIdentity User { get; set; }
    }
}
