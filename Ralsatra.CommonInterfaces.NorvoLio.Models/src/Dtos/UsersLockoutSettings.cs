/*
 * User lockout settings: an attempts count and an interval, with no unit fixed here.
 */
using System.Diagnostics.CodeAnalysis;

namespace Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos
{
    [ExcludeFromCodeCoverage]
    public class UsersLockoutSettings
    {
        public int AttemptsCount { get; set; }

        public int Interval { get; set; }
    }
}
