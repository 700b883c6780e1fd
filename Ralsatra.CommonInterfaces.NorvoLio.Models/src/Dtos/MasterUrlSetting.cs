/*
 * Address of the master: a host plus optional HTTP and HTTPS port numbers.
 */
using System.Diagnostics.CodeAnalysis;

namespace Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos
{
    [ExcludeFromCodeCoverage]
    public class MasterUrlSetting
    {
        public string Host { get; set; }

        public int? HttpPortNumber { get; set; }

        public int? HttpsPortNumber { get; set; }
    }
}
