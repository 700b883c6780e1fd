/*
 * Read view of a client: its name, its string ClientId and a separate integer Id.
 */
using System.Diagnostics.CodeAnalysis;

namespace Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos
{
    [ExcludeFromCodeCoverage]
    public class ClientViewModel
    {
        public string ClientName { get; set; }
        public string ClientId { get; set; }
        public int Id { get; set; }
    }
}
