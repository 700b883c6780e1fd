/*
 * How many days cached users are kept.
 */
using System.Diagnostics.CodeAnalysis;

namespace Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos
{
    [ExcludeFromCodeCoverage]
    public class UsersCacheSettings
    {
        public int DaysToLive { get; set; }
    }
}
