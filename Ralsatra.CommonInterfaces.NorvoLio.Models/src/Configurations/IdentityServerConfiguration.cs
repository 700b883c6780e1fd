/*
 * Authority and accepted issuers, bound from the IdentityServerConfiguration section in
 * AddNorvoLioModels.
 */
using System.Diagnostics.CodeAnalysis;

namespace Ralsatra.CommonInterfaces.NorvoLio.Models.Configurations
{
    [ExcludeFromCodeCoverage]
    public class IdentityServerConfiguration
    {
        public string Authority { get; set; }

        public string[] Issuers { get; set; }
    }
}
