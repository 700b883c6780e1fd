/*
 * HTTP settings with an optional timeout in seconds; null means no value was configured.
 */
using System.Diagnostics.CodeAnalysis;

namespace Ralsatra.CommonInterfaces.NorvoLio.Models.Configurations
{
    [ExcludeFromCodeCoverage]
    public class HttpSettings
    {
        public int? TimeoutInSeconds { get; set; }
    }
}
