/*
 * Switch that turns UDP discovery on or off.
 */
using System.Diagnostics.CodeAnalysis;

namespace Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos
{
    [ExcludeFromCodeCoverage]
    public class UdpDiscoverySettings
    {
        public bool IsEnabled { get; set; }
    }
}
