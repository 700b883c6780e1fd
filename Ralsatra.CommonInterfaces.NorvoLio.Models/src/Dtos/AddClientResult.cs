/*
 * Result of adding a client, returning its id, secret and name to the caller.
 */
using System.Diagnostics.CodeAnalysis;

namespace Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos
{
    [ExcludeFromCodeCoverage]
    public class AddClientResult
    {
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string ClientName { get; set; }
    }
}
