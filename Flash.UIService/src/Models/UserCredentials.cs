using System.Diagnostics.CodeAnalysis;

namespace Flash.UIService.Models
{
    /// <summary>
    /// Credentials for a user.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class UserCredentials
    {
        public string Password { get; set; }
        public string UserName { get; set; }
    }
}
