/*
 * Input for creating a client; name and id are marked Required by data annotations, while the
 * secret may be left out.
 */
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;

namespace Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos
{
    [ExcludeFromCodeCoverage]
    public class AddableClient
    {
        [Required]
        public string ClientName { get; set; }
        [Required]
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
    }
}
