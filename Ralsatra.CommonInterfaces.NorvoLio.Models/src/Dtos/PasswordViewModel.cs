/*
 * Payload carrying a single password string.
 */
using System.Diagnostics.CodeAnalysis;

namespace Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos
{
    [ExcludeFromCodeCoverage]
    public class PasswordViewModel
    {
        public string Password { get; set; }
    }
}
