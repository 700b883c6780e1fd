/*
 * Payload carrying the active state to set on a user.
 */
using System.Diagnostics.CodeAnalysis;

namespace Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos
{
    [ExcludeFromCodeCoverage]
    public class ActivateUserViewModel
    {
        public bool IsActive { get; set; }
    }
}
