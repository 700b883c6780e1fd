/*
 * Password expiry settings: whether expiry is enabled and after how many days.
 */
using System.Diagnostics.CodeAnalysis;

namespace Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos
{
    [ExcludeFromCodeCoverage]
    public class PasswordExpirationSettings
    {
        public int DaysToExpire { get; set; }

        public bool IsEnable { get; set; }
    }
}
