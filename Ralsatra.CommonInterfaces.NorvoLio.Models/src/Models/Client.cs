using System.Diagnostics.CodeAnalysis;

namespace Ralsatra.CommonInterfaces.NorvoLio.Models.Models
{
    /// <summary>
    /// Client model class
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class Client
    {
        /// <summary>
        /// Parameterless public constructor
        /// </summary>
        public Client()
        {
        }

        /// <summary>
        /// Gets the ClientId.
        /// </summary>
        public string ClientId { get; set; }

        /// <summary>
        /// Gets the Id.
        /// </summary>
        public int Id { get; set; }
    }
}
