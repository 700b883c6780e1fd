/*
 * Carries whether password expiry is on and how many days a password lasts.
 */
using System.Diagnostics.CodeAnalysis;

namespace Flash.NorvoLio.Client.Dtos
{
    [ExcludeFromCodeCoverage]
    public class PasswordExpirationSetting
    {
        public bool IsEnable { get; set; }
        public int DaysToExpire { get; set; }
    }
}
